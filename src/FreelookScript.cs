/*
 * Drives a first-person camera's look and its screen and audio effects. Update turns mouse input
 * into a clamped target rotation and smooths it, then sets field of view, shake, hurt sway, blur,
 * chromatic aberration, vignette and the audio lowpass from the shock, stun and adrenaline values.
 * LateUpdate combines pitch with shake, weapon recoil, hurt sway and dizziness into the local
 * rotation, and adds head bob to the local position. Other code adds effects through Shake,
 * AddShock and HurtSwayAdd, and this class fades them each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Rendering;
public class FreelookScript : MonoBehaviour
{
    public float FovMultiplier = 1f;
    public Vector3 currentMouseRot;
    public Vector3 MouseRotation;
    Vector3 MouseRotationVelocity;
    [SerializeField]
    float VerticalAxisLimit;

    [SerializeField] VignetteAndChromaticAberration vignette;
    [SerializeField] UnityStandardAssets.ImageEffects.MotionBlur mblur;

    [HideInInspector]
    public float ShockValue;
    [HideInInspector]
    public float StunValue;

    float AdrenalineBoost;
    float AdrenalineBoostVelocity;
    
    CharacterController player;
    WeaponManager wpnManager;
    PlayerScript playerScr;

    
    /// <summary>
    /// Does nothing while the player is corrupted. Otherwise it loads the matching tint texture
    /// from Resources and sets the vignette to 0.5 or 0.
    /// </summary>
    public void NightVisionGogglesToggle(bool state)
    {
        if (playerScr.Corrupted) return;
        if (state)
        {
            camOver.texture = (Texture2D)Resources.Load("tint_nvg");
            vignette.intensity = 0.5f;
        }
        else
        {
            camOver.texture = (Texture2D)Resources.Load("tint_game");
            vignette.intensity = 0f;
        }
    }

    float ShakeVectorMax;
    Vector3 ShakeVectorSmoothTo;
    Vector3 ShakeVector;
    Vector3 ShakeVectorVelocity;
    /// <summary>
    /// Sets the shake amplitude, which Update lowers by 4 per second, so a value of 2 fades out in
    /// half a second.
    /// </summary>
    public void Shake(float mangitude)
    {
        ShakeVectorMax = mangitude;
    }
    IEnumerator ShakeEnumerator()
    {
        while (true)
        {
            // Picks a new shake target every 0.03 s. With ShakeVectorMax at 0 the target is zero,
            // so the camera settles back.
            ShakeVectorSmoothTo = new Vector3(Random.Range(-ShakeVectorMax, ShakeVectorMax), Random.Range(-ShakeVectorMax, ShakeVectorMax), 0f);
            yield return new WaitForSeconds(0.03f);
        }
    }

    Vector3 HurtSway;
    public void HurtSwayAdd(float hurt)
    {
        HurtSway += new Vector3(Random.Range(-hurt, hurt), Random.Range(-hurt, hurt), Random.Range(-hurt, hurt));
    }

    void Start()
    {
        StartCoroutine(ShakeEnumerator());
        player = GetComponentInParent<CharacterController>();
        playerScr = GetComponentInParent<PlayerScript>();
        wpnManager = GetComponentInChildren<WeaponManager>();
        // Needs a PostProcessVolume in the scene whose profile holds chromatic aberration and
        // vignette settings, because Update writes to both every frame.
        ppv = FindObjectOfType<PostProcessVolume>();
        ppv.profile.TryGetSettings(out chorma);
        ppv.profile.TryGetSettings(out vignetteP);

        camOver = GetComponent<ScreenOverlay>();
        // The Fox skin gets no vignette blur; Update also skips the hurt blur and dizziness for it.
        if (playerScr.GetComponent<PlayerHumanScript>() && playerScr.GetComponent<PlayerHumanScript>().ModelSkin == (int)PlayerHumanScript.PlayerModel.Fox)
        {
            vignette.blur = 0;
        }
    }



    float HurtVelocity;

    PostProcessVolume ppv;
    ChromaticAberration chorma;
    Vignette vignetteP;

    ScreenOverlay camOver;

    Vector3 dizzyVector;


    public float currentFov;
    public Vector3 sineVector;

    float TotalSineTime;
    [SerializeField] float TempSineTimeMultiplier = 2.5f;
    [SerializeField] float SineMagnitude;

    float Sine(float magn, float time, float overalltime)
    {
        return Mathf.Sin(overalltime * time) * magn;
    }


    public void AddShock(float shock)
    {
        ShockValue += shock;
        // Shock is capped at 1, and the motion blur and audio lowpass in Update both read it.
        if (ShockValue > 1f)
            ShockValue = 1f;
    }
    void Update()
    {
        if (player.isGrounded)
        {
            // The head bob phase moves forward with distance travelled on the ground, so it pauses
            // while standing still or in the air.
            TotalSineTime += (player.velocity.magnitude) * Time.deltaTime;
        }
        if (!PauseScript._isPaused && GetComponentInParent<PlayerScript>().lockStates <= 0)
        {
            currentMouseRot += new Vector3(-Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X"), 0) * SettingsManagerScript.MouseSens;
            currentMouseRot.x = Mathf.Clamp(currentMouseRot.x, -VerticalAxisLimit, VerticalAxisLimit);
        }
        // The smoothing factor is about 11.1 × deltaTime, which is roughly 0.19 per frame at 60
        // fps.
        GetComponent<Camera>().fieldOfView = Mathf.SmoothStep(GetComponent<Camera>().fieldOfView, currentFov * FovMultiplier, (1000f/90f) * Time.deltaTime);

        if(Input.GetKeyDown("j") && Input.GetKey(KeyCode.F7))
        {
            Shake(ShakeVectorMax + 5f);
        }
        if(ShakeVectorMax > 0f)
        {
            ShakeVectorMax -= Time.deltaTime * 4;
        }
        else
        {
            ShakeVectorMax = 0f;
        }
        ShakeVector = Vector3.SmoothDamp(ShakeVector, ShakeVectorSmoothTo,ref ShakeVectorVelocity, 0.03f);

        MouseRotation = Vector3.SmoothDamp(MouseRotation, currentMouseRot, ref MouseRotationVelocity, SettingsManagerScript.MouseSmooth);


        HurtSway = Vector3.Lerp(HurtSway, Vector3.zero, Time.deltaTime * 4);

        mblur.blurAmount = Mathf.Clamp(ShockValue, 0f, 0.9f);

        if(GetComponentInParent<PlayerScript>().AdrenalinePump > 0f)
        {
            AdrenalineBoost = Mathf.SmoothDamp(AdrenalineBoost, 1f, ref AdrenalineBoostVelocity, 1f);
        }
        else
        {
            AdrenalineBoost = Mathf.SmoothDamp(AdrenalineBoost, 0f, ref AdrenalineBoostVelocity, 1f);
        }

        chorma.intensity.value = AdrenalineBoost * 3f + StunValue;

        vignetteP.intensity.value = 0.25f + AdrenalineBoost * 0.075f;
        // The cutoff falls as shock rises: shock 0 gives 22000 Hz, 0.4 gives 6600 Hz, and from
        // about 0.57 upward it stays at 150 Hz.
        CustomAudioSourceScript.mainMixerStatic.audioMixer.SetFloat("Lowpass", Mathf.Clamp((1f - ShockValue * 1.75f) * 22000, 150f, 22000f));

        if (ShockValue > 0f)
        {
            if(playerScr.AdrenalinePump > 0f)
            {
                // With adrenaline, shock drops by 0.2 per second, so a full shock of 1 clears in 5
                // s instead of 25 s.
                ShockValue -= Time.deltaTime * 0.2f;
            }
            else
            {
                ShockValue -= Time.deltaTime * 0.04f;
            }
        }
        if(StunValue > 0f)
        {
            StunValue -= Time.deltaTime * .04f;
        }
        // The vertical bob runs at twice the sideways frequency, so the head dips twice during
        // each side-to-side swing.
        sineVector = new Vector3(Sine(1f, 2.3f, TotalSineTime), Sine(.4f, 4.6f, TotalSineTime), 0);
        if (this.GetComponentInParent<PlayerScript>().GetComponent<PlayerHumanScript>() && this.GetComponentInParent<PlayerScript>().GetComponent<PlayerHumanScript>().ModelSkin != (int)PlayerHumanScript.PlayerModel.Fox)
        {
            // For example, health 40 gives Hurt 60, which sets the blur to 0.6 and scales the
            // dizzy sway by (0.6 + StunValue) × 3.
            float Hurt = Mathf.Clamp(100f - playerScr.PlayerHealth, 0f, 100f);
            dizzyVector = (new Vector3(Sine(1f, 1f, Time.time * 1.5f), Sine(.6f, 2f, Time.time * 1.5f), 0) * ((Hurt / 100f) + StunValue)) * 3f;
            vignette.blur = Hurt / 100;
        }
    }
    private void LateUpdate()
    {
        if (!GetComponentInParent<PlayerScript>().KnockedOut)
        {
            // Only pitch is applied here; this method does not use the yaw in MouseRotation.y.
            transform.localRotation = Quaternion.Euler(new Vector3(MouseRotation.x, 0, 0) + ShakeVector + wpnManager.recoilVector + HurtSway + dizzyVector);
            if (!GetComponentInParent<PlayerScript>().Corrupted)
                transform.localPosition = Vector3.up * 0.598f + sineVector * 0.1f;
        }
    }

}
