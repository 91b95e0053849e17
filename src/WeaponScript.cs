/*
 * Runs a first-person weapon held under a player object. Each frame Update reads fire, aim and
 * reload input, counts down the fire-rate and lockout timers, and eases the weapon toward its hip
 * or aim pose. Use spends magazine rounds on reloadable weapons, or one unit from the
 * WeaponManager ammunition pool keyed by TypeOfAmmunition for other items. It then applies recoil,
 * camera shake and sound through parent components and asks for hits and bullet holes. CallReload
 * starts the "Reload" animation, and Reload refills the magazine from the same pool. While
 * canShoot is false, new shots and reloads are blocked until canShootClearTimer runs out.
 */
using UnityEngine;
using Mirror;

public class WeaponScript : MonoBehaviour
{
    [SerializeField] private float DamagePerBullet = 11f;
    [SerializeField] private int bulletsPerShot = 1;
    [SerializeField] private float Spread = 3f;
    
    public DoubleVector aimVectors;
    public DoubleVector currentVectors;
    /// <summary>
    /// SmoothDamp reads and updates this velocity every frame, so it has to persist between Update
    /// calls.
    /// </summary>
    private DoubleVector vectorsVelocity = new DoubleVector();

    public int AmmoIn;
    public int MaxAmmoIn;
    [Space]
    public string WeaponNameFile;
    public int WeaponNameFileId;
    [Space]
    public string TypeOfAmmunition;
    public int DefaultAmmoOut;
    public bool Interactable;

    [SerializeField] private float FireRate;
    [SerializeField] private bool isAutomatic;

    public bool Reloadable;
    /// <summary>
    /// Seconds left until the next shot. It is set to FireRate by each reloadable use and to 0.25
    /// by Set_UI_afterGlow.
    /// </summary>
    private float TimerToShoot;

    public bool isAiming;

    public int ShootSfx;

    [SerializeField] private float Recoil;

    public bool canShoot;

    [SerializeField] private ParticleSystem muzzleFlash;
    [SerializeField] private ParticleSystem bulletShells;

    /// <summary>
    /// Seconds left before canShoot is restored. Update only counts it down while canShoot is
    /// false.
    /// </summary>
    private float canShootClearTimer;

    void Start()
    {
        OnAimToggled();
    }

    void OnEnable()
    {
        SendUpdateWpnsText();
    }

    public void EmitShell()
    {
        bulletShells.Play();
    }

    private bool CanPlayerDoThis()
    {
        // The player cannot act while paused, while any lock state is held, or during a weapon
        // switch.
        if (PauseScript._isPaused || GetComponentInParent<PlayerScript>().lockStates > 0 || GetComponentInParent<WeaponManager>().isChangingWeapon) return false;
        return true;
    }

    public void Set_UI_afterGlow()
    {
        TimerToShoot = 0.25f;
    }

    private void Use()
    {
        if (!Interactable) return;
        if (!canShoot) return;
        if (TimerToShoot > 0) return;
        if (!CanPlayerDoThis()) return;
        if (Reloadable)
        {
            // The fire-rate delay is charged before the magazine is checked, so even an empty
            // click waits one interval before the next try.
            TimerToShoot = FireRate;
            if (AmmoIn > 0)
            {
                AmmoIn -= 1;
                float recoilMultiplier = 1;
                int modelSkin = GetComponentInParent<PlayerHumanScript>().ModelSkin;
                // Example: with Recoil 2 and the Dog skin, pitch recoil is -1.4 and yaw and roll
                // each fall within ±0.7. Raccoon scales recoil by 1.25, and other skins keep 1.
                if (modelSkin == (int)PlayerHumanScript.PlayerModel.Raccoon)
                {
                    recoilMultiplier = 1.25f;
                }
                if (modelSkin == (int)PlayerHumanScript.PlayerModel.Dog)
                {
                    recoilMultiplier = 0.7f;
                }
                GetComponentInParent<WeaponManager>().recoilVector += 
                new Vector3(-Recoil, Random.Range(-Recoil, Recoil) / 2,
                Random.Range(-Recoil, Recoil) / 2)
                * recoilMultiplier;
                // Shake grows with damage; the default 11 gives a shake of about 1.22.
                GetComponentInParent<FreelookScript>().Shake(DamagePerBullet / 9);
                if (ShootSfx != -1) GetComponentInParent<PlayerScript>().RequestSendSound(ShootSfx);
                if (muzzleFlash != null) muzzleFlash.Play();
                GetComponentInChildren<Animator>().SetTrigger("Interact");
                // Only these four ammunition types fire bullets. Other reloadable weapons still
                // spend a round and play the animation and sound, but cause no hits.
                if (TypeOfAmmunition == "762x51" ||
                    TypeOfAmmunition == "9mm" ||
                    TypeOfAmmunition == "shells" ||
                    TypeOfAmmunition == ".50")
                {
                    // Shells keep their spread while aiming, while the other types fire with zero
                    // spread when aiming.
                    float spread = (!isAiming || TypeOfAmmunition == "shells") ? Spread : 0f;
                    for (int i = 0; i < bulletsPerShot; i++)
                    {
                        // Each pellet's damage is rolled separately between 0.8 and 1.3 times
                        // DamagePerBullet, which is 8.8 to 14.3 for the default 11.
                        GetComponentInParent<CameraInteractScript>().PlayerShot(Random.Range(DamagePerBullet * 0.8f, DamagePerBullet * 1.3f), spread);
                        Debug.Log("Player shot with weapon");
                    }
                    // Large-magazine weapons and .50 rounds add stun on every shot, and both
                    // bonuses add up when they apply together.
                    if (MaxAmmoIn > 90) GetComponentInParent<FreelookScript>().StunValue += 0.01f;
                    if (TypeOfAmmunition == ".50") GetComponentInParent<FreelookScript>().StunValue += 0.05f;
                    
                    GetComponentInParent<PlayerHumanScript>().CallCmdCreateBulletHoles(bulletsPerShot, spread);
                }
            }
            else
            {
                // With auto-reload off, an empty magazine only plays sound 23. CallReload plays
                // the same sound if the pool is also empty.
                if (!SettingsManagerScript.AutoReload) GetComponentInParent<PlayerScript>().RequestSendSound(23);
                else CallReload();

            }
        }
        else if (GetComponentInParent<WeaponManager>().ammunition[TypeOfAmmunition] > 0)
        {
            // Items that can't be reloaded lock further use for about 8 seconds, until Update's
            // countdown sets canShoot back to true.
            canShootClearTimer = 8f;
            canShoot = false;
            GetComponentInChildren<Animator>().SetTrigger("Interact");
            GetComponentInParent<WeaponManager>().ammunition[TypeOfAmmunition]--;
        }
        // Reached by every use that passes the gates, so the ammo display stays current even when
        // nothing was fired.
        SendUpdateWpnsText();
    }

    private void OnAimToggled()
    {
        currentVectors = isAiming ? aimVectors : new DoubleVector();
        // Aiming narrows the field of view to 70 percent.
        GetComponentInParent<FreelookScript>().FovMultiplier = isAiming ? 0.7f : 1f;
        GetComponentInParent<PlayerHumanScript>().WeaponOnAimToggled(isAiming);
    }

    private void OnFlashlightToggled()
    {
    }

    public void OnWeaponChange()
    {
        // Switching weapons always drops aim, so the next weapon starts in the hip pose with
        // normal field of view.
        isAiming = false;
        OnAimToggled();
    }

    public void FlareThrow(int drop)
    {
        // The last argument picks the throwable: 0 here and 1 in StunThrow.
        GetComponentInParent<PlayerHumanScript>().CallCmdSpawnThrowable(GetComponentInParent<FreelookScript>().MouseRotation, drop, 0);
    }
    public void StunThrow(int drop)
    {
        GetComponentInParent<PlayerHumanScript>().CallCmdSpawnThrowable(GetComponentInParent<FreelookScript>().MouseRotation, drop, 1);
    }

    public void SendUpdateWpnsText()
    {
        GameCanvasScript._instance.UpdateWeaponAmmunitionText(AmmoIn, GetComponentInParent<WeaponManager>().ammunition[TypeOfAmmunition]);
    }

    public void CheckReloadableWeapon()
    {
        if (!Reloadable)
        {
            // Items that can't be reloaded and have an empty pool are removed from the player.
            if (GetComponentInParent<WeaponManager>().ammunition[TypeOfAmmunition] <= 0)
            {
                GetComponentInParent<WeaponManager>().RemoveWeapon();
                GameCanvasScript._instance.UpdateWeaponAmmunitionText(255, 255);
            }
        }
    }

    private void CallReload()
    {
        if (PauseScript._isPaused) return;
        if (GetComponentInParent<PlayerScript>().lockStates > 0) return;
        // A reload needs a reloadable weapon, no active lockout and a magazine that isn't full.
        if (Reloadable &&
            canShoot &&
            AmmoIn < MaxAmmoIn)
        {
            if (GetComponentInParent<WeaponManager>().ammunition[TypeOfAmmunition] <= 0) 
            {
                GetComponentInParent<PlayerScript>().RequestSendSound(23);
                return;
            }
            canShoot = false;
            // A 7-second lockout covers the reload animation, after which Update sets canShoot
            // back to true.
            canShootClearTimer = 7;
            GetComponentInChildren<Animator>().SetTrigger("Reload");
        }
    }

    public void Reload()
    {
        // Example: with MaxAmmoIn 30, AmmoIn 10 and a pool of 12, the pool drops to -8 and the
        // magazine to 30. The next step then gives the magazine 22 and sets the pool to 0.
        GetComponentInParent<WeaponManager>().ammunition[TypeOfAmmunition] -= MaxAmmoIn - AmmoIn;
        AmmoIn = MaxAmmoIn;
        if (GetComponentInParent<WeaponManager>().ammunition[TypeOfAmmunition] < 0)
        {
            AmmoIn += GetComponentInParent<WeaponManager>().ammunition[TypeOfAmmunition];
            GetComponentInParent<WeaponManager>().ammunition[TypeOfAmmunition] = 0;
        }
        SendUpdateWpnsText();
    }

    void Update()
    {

        if (TimerToShoot > 0) TimerToShoot -= Time.deltaTime;

        // Because && binds tighter than ||, semi-automatic weapons fire once per press and
        // automatic ones fire every frame the button is held.
        if (
            Input.GetButtonDown("Fire1") && !isAutomatic ||
            Input.GetButton("Fire1") && isAutomatic)
        {
            Use();
        }

        // Only reloadable weapons can toggle aim; other items use the same button for throwing or
        // boosting.
        if (Input.GetButtonDown("AimDownSights") &&
            CanPlayerDoThis() &&
            Reloadable)
        {
            isAiming = !isAiming;
            OnAimToggled();
        }

        if (CanPlayerDoThis())
            GetComponentInChildren<Animator>().SetBool("rmb", Input.GetButton("AimDownSights"));

        // For flares, pressing aim spends one flare and starts an 8-second lockout.
        if (Input.GetButtonDown("AimDownSights") &&
            TypeOfAmmunition == "flares" &&
            CanPlayerDoThis() && canShoot)
        {
            canShootClearTimer = 8f;
            canShoot = false;
            GetComponentInParent<WeaponManager>().ammunition[TypeOfAmmunition]--;
            SendUpdateWpnsText();
        }
        if (Input.GetButtonUp("AimDownSights") &&
            CanPlayerDoThis() &&
            canShoot)
        {
            // A net id of 0 means no player is under the screen center.
            uint playerId = GetComponentInParent<CameraInteractScript>().screenCenter_getPlayerNetId();
            bool aimingAtPlayer = playerId != 0;
            GetComponentInChildren<Animator>().SetBool("aiming_at_friend", aimingAtPlayer);
            if (aimingAtPlayer)
            {
                if (TypeOfAmmunition == "morphine" ||
                    TypeOfAmmunition == "adrenaline")
                {
                    canShootClearTimer = 8f;
                    canShoot = false;
                    GetComponentInParent<WeaponManager>().ammunition[TypeOfAmmunition]--;
                    SendUpdateWpnsText();
                    // Morphine sends -40 and adrenaline sends 40 to the targeted player, and both
                    // spend one unit from the pool.
                    int type = TypeOfAmmunition == "morphine" ? -40 : 40;
                    GetComponentInParent<CameraInteractScript>().SendFriendBoost(type, playerId);
                }
            }
        }

        if (Input.GetButtonDown("Reload"))
        {
            CallReload();
        }

        // Position eases with a 0.12-second smoothing time, while rotation slerps with a per-frame
        // factor of deltaTime times 2.
        transform.localPosition = Vector3.SmoothDamp(transform.localPosition, currentVectors.pos, ref vectorsVelocity.pos, 0.12f);
        transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(currentVectors.rot), Time.deltaTime * 2f);

        
        if (!canShoot)
        {
            if (canShootClearTimer > 0) canShootClearTimer -= Time.deltaTime;
            else
            {
                // The timer is reset to 2 when canShoot is restored, so a later lockout that
                // clears canShoot without setting its own time lasts 2 seconds.
                canShootClearTimer = 2f;
                canShoot = true;
            }
        }
    }
}
