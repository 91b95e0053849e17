/*
 * Receives animation events from a character model and turns them into sounds or calls on
 * components found on its parents, such as PlayerScript, PlayerHumanScript, WeaponScript and
 * WeaponManager. Integer event arguments act as switches, where 0 means off and anything else
 * means on, or as amounts. Footstep events share the canStep gate, so events that fire within 0.1
 * s of each other produce one step sound.
 */
using UnityEngine;
using System.Collections;

public class AnimationEventReceiver : MonoBehaviour
{
    
    [SerializeField]
    AudioSource audioSource;

    //Audio parameters
    [SerializeField]
    AudioClip[] stepSound;
    [SerializeField]
    AudioClip[] landSounds;
    [SerializeField]
    AudioClip[] runSound;
    [SerializeField]
    AudioClip jumpSound;
    [SerializeField]
    AudioClip[] monsterGrowlSound;

    [SerializeField]
    GameObject[] specObjs;

    public void PlaySound(AudioClip clip, float volume)
    {
        audioSource.PlayOneShot(clip, volume);
    }

    public void SendAdrenalinePump(int amount) 
    {
        GetComponentInParent<PlayerScript>().AdrenalinePump += amount;
    }

    public void PlayLandSound()
    {
        // The landing clip always plays, but the step under it is skipped if a step sound started
        // less than 0.1 s ago.
        PlayStep(1f);
        audioSource.PlayOneShot(landSounds[Random.Range(0, landSounds.Length)],0.8f);
    }

    public void PlayJumpSound()
    {
        audioSource.PlayOneShot(jumpSound, 0.8f);
    }

    public void PlayerSpawnProp(string prop_path) {
        GetComponentInParent<PlayerHumanScript>().CallCmdPlayerCreateProp(prop_path, GetComponentInParent<PlayerHumanScript>().netId);
    }

    //Event systems
    public void SetCanShoot(int state)
    {
        if (state == 0)
        {
            GetComponentInParent<WeaponScript>().canShoot = false;
        }
        else
        {
            GetComponentInParent<WeaponScript>().canShoot = true;
            GetComponentInParent<WeaponScript>().CheckReloadableWeapon();
        }
    }

    public void EmitShell()
    {
        GetComponentInParent<WeaponScript>().EmitShell();
    }

    public void SendReload()
    {
        GetComponentInParent<WeaponScript>().Reload();
    }

    public void SendFlareThrow(int drop)
    {
        GetComponentInParent<WeaponScript>().FlareThrow(drop);
    }

    public void SendStunGrenadeThrow(int drop)
    {
        GetComponentInParent<WeaponScript>().StunThrow(drop);
    }

    public void SendMorphineUse(int amount)
    {
        // Healing goes through the hurt command with a negated amount, so 25 heals 25. The NoHeal
        // modifier skips only the heal, and the mental-health cost below still applies.
        if (NetworkedGameManagerScript._instance.gamemod != NetworkedGameManagerScript.GameModificator.NoHeal)
        {
            GetComponentInParent<PlayerScript>().CallCmdCallHurtPlayer(-amount, GetComponentInParent<PlayerScript>().netId);
        }
        GetComponentInParent<PlayerHumanScript>().TakeMentalHealth();

    }

    public void SendFirstAidUse(int amount)
    {
        if (NetworkedGameManagerScript._instance.gamemod != NetworkedGameManagerScript.GameModificator.NoHeal)
        {
            GetComponentInParent<PlayerScript>().CallCmdCallHurtPlayer(-amount, GetComponentInParent<PlayerScript>().netId);
        }
    }

    public void SendSoundSfx(int sfx)
    {
        GetComponentInParent<PlayerScript>().RequestSendSound(sfx);
    }

    //Step
    bool canStep = true;

    /// <summary>
    /// Play Step sound via coroutine.
    /// </summary>
    /// <param name="volume">Play volume.</param>
    /// <param name="sfx">Sounds array</param>
    IEnumerator PlayStepCoroutine(float volume, AudioClip[] sfx) {
        canStep = false;
        audioSource.PlayOneShot(sfx[Random.Range(0,sfx.Length)], volume);
        Debug.Log("StEP!! "+this.gameObject);
        yield return new WaitForSeconds(0.1f);
        canStep = true;
    }

    /// <summary>
    /// Play walking step sfx, controlled via animator events.
    /// </summary>
    /// <param name="volume">Volume of sound step.</param>
    public void PlayStep(float volume)
    {
        if (canStep)
        {
            // The Mouse skin steps at half volume; the null-conditional makes a model with no
            // PlayerHumanScript use the normal path.
            if (GetComponentInParent<PlayerHumanScript>()?.ModelSkin == (int)PlayerHumanScript.PlayerModel.Mouse)
                StartCoroutine(PlayStepCoroutine(volume * 0.5f, stepSound));
            else
                StartCoroutine(PlayStepCoroutine(volume, stepSound));
        }
    }

    /// <summary>
    /// Play running sfx step. Sound is played by PlayStepCoroutine.
    /// </summary>
    /// <param name="volume">Volume level, passed to PlayStepCoroutine.</param>
    public void PlayRunStep(float volume)
    {
        if (canStep)
        {
            // The Mouse skin uses the walk clips for running too, at full volume.
            if (GetComponentInParent<PlayerHumanScript>()?.ModelSkin == (int)PlayerHumanScript.PlayerModel.Mouse)
                StartCoroutine(PlayStepCoroutine(volume, stepSound));
            else
                StartCoroutine(PlayStepCoroutine(volume, runSound));
        }
    }

    //Misc

    
    public void NVGAnimSwitch(int state)
    {
        // 0 turns night vision off and any other value turns it on; the WeaponManager is searched
        // among the parent's children, not on this object.
        bool nightVisionOn = state == 0 ? false : true;
        transform.parent.GetComponentInChildren<WeaponManager>().AnimToggleNightVision(nightVisionOn);
    }

    public void SuicidalInfluenceShot()
    {
        GetComponentInParent<WeaponManager>().SuicidalInfluenceCheck();
    }

    //Monster attack
    public void SendAttackScreech()
    {
        // The camera interaction handler receives the monster's CorruptedDamage, while a bot's own
        // handler takes no argument and does its own hit tests.
        audioSource.PlayOneShot(monsterGrowlSound[Random.Range(0, monsterGrowlSound.Length)]);
        transform.parent.GetComponentInChildren<CameraInteractScript>()?.MonsterAttack(GetComponentInParent<PlayerMonsterScript>().CorruptedDamage);
        transform.parent.GetComponent<BotScript>()?.MonsterAttack();
    }

    public void SeekerEnableMotionCam() {
        specObjs[0].SetActive(false);
        specObjs[1].SetActive(true);
    }
    public void SeekerDisableMotionCam() {
        specObjs[0].SetActive(true);
        specObjs[1].SetActive(false);
    }

    /// <summary>
    /// Leaves the motion camera off whenever the model is disabled. An empty specObjs marks a model
    /// without this pair.
    /// </summary>
    private void OnDisable() {
        if (specObjs.Length == 0) return;
        SeekerDisableMotionCam();
    }
}
