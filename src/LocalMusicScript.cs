/*
 * Drives two audio sources each frame from the local player's freelookscr values. The first
 * follows ShockValue through a one-second SmoothDamp, and the second eases toward StunValue at a
 * rate of twice the frame time. With no player, both sources are muted immediately.
 */
using UnityEngine;

public class LocalMusicScript : MonoBehaviour
{
    [SerializeField] AudioSource audioSrc, stunAudioSrc;

    PlayerScript localPlayer;

    float PlayerHeartbeatVelocity;

    private void Awake()
    {
        if (localPlayer == null)
        {
            // Falls back to the first PlayerScript found in the scene; SetPlayer can replace or
            // clear it later.
            localPlayer = FindObjectOfType<PlayerScript>();
        }
    }

    public void SetPlayer(PlayerScript player)
    {
        if (player == null)
        {
            localPlayer = null;
            return;
        }
        localPlayer = player;
    }

    // Update is called once per frame
    void Update()
    {
        if (localPlayer == null)
        {
            audioSrc.volume = 0;
            stunAudioSrc.volume = 0;
            return;
        }

        // PlayerHeartbeatVelocity carries SmoothDamp's state between frames, so it must live in a
        // field.
        audioSrc.volume = Mathf.SmoothDamp(audioSrc.volume, localPlayer.freelookscr.ShockValue, ref PlayerHeartbeatVelocity, 1f);
        // At 60 fps t is about 0.033, so each frame closes roughly 3% of the remaining gap.
        stunAudioSrc.volume = Mathf.Lerp(stunAudioSrc.volume, localPlayer.freelookscr.StunValue, Time.deltaTime * 2f);

    }
}
