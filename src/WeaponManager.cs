/*
 * Manages the local player's weapon slots, reserve ammunition, night-vision goggles and helmet
 * flashlight, and moves the held weapon model each frame. invWeapons holds weapon ids that index
 * allWeapons, with 0 as an empty cell. ammunition keeps reserves by ammo type, seeded in Start.
 * Update applies bob, sway, recoil and idle motion and then reads input. Switching, dropping and
 * goggle toggles all run through the ChangingWeapon coroutine, which hides every weapon, applies
 * the action and shows the weapon in cell currentWeapon. A suicidal-influence sequence counts
 * Fire1 presses to decide between recovery and death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[System.Serializable]
public class DoubleVector
{
    public Vector3 pos = Vector3.zero;
    public Vector3 rot = Vector3.zero;
}

public class WeaponManager : MonoBehaviour
{
    public enum WeaponAction { Switch, Drop, NVG }

    /// <summary>
    /// Id of the weapon being shown, or 0 when unarmed; set when a change finishes.
    /// </summary>
    public int animWeapon;
    [SerializeField]
    List<int> invWeapons = new List<int>();
    PlayerHumanScript player;

    FreelookScript camScr;
    WeaponScript currentWeaponScr;
    Vector3 swayVector;
    public Vector3 recoilVector;
    /// <summary>
    /// Fire1 presses counted during suicidal influence and compared with mentalFightInitialBarrier.
    /// The barrier starts at 11 and grows by 3 after each check.
    /// </summary>
    int mentalFightVar;
    bool mentalHealthZero;
    int mentalFightInitialBarrier = 11;
    /// <summary>
    /// Reserve count per ammo type. For weapons that are not reloadable, it counts the items
    /// themselves.
    /// </summary>
    public Dictionary<string, int> ammunition = new Dictionary<string, int>();
    WeaponAction currentAction;
    /// <summary>
    /// A cell index into invWeapons, not a weapon id.
    /// </summary>
    int currentWeapon;
    public bool isChangingWeapon;

    /// <summary>
    /// Indexed by weapon id; ChangingWeapon treats a null entry as unarmed.
    /// </summary>
    public GameObject[] allWeapons;

    bool NightVisionGogglesEquiped = false;
    [SerializeField]
    GameObject NightVisionLight;
    [SerializeField]
    Animator NightVisionModel;

    public bool HelmetFlashlightEquiped = false;
    public GameObject HelmetFlashlight;

    #region INV

    public int[] GetInventoryWeapons()
    {
        return invWeapons.ToArray();
    }

    public void SwapWeapons(int id1, int id2)
    {
        // The active cell may now hold a different weapon, so the current model is hidden;
        // currentWeapon itself is not changed.
        int localWeaponId = invWeapons[id1];
        int anotherWeaponId = invWeapons[id2];

        invWeapons[id1] = anotherWeaponId;
        invWeapons[id2] = localWeaponId;
        HideWeapon();
    }

    public WeaponScript getCurrentWeaponScript()
    {
        // The placeholder has an empty ammo type, so callers can read TypeOfAmmunition without
        // checking for null.
        if (currentWeaponScr != null) { return currentWeaponScr; } else { return new WeaponScript() { TypeOfAmmunition = "" }; }
    }






    //Suicidal Influence
    public void SuicidalInfluence()
    {
        // Starts the press challenge by zeroing the counter and the on-screen meter; each Fire1
        // press then raises both.
        mentalHealthZero = true;
        GameCanvasScript._instance.QTEFillMeterSet(0);
        mentalFightVar = 0;
        currentWeaponScr.OnWeaponChange();
    }
    public void SuicidalInfluenceStop()
    {
        mentalHealthZero = false;
        player.SuicidalInfluenceOvercame();
    }
    public void SuicidalDeath()
    {
        player.RequestSendSound(currentWeaponScr.ShootSfx);
        mentalHealthZero = false;
        // Sends 650 damage to the player's own netId.
        player.CallCmdCallHurtPlayer(650f, player.netId);
        HideWeapon();
    }
    public void HideWeapon()
    {
        if (currentWeaponScr != null)
        {
            currentWeaponScr.gameObject.SetActive(false);
            currentWeaponScr = null;
        }
    }
    public void SuicidalInfluenceCheck()
    {
        // With the barrier at 11, 11 or more presses means recovery. Fewer presses with an empty
        // clip also means recovery, plus sound 23. Fewer presses with rounds in the clip means
        // death. The +3 makes the next challenge require 14 presses. The lockStates decrement
        // releases one lock level on the player.
        if (mentalFightVar >= mentalFightInitialBarrier) { SuicidalInfluenceStop(); } else 
        {
            if (currentWeaponScr?.AmmoIn <= 0)
            {
                SuicidalInfluenceStop();
                player.RequestSendSound(23);
            }
            else
            {
                SuicidalDeath();
            }
        }
        mentalFightInitialBarrier += 3;
        GetComponentInParent<PlayerScript>().lockStates--;
    }








    public bool CheckTransferAmmo()
    {
        if (currentWeaponScr != null && currentWeaponScr.Reloadable && currentWeaponScr.AmmoIn > 0) return true;
        return false;
    }

    /// <summary>
    /// typeOf must already be a key, since += on a missing dictionary key throws.
    /// </summary>
    public void AddAmmunition(int amount, string typeOf)
    {
        ammunition[typeOf] += amount;
    }

    /// <summary>
    /// Returns the rounds that were in the clip and leaves it empty, with the HUD showing 0 plus
    /// the reserve.
    /// </summary>
    public int EmptyClip()
    {
        if (currentWeaponScr != null)
        {
            int res = currentWeaponScr.AmmoIn;
            currentWeaponScr.AmmoIn = 0;
            GameCanvasScript._instance.UpdateWeaponAmmunitionText(0, ammunition[currentWeaponScr.TypeOfAmmunition]);
            return res;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Needs an active weapon, because currentWeaponScr is read without a null check.
    /// </summary>
    public string CheckTypeOfAmmunition()
    {
        return currentWeaponScr.TypeOfAmmunition;
    }
    #endregion
    void Start()
    {
        player = GetComponentInParent<PlayerHumanScript>();
        camScr = GetComponentInParent<FreelookScript>();
        
        if (NightVisionModel != null)
        {
            NightVisionModel.gameObject.SetActive(true);
        }

        // Each distinct ammo type gets one entry, seeded with the DefaultAmmoOut of the first
        // weapon in allWeapons that uses it; null entries are skipped.
        foreach(GameObject wpnObj in allWeapons)
        {
            if(wpnObj != null)
            {
                if (!ammunition.ContainsKey(wpnObj.GetComponent<WeaponScript>().TypeOfAmmunition))
                {
                    ammunition.Add(wpnObj.GetComponent<WeaponScript>().TypeOfAmmunition, wpnObj.GetComponent<WeaponScript>().DefaultAmmoOut);
                }
            }
        }
    }

    public void RemoveWeapon()
    {
        #region OBSOLETE
        // Clears the active cell to 0 and resets animWeapon, then refreshes the weapon list on the
        // HUD.
        allWeapons[invWeapons[currentWeapon]].SetActive(false);
        invWeapons[currentWeapon] = 0;
        animWeapon = 0;
        SendUpdateWpnsText();
        Debug.Log("RemoveWeapon");
        #endregion
        player.WeaponChange();
    }

    public void PresetWeaponAdd(int id, int invCellId, int ammoOut)
    {
        // Overwrites the reserve for that weapon's ammo type, rather than adding to it, and puts
        // the id in the given cell.
        ammunition[allWeapons[id].GetComponent<WeaponScript>().TypeOfAmmunition] = ammoOut;
        invWeapons[invCellId] = id;
    }

    /// <summary>
    /// True only for a reloadable weapon that is already in some cell.
    /// </summary>
    public bool IsWeaponUnloadable(int id)
    {
        if(allWeapons[id].GetComponent<WeaponScript>().Reloadable == false)
        {
            return false;
        }
        if (invWeapons.Contains(id))
        {
            return true;
        }
        return false;
    }

    public bool AddWeapon(int id, int ammoIn)
    {
        // Refused only when no cell is empty and the weapon is not already held.
        if (!(invWeapons.Contains(0) || invWeapons.Contains(id)))
        {
            return false;
        }
        int emptyCell = -1;
        WeaponScript scr = allWeapons[id].GetComponent<WeaponScript>();
        // A weapon that is already held becomes ammo. A reloadable one adds ammoIn to the reserve;
        // for example, 30 held plus 12 gives 42. A non-reloadable one adds one item.
        foreach (int wpnInCell in invWeapons)
        {
            if(wpnInCell == id)
            {
                if(scr.Reloadable)
                {
                    ammunition[scr.TypeOfAmmunition] += ammoIn;
                }
                else
                {
                    ammunition[scr.TypeOfAmmunition] += 1;
                    Debug.Log("Reloadable ammo add.");
                }
                if (scr.gameObject.activeInHierarchy) { scr.SendUpdateWpnsText(); }
                return true;
            }
        }
        foreach (int wpnInCell in invWeapons)
        {
            if (wpnInCell == 0)
            {
                // IndexOf(0) returns the first zero cell, so emptyCell ends up as the lowest empty
                // index.
                emptyCell = invWeapons.IndexOf(wpnInCell);
            }
        }
        if (emptyCell != -1)
        {
            invWeapons[emptyCell] = id;
            if (scr.Reloadable)
            {
                // A newly picked-up reloadable weapon keeps its clip contents as AmmoIn, and the
                // reserve is left unchanged.
                allWeapons[id].GetComponent<WeaponScript>().AmmoIn = ammoIn;
            }
            else
            {
                ammunition[scr.TypeOfAmmunition] += 1;
                Debug.Log("Reloadable ammo add on pickup.");
            }
        }
        SendUpdateWpnsText();
        return true;
    }


    public void AnimToggleNightVision(bool state)
    {
        // Sends the goggle state to the player's command and also applies it locally to the light,
        // camera and HUD fade.
        player.CallCmdToggleNightVisionGoggles(state);
        NightVisionLight.SetActive(state);
        GetComponentInParent<FreelookScript>().NightVisionGogglesToggle(state);
        GameCanvasScript._instance.NightVisionFadeToggle(state);
    }

    void ToggleNVG()
    {
        NightVisionGogglesEquiped = !NightVisionGogglesEquiped;
        NightVisionModel.SetBool("NVGEquiped", NightVisionGogglesEquiped);
    }
    void CheckForInputs()
    {
        if (Input.GetButtonDown("NightVision"))
        {
            // Goggles require the Commando class or the all-classes setting, no pause, no change
            // in progress, and no locks on the player.
            if (player.currentClass == PlayerHumanScript.PlayerClass.Commando || SettingsManagerScript.AllClassesNvgBoolean)
            {
                if (!PauseScript._isPaused)
                {
                    if (!isChangingWeapon && GetComponentInParent<PlayerScript>().lockStates <= 0)
                    {
                        currentAction = WeaponAction.NVG;
                        StartCoroutine(ChangingWeapon(currentWeapon));
                    }
                }
            }
        }
        if (Input.GetButtonDown("Flashlight"))
        {
            if (HelmetFlashlightEquiped)
            {
                if (!PauseScript._isPaused)
                {
                    if(player.lockStates <= 0)
                    {
                        // The command receives the state read after the toggle, so it matches what
                        // is now visible.
                        HelmetFlashlight.SetActive(!HelmetFlashlight.activeInHierarchy);
                        player.CallCmdToggleHelmetFlashlight(HelmetFlashlight.activeInHierarchy);
                    }
                }
            }
        }
        if (Input.GetButtonDown("Fire1"))
        {
            if (mentalHealthZero)
            {
                mentalFightVar++;
                // The meter shows progress toward the barrier; for example, 5 presses against 11
                // fills it to about 0.45.
                GameCanvasScript._instance.QTEFillMeterSet((float)mentalFightVar / (float)mentalFightInitialBarrier);
            }
        }


        if (Input.anyKeyDown && !isChangingWeapon && !PauseScript._isPaused && GetComponentInParent<PlayerScript>().lockStates <= 0)
        {
            for (int i = 0; i < 7; i++)
            {
                if (Input.GetKeyDown((i + 1).ToString()))
                {
                    currentAction = WeaponAction.Switch;
                    StartCoroutine(ChangingWeapon(i));
                }
            }
        }
        // A reloadable weapon can always be dropped. Other weapons can be dropped if they are not
        // Interactable or if reserve items remain.
        if (Input.GetButtonDown("Drop") && GetComponentInChildren<WeaponScript>() != null)
        {
            if (GetComponentInChildren<WeaponScript>().Reloadable == true)
            {
                DropWeapon();
            }
            else if(GetComponentInChildren<WeaponScript>().Interactable == false || ammunition[GetComponentInChildren<WeaponScript>().TypeOfAmmunition] > 0)
            {
                DropWeapon();
            }
        }
    }
    void Update()
    {

        // Recoil decays toward zero each frame at a rate of 6 per second.
        recoilVector = Vector3.Lerp(recoilVector, Vector3.zero, Time.deltaTime * 6);
        if (!PauseScript._isPaused)
        {
            if (GetComponentInParent<PlayerScript>().lockStates <= 0)
            {
                // Mouse motion pushes sway the opposite way at a 0.1 scale. Sway then eases back
                // toward zero and is capped at a magnitude of 15.
                swayVector -= new Vector3(Input.GetAxis("Mouse Y"), -Input.GetAxis("Mouse X"), Input.GetAxis("Mouse X")) * 0.1f;
            }
        }
        swayVector = Vector3.Lerp(swayVector, Vector3.zero, Time.deltaTime * 2);
        swayVector = Vector3.ClampMagnitude(swayVector, 15);

        Vector3 idleVector = new Vector3(Mathf.Sin(Time.time * 1f * 0.5f), Mathf.Sin(Time.time * 2f * 0.5f) * 0.4f, 0);
        // Aiming sets the multiplier to 0, which removes head bob and idle motion and leaves only
        // sway and recoil.
        float aiming_multiplier = currentWeaponScr != null && currentWeaponScr.isAiming ? 0 : 1;
        transform.localPosition = camScr.sineVector * aiming_multiplier * 0.0125f;
        transform.localRotation = Quaternion.Euler((camScr.sineVector * aiming_multiplier * 2) + swayVector + recoilVector + (idleVector * aiming_multiplier));
        // Acts as a watchdog: if isChangingWeapon stays true for 8 seconds it is cleared, so
        // weapon input is not blocked for good.
        if (isChangingWeapon)
        {
            NoChangeTimer -= Time.deltaTime;
            if (NoChangeTimer <= 0)
            {
                isChangingWeapon = false;
            }
        }
        else
        { 
            NoChangeTimer = 8;
        }

        CheckForInputs();
    }
    float NoChangeTimer;
    void DropWeapon()
    {
        if (!isChangingWeapon && !PauseScript._isPaused && GetComponentInParent<PlayerScript>().lockStates <= 0)
        {
            currentAction = WeaponAction.Drop;
            // -255 tells ChangingWeapon to keep currentWeapon as it is.
            StartCoroutine(ChangingWeapon(-255));
        }
    }

    public void SendUpdateWpnsText()
    {
        GameCanvasScript._instance.UpdateWeaponsText(invWeapons.ToArray());
    }
    /// <summary>
    /// Runs one switch, drop or goggle toggle. A current weapon that cannot shoot aborts the action
    /// with nothing changed. Otherwise the weapon plays its deselect animation, waits 0.3 seconds,
    /// and a sound plays. After a further wait, every weapon is hidden. Goggles then wait 1.75
    /// seconds, and a drop updates the ammo and the cell. Finally the weapon in cell currentWeapon
    /// is shown.
    /// </summary>
    IEnumerator ChangingWeapon(int currentWpn)
    {
        if (currentWeaponScr != null)
        {
            if (currentWeaponScr.canShoot)
            {
                isChangingWeapon = true;
                if (currentWpn != -255)
                {
                    currentWeapon = currentWpn;
                }

                currentWeaponScr.GetComponentInChildren<Animator>().SetTrigger("Deselect");
                currentWeaponScr.OnWeaponChange();
                yield return new WaitForSeconds(0.3f);
            }
            else
            {
                yield break;
            }
        }
        else
        {
            isChangingWeapon = true;
            if (currentWpn != -255)
            {
                currentWeapon = currentWpn;
            }
        }

        // Random.Range with ints excludes the maximum, so the sound is 16, 17 or 18.
        GetComponentInParent<PlayerScript>().RequestSendSound(Random.Range(16, 19));
        // 255, 255 is passed to the HUD ammo text while no weapon is shown.
        GameCanvasScript._instance.UpdateWeaponAmmunitionText(255, 255);
        // The extra 0.3 seconds are skipped only for the Raccoon skin with no weapon or one holding
        // under 100 rounds.
        if (player.ModelSkin != (int)PlayerHumanScript.PlayerModel.Raccoon || (currentWeaponScr != null && currentWeaponScr.MaxAmmoIn >= 100)) yield return new WaitForSeconds(0.3f);

        foreach(GameObject weapon in allWeapons)
        {
            if(weapon != null)
            {
                weapon.SetActive(false);
            }
        }
        // For goggles currentWeapon is unchanged, so after the animation the same weapon comes
        // back.
        if (currentAction == WeaponAction.NVG)
        {
            ToggleNVG();
            yield return new WaitForSeconds(1.75f);
        }


        isChangingWeapon = false;
        // A drop passes the clip count to WeaponDrop. A non-reloadable weapon uses up one reserve
        // item, and the cell is cleared only when none are left; with 2 grenades one drop leaves
        // 1, and with 1 the cell is emptied. A reloadable weapon always clears its cell.
        if(currentAction == WeaponAction.Drop)
        {
            if(currentWeaponScr != null)
            {
                player.WeaponDrop(currentWeaponScr.AmmoIn);
                if (!currentWeaponScr.Reloadable)
                {
                    if(currentWeaponScr.Interactable == false || ammunition[currentWeaponScr.TypeOfAmmunition] > 0)
                    {
                        ammunition[currentWeaponScr.TypeOfAmmunition] -= 1;
                        if(ammunition[currentWeaponScr.TypeOfAmmunition] <= 0)
                        {
                            #region OBSOLETE
                            RemoveWeapon();
                            #endregion
                        }
                    }
                }
                else
                {
                    invWeapons[currentWeapon] = 0;
                }
                SendUpdateWpnsText();
            }
        }

        // An empty cell (id 0) or a null allWeapons entry leaves the player unarmed.
        if(allWeapons[invWeapons[currentWeapon]] != null)
        {
            animWeapon = invWeapons[currentWeapon];
            allWeapons[invWeapons[currentWeapon]].SetActive(true);
            currentWeaponScr = allWeapons[invWeapons[currentWeapon]].GetComponent<WeaponScript>();
            currentWeaponScr.canShoot = true;
            SendUpdateWpnsText();
        }
        else
        {
            currentWeaponScr = null;
            animWeapon = 0;
        }
        player.WeaponChange();
    }
}
