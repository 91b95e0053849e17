// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples, channels = 1, frequency;
		float[] data = new float[0];
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			var c = new AudioClip { samples = lengthSamples, channels = channels, frequency = frequency };
			c.name = name;
			c.data = new float[lengthSamples * channels];
			return c;
		}
		public bool GetData(float[] buffer, int offsetSamples)
		{
			for (int i = 0; i < buffer.Length; i++)
			{
				int j = offsetSamples * channels + i;
				buffer[i] = j < data.Length ? data[j] : 0f;
			}
			return true;
		}
		public bool SetData(float[] buffer, int offsetSamples)
		{
			for (int i = 0; i < buffer.Length && offsetSamples * channels + i < data.Length; i++) data[offsetSamples * channels + i] = buffer[i];
			return true;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	// A device: plain stand-in. One microphone that hears silence. A recording is a clip of the
	// asked length whose write position moves on with game time since Start, wrapping round when
	// it loops; its samples are all zero, so the clip holds no buffer.
	public static class Microphone
	{
		static AudioClip recording;
		static bool looping;
		static float startedAt;

		public static string[] devices { get { return new[] { "Microphone" }; } }

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			recording = new AudioClip { samples = lengthSec * frequency, frequency = frequency, name = "Microphone" };
			looping = loop;
			startedAt = Time.time;
			return recording;
		}

		public static int GetPosition(string deviceName)
		{
			if (recording == null || recording.samples == 0) return 0;
			long heard = (long)((Time.time - startedAt) * recording.frequency);
			return (int)(looping ? heard % recording.samples : System.Math.Min(heard, recording.samples));
		}

		public static void End(string deviceName) { recording = null; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		public bool SetFloat(string name, float value) { return true; }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer = new AudioMixer();
	}
}
