/*
 * Plays one-shot sounds by cloning a loaded prefab at a point. The static fields are filled in
 * Awake, so PlayClipAtPoint needs an instance of this component to have woken first.
 */
using UnityEngine;
using UnityEngine.Audio;

public class CustomAudioSourceScript : MonoBehaviour
{
    public static AudioMixerGroup mainMixerStatic;
    [SerializeField] private AudioMixerGroup mainMixer;

#pragma warning disable 0414
    static GameObject audioPrefab;
#pragma warning restore 0414

    void Awake()
    {
        mainMixerStatic = mainMixer;
        audioPrefab = Resources.Load("One shot sound") as GameObject;
    }

    public static void PlayClipAtPoint(AudioClip clip, Vector3 pos, float volume)
    {
        // Each call makes its own object and destroys it after the clip's length, so overlapping
        // sounds never cut each other off.
        GameObject clonedObject = Instantiate(audioPrefab, pos, Quaternion.Euler(0, 0, 0));
        AudioSource clonedSource = clonedObject.GetComponent<AudioSource>();
        clonedSource.clip = clip;
        clonedSource.volume = volume;
        clonedSource.Play();
        Destroy(clonedObject, clip.length);
    }
}
