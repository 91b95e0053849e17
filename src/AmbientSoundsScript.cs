/*
 * Plays an ambient loop and random one-shot clips on one AudioSource, but only while the local
 * player's height lies strictly between height.x and height.y. Update starts the loop on entering
 * that band, LateUpdate stops it on leaving, and a coroutine started in Start plays the one-shots.
 */
using UnityEngine;
using System.Collections;

public class AmbientSoundsScript : MonoBehaviour {
	[SerializeField]
	AudioSource source;

	[SerializeField]
	AudioClip[] clips;

	[SerializeField]
	AudioClip ambient;
	
	[SerializeField]
	Vector2 height;

	bool PlayerInArea;
	bool AmbientLooping;

	int prevSound = -1;

	private void Start() {
		if (ambient != null) {
			source.clip = ambient;
		}
		StartCoroutine(AmbientSoundsCoroutine());
	}

	float ypos;
	void Update() {
		if (NetworkedGameManagerScript._instance != null && NetworkedGameManagerScript._instance.localGamePlayer != null) {
			ypos = NetworkedGameManagerScript._instance.localGamePlayer.transform.position.y;
		}
		
		// A height exactly on a bound neither starts nor stops the loop; ypos keeps its last value
		// while there is no local player.
		if (ypos > height.x && ypos < height.y && !AmbientLooping) {
			AmbientLooping = true;
			source.Play();
		}
	}

	void LateUpdate() {
		if (ypos < height.x || ypos > height.y) {
			if (AmbientLooping) {
				AmbientLooping = false;
				source.Stop();
			}
		}
	}

	
	IEnumerator AmbientSoundsCoroutine() {
		while (true) {
			// Integer Random.Range excludes its upper bound, so waits are 15 to 74 whole seconds.
			yield return new WaitForSeconds(Random.Range(15, 75));
			int chosenSound;
			do {
				// Rerolls until the pick differs from the last clip played; with one clip the loop
				// exits at once.
				chosenSound = Random.Range(0, clips.Length);
			} while (chosenSound == prevSound && clips.Length > 1);

			AudioClip aud = clips[chosenSound];
			float playerHeight = -990;
			if (NetworkedGameManagerScript._instance != null && NetworkedGameManagerScript._instance.localGamePlayer != null) {
				playerHeight = NetworkedGameManagerScript._instance.localGamePlayer.transform.position.y;
			}

			if (playerHeight > height.x && playerHeight < height.y) {
				prevSound = chosenSound;
				source.PlayOneShot(aud,0.5f);
			}
		}
	}
}
