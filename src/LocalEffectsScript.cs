/*
 * Scene-local hooks for map events. It plays the match-start sound on load and swaps the entrance
 * door models while turning off their collider. It also toggles the elevator barrier, plays the
 * generator sound unless the LightsOut modifier is active, and picks ambient music from document
 * progress. All sounds go through the serialized ambientMusic and generatorSfx sources.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocalEffectsScript : MonoBehaviour
{
    [SerializeField] AudioSource generatorSfx;

    [SerializeField] GameObject entranceDoorsBusted;
    [SerializeField] GameObject entranceDoorsOpen;
    [SerializeField] Animator entranceDoorsAnim;

    [SerializeField] AudioClip theSong;
    [SerializeField] AudioClip[] docsMusic;

    [SerializeField] AudioSource ambientMusic;

    [SerializeField] AudioClip ds_explosion;

    [SerializeField] GameObject theWholeMap;

    [SerializeField] Material meatMaterial, hellishMaterial;

    [SerializeField] AudioClip matchStart;

    public GameObject endScene;

    [SerializeField] GameObject elevatorBarrier;

    /// <summary>
    /// true shows the barrier object and false hides it.
    /// </summary>
    public void SetElevatorDoors(bool state)
    {
        elevatorBarrier.SetActive(state);
    }

    // Start is called before the first frame update
    void Start()
    {
        ambientMusic.PlayOneShot(matchStart);
    }
    
    public void DS_playExplodeSound()
    {
        // Stops the current ambient clip before the explosion one-shot plays.
        ambientMusic.Stop();
        ambientMusic.PlayOneShot(ds_explosion);
    }

    public void GeneratorActivateLights()
    {
        // Under the LightsOut modifier it shows a hint and returns without the generator sound.
        if(NetworkedGameManagerScript._instance.gamemod == NetworkedGameManagerScript.GameModificator.LightsOut)
        {
            GameCanvasScript._instance.Hint("...");
            return;
        }
        generatorSfx.Play();
    }

    public void esc_hqstrangemessage()
    {
        Debug.Log("HQ STRANGE MESSAGE");
        StartCoroutine(esc_hqstrangemessage_coroutine());
    }
    IEnumerator esc_hqstrangemessage_coroutine()
    {
        yield return null;
    }
    public void esc_hellofsteelbeneaththebrine()
    {
        Debug.Log("yes");
        StartCoroutine(esc_hellofsteelbeneaththebrine_coroutine());
    }

    IEnumerator esc_hellofsteelbeneaththebrine_coroutine()
    {
        yield return null;
    }

    public void esc_disablegenerator()
    {

    }

    void esc_disablegenerator_hint()
    {

    }

    public void esc_emergencylights()
    {
        StartCoroutine(esc_emergencylights_coroutine());
    }

    IEnumerator esc_emergencylights_coroutine()
    {
        yield return null;
    }

    /// <summary>
    /// Hides the busted doors, shows the open ones, sets the animator's IsOpened flag and disables
    /// the BoxCollider on the animator's object so the doorway no longer blocks.
    /// </summary>
    public void esc_openfrontdoors()
    {
        entranceDoorsBusted.SetActive(false);
        entranceDoorsOpen.SetActive(true);
        entranceDoorsAnim.SetBool("IsOpened", true);
        entranceDoorsAnim.GetComponent<BoxCollider>().enabled = false;
    }
    public void g_hardcoreDoorsSound()
    {

    }
    public void g_checkdocsmusic()
    {
        // Maps the collected fraction to a docsMusic index, clamped to the last clip. With 4 clips
        // and 10 documents, 5 collected gives (int)(0.5*4) = 2, and all 10 give 4, clamped to 3.
        int musicIndex = Mathf.Clamp((int)((float)NetworkedGameManagerScript._instance.DocumentsCollected / NetworkedGameManagerScript._instance.DocumentsAmount * docsMusic.Length), 0, docsMusic.Length - 1);
        // Only restarts playback when the chosen clip differs, so repeated calls at the same
        // progress do not restart the music.
        if(ambientMusic.clip != docsMusic[musicIndex])
        {
            ambientMusic.clip = docsMusic[musicIndex];
            ambientMusic.Play();
        }
    }
}
