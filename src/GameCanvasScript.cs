/*
 * Drives one scene's in-match HUD and its pre-match lobby list, and other scripts reach it through
 * the static instance set in Awake. Panels that need the player's input (notes, elevator, keypad,
 * door hacking, inventory, monster floor move, chat) raise the local game player's lockStates when
 * they open and lower it when they close, so every open needs exactly one matching close. Update
 * counts down the hint, monster-floor and restart timers, then either refreshes the HUD or, until
 * GameIsStarting (or singleplayer Start) sets GameStarted, rebuilds the lobby list. Start of play
 * runs GameIsStarting, then ShowClassPerkPanel, then SetPlayerClass, then SetPlayerModel, which
 * spawns the player. End-of-round screens fade the audio, list players and match stats, and can
 * start a countdown that ends the game back to the lobby.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.IO;
using Mirror;

public class GameCanvasScript : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the last instance to wake wins, and callers use it as the single canvas.
    /// </summary>
    public static GameCanvasScript _instance;
    [SerializeField] private Animator gameUI_anim;

    [SerializeField] private Text PlayerData;
    [SerializeField] private Text InvWeaponsText;
    [SerializeField] private Text GameTimerText;
    [SerializeField] private Text PlayerRemainingText;
    [SerializeField] private AudioSource remainingSfx;

    [SerializeField] private GameObject TabPanelObj;
    [SerializeField] private Text PlayerSquad;
    [SerializeField] private Text YourOwnInfo;
    [SerializeField] private Text PlayerHintText;
    /// <summary>
    /// Seconds left before the hint text is cleared; HintBoolean ensures Update clears it only once
    /// per hint.
    /// </summary>
    private float HintTimer;
    private bool HintBoolean;
    public Text alertText;
    [SerializeField] private Text SpectatorText;
    [SerializeField] private Text SpectatorInfoText;

    [SerializeField] private GameObject GameUiObj;
    [SerializeField] private GameObject elevatorUi;
    [SerializeField] private Button floor1_button;
    [SerializeField] private Button floor3_button;
    [SerializeField] private GameObject doorCodeUi;
    [SerializeField] private InputField doorCodeInput;
    [SerializeField] private GameObject doorHackUi;
    [SerializeField] private Text doorHackingText;
    [SerializeField] private GameObject noteUiObj;
    [SerializeField] private Text noteText;
    
    [SerializeField] private GameObject inv_ui;
    [SerializeField] private GameObject[] inv_ui_buttons;
    [SerializeField] private Text healthText;
    [SerializeField] private RectTransform healthBar;
    [SerializeField] private Image healthBarMask;
    [SerializeField] private Text mentalText;
    [SerializeField] private RectTransform SprintBar;

    public Text OtherPlayerCrosshair;
    public GameObject voiceChatIcon;

    [SerializeField] private GameObject GameModObj;
    [SerializeField] private Text GameModText;
    [SerializeField] private Text GameModDesc;
    [SerializeField] private GameObject ReturnToLobbyButton;

    [SerializeField] private Mask debugCanvasHider;
    [SerializeField] private InputField chatBoxInput;

    [SerializeField] private GameObject selectionObject;
    [SerializeField] private GameObject randomSpawnLoadScreen;
    [SerializeField] private Button[] classButtons;
    [SerializeField] private Button[] perkButtons;
    [SerializeField] private GameObject classLayout;
    [SerializeField] private GameObject perkLayout;
    [SerializeField] private Text classDesc;
    [SerializeField] private Text perkDesc;

    [SerializeField] private GameObject WinScreenObj;
    [SerializeField] private Text winScreenText;
    [SerializeField] private Text winScreenMatchText;
    [SerializeField] private Text winScreenPlayerText;
    [SerializeField] private Text winScreenStatsText;
    [SerializeField] private Text winScreenRestartText;

    [SerializeField] AudioSource OhNoSfx;
    [SerializeField] Animator NightVisionAnim;
    [SerializeField] AudioClip[] NvgSfx;
    /// <summary>
    /// One-based index of the note shown by TranslatePage; it stays within 1..DocumentsCollected.
    /// </summary>
    int currentDocument = 1;
    /// <summary>
    /// First slot picked for an inventory swap, or -1 while no slot is picked yet.
    /// </summary>
    int temp_slot_id = -1;

    [SerializeField] Text hqMsgs;
    [SerializeField] GameObject hqMsgsHint;
    /// <summary>
    /// Newest-last list of headquarters messages, capped at four entries by
    /// AddMessageFromHeadquaters.
    /// </summary>
    List<string> hqMessagesCache = new List<string>();

    /// <summary>
    /// Class and perk hovers share one localization table, so the same entry by id is written into
    /// both description labels.
    /// </summary>
    public void OnPerkOrClassMouseOver(int id)
    {
        classDesc.text = UITextLocScript.GetLocalizationText("ClassAndPerks")[id];
        perkDesc.text = UITextLocScript.GetLocalizationText("ClassAndPerks")[id];
    }

    public void OnMouseExitPerkOrClass()
    {
        classDesc.text = "";
        perkDesc.text = "";
    }

    [SerializeField] Animator qte_successAnim;
    [SerializeField] GameObject qteObj;
    [SerializeField] Image[] qteFillMeter;
    [SerializeField] GameObject qteBlackOut;
    [SerializeField] Text qteText;
    /// <summary>
    /// State 0 hides the panel and fires the success animation; states 1 to 3 show it with hint
    /// entries 6 to 8; any other nonzero state shows the panel but leaves the previous text.
    /// </summary>
    public void SwitchQTEScreen(int state)
    {
        // Maps state to a visibility flag: only 0 hides, so 1, 2, 3 and any other value show.
        var showPanel = (state == 0 ? 0 : 1) != 0;
        qteObj.SetActive(showPanel);
        if (!showPanel) { qte_successAnim.SetTrigger("anim"); }
        switch (state)
        {
            default: break;
            case 1:
                qteText.text = UITextLocScript.GetLocalizationText("Notes/extrahints")[6];
                break;
            case 2:
                qteText.text = UITextLocScript.GetLocalizationText("Notes/extrahints")[7];
                break;
            case 3:
                qteText.text = UITextLocScript.GetLocalizationText("Notes/extrahints")[8];
                break;
        }
    }
    /// <summary>
    /// Expects set as a fraction; for 0.5 both meters become 152.5 wide and the blackout scales to
    /// 1.75, and for 1 they reach 305 and 2.5.
    /// </summary>
    public void QTEFillMeterSet(float set)
    {
        qteFillMeter[0].rectTransform.sizeDelta = new Vector2(305f * set, 16.83f);
        qteFillMeter[1].rectTransform.sizeDelta = new Vector2(305f * set, 16.83f);
        qteBlackOut.transform.localScale = Vector2.one * (1f + set * 1.5f);
    }

    [SerializeField] GameObject Monster_floorMovePanel;
    [SerializeField] Text Monster_floorMoveText;
    public GameObject ds_whitePanel;

    /// <summary>
    /// Counted down in Update; monsterFloor_start marks that the panel and its lock are still open.
    /// </summary>
    float monsterFloor_timer = 0;
    bool monsterFloor_start;
    /// <summary>
    /// Steps through collected notes with wrap-around: with 3 collected, going forward from 3 gives
    /// 4, which wraps to 1, and going back from 1 gives 0, which wraps to 3.
    /// </summary>
    public void TranslatePage(int amount)
    {
        currentDocument += amount;
        // With no documents collected, any positive index is above the count and resets to 1, so
        // note 1 is loaded.
        if (currentDocument > NetworkedGameManagerScript._instance.DocumentsCollected)
        {
            currentDocument = 1;
        }
        if (currentDocument < 1)
        {
            currentDocument = NetworkedGameManagerScript._instance.DocumentsCollected;
        }
        // Loads the raw note text from Resources by number; a missing asset makes the cast yield
        // null and the text access fail.
        TextAsset asset = (TextAsset)Resources.Load(string.Format("Notes/note_{0}", currentDocument));
        noteText.text = asset.text;
    }

    /// <summary>
    /// A null note is ignored and takes no lock; otherwise the lock taken here is released by
    /// CloseDocumentsMenuUI.
    /// </summary>
    public void InfoDocumentsMenuUI(NoteInteractableScript note)
    {
        if(note != null)
        {
            NetworkedGameManagerScript._instance.localGamePlayer.lockStates++;
            noteUiObj.SetActive(true);
            // The note supplies both the localization table path and the entry index.
            noteText.text = UITextLocScript.GetLocalizationText(note.path)[note.id];
        }
    }
    /// <summary>
    /// Must follow InfoDocumentsMenuUI with a non-null note, since it always lowers lockStates by
    /// one.
    /// </summary>
    public void CloseDocumentsMenuUI()
    {
        noteUiObj.SetActive(false);
        NetworkedGameManagerScript._instance.localGamePlayer.lockStates--;
    }

    private bool tempPlayerAndOwnPlayerAreReady;
    [SerializeField] Animator monsterSpec_berserkOvrl;
    [SerializeField] GameObject[] monsterSpec_pulseObjs;
    /// <summary>
    /// Singleplayer skips the lobby and does the same setup as GameIsStarting, except that it
    /// neither opens the class and perk panel nor shows the random spawn screen.
    /// </summary>
    private void Start()
    {
        AudioListener.volume = SettingsManagerScript.maxVolume;
        if (SettingsManagerScript.Singleplayer) 
        { 
            GameStarted = true;

            FindObjectOfType<GameRoundManager>().DisableLobbyCamera();
            // Muted after being set to the configured volume; HideClassInfo restores it once
            // selection is done.
            AudioListener.volume = 0f;
            preparationScreen.SetActive(false);
        } 

        // The HUD stays hidden until ShowClassInfo turns it on.
        GameUiObj.SetActive(false);
    }
    /// <summary>
    /// True plays the first toggle clip and false the second, through the same audio source as
    /// other UI sounds.
    /// </summary>
    public void NightVisionFadeToggle(bool state)
    {
        NightVisionAnim.SetTrigger("Toggle");
        if (state) OhNoSfx.PlayOneShot(NvgSfx[0]); else OhNoSfx.PlayOneShot(NvgSfx[1]);
    }
    /// <summary>
    /// UI_type 0 gives a multiplier of 0 and any other type gives 1.
    /// </summary>
    public void SettingsApplied()
    {
        gameUI_anim.SetFloat("multiplier", SettingsManagerScript.UI_type == 0 ? 0 : 1);
    }
    public void CueCorruptMusic()
    {
        OhNoSfx.Play();
    }

    /// <summary>
    /// Each call restarts the four-second window, so a newer hint replaces the text and gets the
    /// full time.
    /// </summary>
    public void Hint(string text)
    {
        HintTimer = 4;
        HintBoolean = true;
        PlayerHintText.text = text;
    }

    public void CommandToSpawnPlayer()
    {
        NetworkedGameManagerScript._instance.localLobbyPlayer.CallCmdCreatePlayer();
    }

    /// <summary>
    /// Stores the class; unless characters are random, shows perks, otherwise picks model 0 and
    /// spawns at once.
    /// </summary>
    public void SetPlayerClass(int pclass)
    {
        SettingsManagerScript.selectedPlayerClass = (PlayerHumanScript.PlayerClass)pclass;
        classLayout.SetActive(false);
        if (!NetworkedGameManagerScript._instance.RandomChar)
        {
            perkLayout.SetActive(true);
            for (int i = 0; i < perkButtons.Length; i++)
            {
                // PerkInfo gives each perk's server-side availability; the score checks below can
                // only turn buttons off, never on.
                perkButtons[i].interactable = NetworkedGameManagerScript._instance.PerkInfo[i];
            }
            // Unlock thresholds by total score: with 20000, perks 1 and 2 keep their PerkInfo
            // state while perks 3, 4 and 5 are disabled.
            if (MenuCanvasUnlockablesScript.ScoreTotal < 4000)
            {
                perkButtons[1].interactable = false;
            }
            if (MenuCanvasUnlockablesScript.ScoreTotal < 17000)
            {
                perkButtons[2].interactable = false;
            }
            if (MenuCanvasUnlockablesScript.ScoreTotal < 38000)
            {
                perkButtons[3].interactable = false;
            }
            if (MenuCanvasUnlockablesScript.ScoreTotal < 60000)
            {
                perkButtons[4].interactable = false;
            }
            if (MenuCanvasUnlockablesScript.ScoreTotal < 100000)
            {
                perkButtons[5].interactable = false;
            }
        }
        else
        {
            SetPlayerModel(0);
        }
    }

    /// <summary>
    /// Last step of selection: records the model, closes selection (restoring volume and showing
    /// any modificator), then sends the spawn command.
    /// </summary>
    public void SetPlayerModel(int pmodel)
    {
        SettingsManagerScript.selectedPlayerModel = (PlayerHumanScript.PlayerModel)pmodel;
        HideClassInfo();
        CommandToSpawnPlayer();
    }

    /// <summary>
    /// Pauses input and shows the class buttons; with random classes it picks class 1 and moves
    /// straight on.
    /// </summary>
    public void ShowClassPerkPanel()
    {
        if(!selectionObject.activeInHierarchy)
        {
            selectionObject.SetActive(true);
        }    
        PauseScript._isPaused = true;
        if (!NetworkedGameManagerScript._instance.RandomClass)
        {
            classLayout.SetActive(true);
            for (int i = 0; i < classButtons.Length; i++)
            {
                // Each class button's enabled state comes from the matching ClassInfo entry, so
                // ClassInfo needs at least as many entries as there are buttons.
                classButtons[i].interactable = NetworkedGameManagerScript._instance.ClassInfo[i];
            }
        }
        else
        {
            SetPlayerClass(1);
        }

    }

    /// <summary>
    /// Only makes the in-game HUD visible if it is not already.
    /// </summary>
    public void ShowClassInfo(PlayerHumanScript.PlayerClass curclass)
    {
        if (!GameUiObj.activeInHierarchy) GameUiObj.SetActive(true);
    }
    /// <summary>
    /// Closes the selection overlay and undoes the audio mute set when the game started.
    /// </summary>
    public void HideClassInfo()
    {
        selectionObject.SetActive(false);
        Debug.Log("AUDIOLISTENERVOLUME = 1");
        AudioListener.volume = SettingsManagerScript.maxVolume;

        // The modificator description is filled in here; the tab panel later shows GameModObj for
        // the same non-Nothing case.
        if (NetworkedGameManagerScript._instance.gamemod != NetworkedGameManagerScript.GameModificator.Nothing)
        {
            ShowGameModificatorScreen(NetworkedGameManagerScript._instance.gamemod);
        }
    }

    /// <summary>
    /// Opening adds one to lockStates and closing removes one, so calls must pair.
    /// </summary>
    public void SwitchElevatorButtonsUI(bool state)
    {
        elevatorUi.SetActive(state);
        // In Hardcore the floor 3 button is disabled; this method never enables it again.
        if (NetworkedGameManagerScript._instance.currentGameMode == NetworkedGameManagerScript.GameMode.Hardcore) floor3_button.interactable = false;
        floor1_button.interactable = true;
        NetworkedGameManagerScript._instance.localGamePlayer.lockStates += state ? 1 : -1;
    }

    /// <summary>
    /// Shows a countdown that Update lowers each frame; when it reaches zero Update hides the panel
    /// and releases the lock taken here.
    /// </summary>
    public void EnableMonsterFloorMovingUI(float timer)
    {
        monsterFloor_timer = timer;
        monsterFloor_start = true;
        Monster_floorMovePanel.SetActive(true);
        // One decimal place, so 3 shows as "3.0".
        Monster_floorMoveText.text = timer.ToString("0.0");

        NetworkedGameManagerScript._instance.localGamePlayer.lockStates++;
    }

    /// <summary>
    /// Passes the floor to the camera interaction script, then closes the panel and releases its
    /// lock.
    /// </summary>
    public void OnElevatorButtonPressed(int floor)
    {
        NetworkedGameManagerScript._instance.localGamePlayer.GetComponentInChildren<CameraInteractScript>().ElevatorButtonPressed(floor);
        SwitchElevatorButtonsUI(false);
    }

    /// <summary>
    /// Same lock pairing as the elevator panel; the field is focused even when closing.
    /// </summary>
    public void SwitchDoorPasscodeUI(bool state)
    {
        doorCodeUi.SetActive(state);
        doorCodeInput.ActivateInputField();
        NetworkedGameManagerScript._instance.localGamePlayer.lockStates += state ? 1 : -1;
        NetworkedGameManagerScript._instance.localGamePlayer.GetComponentInChildren<WeaponScript>()?.Set_UI_afterGlow();
    }

    /// <summary>
    /// -1 acts as backspace and removes the last character; any other value is appended as digits,
    /// so 4 then 2 gives "42".
    /// </summary>
    public void OnDoorLockButtonPressed(int button)
    {
        if (button != -1)
        {
            doorCodeInput.text += button;
        }
        else if (doorCodeInput.text.Length > 0)
        {
            doorCodeInput.text = doorCodeInput.text.Remove(doorCodeInput.text.Length - 1);
        }
    }

    /// <summary>
    /// Submits only when something was typed, so leaving an empty field does nothing.
    /// </summary>
    public void OnDoorLockEndEdit()
    {
        if (doorCodeInput.text != "")
        {
            OnDoorLockEnterPressed();
        }
    }

    public void OnDoorLockEnterPressed()
    {
        // A failed parse leaves input at 0, and 0 is what gets sent; leading zeros vanish, so
        // "0042" becomes 42.
        int.TryParse(doorCodeInput.text, out int input);
        NetworkedGameManagerScript._instance.localGamePlayer.GetComponentInChildren<CameraInteractScript>().DoorPasscodeEntered(input);
        doorCodeInput.text = "";
        SwitchDoorPasscodeUI(false);
    }
    /// <summary>
    /// Handle of the running hack so DisableDoorHackUi can stop it early.
    /// </summary>
    Coroutine currentDoorHackingCR;
    /// <summary>
    /// A fully hacked door shows its passcode and requests opening at once; clearance 0 or 6 only
    /// shows a hint; other levels open the hack panel and take a lock.
    /// </summary>
    public void EnableDoorHackingUi(DoorScript door)
    {
        if (door.hackingProgress >= 100)
        {
            Hint(door.Passcode.ToString());
            // The open request names the door by the netId of the nearest parent NetworkIdentity.
            NetworkedGameManagerScript._instance.localGamePlayer.GetComponent<PlayerHumanScript>().CallCmdRequestDoorOpen(door.GetComponentInParent<NetworkIdentity>().netId);
        }
        else
        {
            if (door.ClearanceLevel == 6 || door.ClearanceLevel == 0)
            {
                Hint(UITextLocScript.GetLocalizationText("hints", true)[11]);
            }
            else
            {
                doorHackUi.SetActive(true);
                NetworkedGameManagerScript._instance.localGamePlayer.lockStates++;
                currentDoorHackingCR = StartCoroutine(DoorHackingCoroutine(door));
            }
        }
    }

    /// <summary>
    /// Closes the hack panel, releases the lock from EnableDoorHackingUi and stops the hack if one
    /// was started.
    /// </summary>
    public void DisableDoorHackUi()
    {
        doorHackUi.SetActive(false);
        NetworkedGameManagerScript._instance.localGamePlayer.lockStates--;
        if (currentDoorHackingCR != null)
        {
            StopCoroutine(currentDoorHackingCR);
        }
    }

    /// <summary>
    /// Adds progress every frame until the door reaches 100, then closes the panel, resets the
    /// label, shows the passcode and asks for the door to open.
    /// </summary>
    IEnumerator DoorHackingCoroutine(DoorScript door)
    {
        doorHackingText.text = string.Format("({0}%)", door.hackingProgress.ToString("000.0"));
        // Faster hacking multiplies the rate by 1.5.
        float hackSpeedMultiplier = SettingsManagerScript.BetterDoorHacking ? 1.5f : 1f;
        while (door.hackingProgress < 100)
        {
            yield return new WaitForEndOfFrame();
            // Random.Range(5, 8) on ints gives 5, 6 or 7, and the division is integer: 60 / (1 +
            // 2) = 20 per second at clearance 2, or 30 with the multiplier, so about 3.3 seconds
            // from 0.
            door.hackingProgress += Random.Range(5, 8) * 10 / (1 + door.ClearanceLevel) * hackSpeedMultiplier * Time.deltaTime;
            doorHackingText.text = string.Format("({0}%)", door.hackingProgress.ToString("000.0"));
        }
        DisableDoorHackUi();
        doorHackingText.text = "(0%)";
        Hint(door.Passcode.ToString());
        NetworkedGameManagerScript._instance.localGamePlayer.GetComponent<PlayerHumanScript>().CallCmdRequestDoorOpen(door.GetComponentInParent<NetworkIdentity>().netId);
    }

    /// <summary>
    /// Opening takes a lock and resets any half-done swap; closing releases the lock.
    /// </summary>
    public void SwitchInventoryUI(bool state)
    {
        inv_ui.SetActive(state);
        NetworkedGameManagerScript._instance.localGamePlayer.lockStates += state ? 1 : -1;
        if (state)
        {
            ResetInventorySwappingSlots();
        }
    }
    /// <summary>
    /// Relabels every slot button white and clears the pending pick; needs a local game player with
    /// a WeaponManager.
    /// </summary>
    private void ResetInventorySwappingSlots()
    {
        WeaponManager wpnmgr = NetworkedGameManagerScript._instance.localGamePlayer?.GetComponentInChildren<WeaponManager>();
        temp_slot_id = -1;
        for (int i = 0; i < inv_ui_buttons.Length; i++)
        {
            // Slot i reads the i-th inventory entry, so the inventory array must be at least as
            // long as the button list.
            inv_ui_buttons[i].GetComponentInChildren<Text>().text = GetInventoryItemName(wpnmgr, wpnmgr.GetInventoryWeapons(), i);
            inv_ui_buttons[i].GetComponentInChildren<Text>().color = Color.white;
        }
    }
    /// <summary>
    /// First click marks a slot green; the second swaps the two slots, even if it is the same slot,
    /// then refreshes the list and clears the pick.
    /// </summary>
    public void SetInventorySwappingItem(int slot_id)
    {
        if (temp_slot_id == -1)
        {
            temp_slot_id = slot_id;
            inv_ui_buttons[slot_id].GetComponentInChildren<Text>().color = Color.green;
        }
        else
        {
            WeaponManager wpnmgr = NetworkedGameManagerScript._instance.localGamePlayer?.GetComponentInChildren<WeaponManager>();
            wpnmgr.SwapWeapons(temp_slot_id, slot_id);
            UpdateWeaponsText(wpnmgr.GetInventoryWeapons());
            ResetInventorySwappingSlots();
        }
    }
    /// <summary>
    /// 0, 1 and 255 are special counts, with 255 meaning a player escaped; any other value is read
    /// as a death, and each case except 0 also posts a random headquarters message.
    /// </summary>
    public void CallPlayersRemaining(int playersLeft)
    {
        switch (playersLeft)
        {
            case 0:
                PlayerRemainingText.text = UITextLocScript.GetLocalizationText("other", true)[18];
                break;
            case 1:
                PlayerRemainingText.text = UITextLocScript.GetLocalizationText("other", true)[19];
                AddMessageFromHeadquaters("hqmessages/lastsurvivor", -1);
                break;
            case 255:
                PlayerRemainingText.text = UITextLocScript.GetLocalizationText("other", true)[20];
                AddMessageFromHeadquaters("hqmessages/playerescaped", -1);
                break;
            default:
                PlayerRemainingText.text = UITextLocScript.GetLocalizationText("other", true)[21];
                AddMessageFromHeadquaters("hqmessages/playerdied", -1);
                break;
        }

        // The label animation and sound run for every case.
        PlayerRemainingText.GetComponent<Animator>().SetTrigger("Check");
        remainingSfx.Play();
    }

    /// <summary>
    /// Fills the title and description for the active modificator; an unlisted value keeps whatever
    /// text was there before.
    /// </summary>
    void ShowGameModificatorScreen(NetworkedGameManagerScript.GameModificator change)
    {
        switch (change)
        {
            default:
                break;
            case NetworkedGameManagerScript.GameModificator.Penumbra:
                GameModText.text = "PENUMBRA";
                GameModDesc.text = "A faint light illuminates the whole place. Now it's possible to see through the darkness.";
                break;
            case NetworkedGameManagerScript.GameModificator.LightsOut:
                GameModText.text = "LIGHTS OUT";
                GameModDesc.text = "...";
                break;
            case NetworkedGameManagerScript.GameModificator.NoStun:
                GameModText.text = "NO STUN";
                GameModDesc.text = "Human players cannot be stunned by taking damage.";
                break;
            case NetworkedGameManagerScript.GameModificator.NoHeal:
                GameModText.text = "INCURABLE";
                GameModDesc.text = "Mophine is now useless - you will not be able to heal yourself in any way.";
                break;
            case NetworkedGameManagerScript.GameModificator.FastPlayers:
                GameModText.text = "FAST PLAYERS";
                GameModDesc.text = "Human players can run a bit faster now.";
                break;
            case NetworkedGameManagerScript.GameModificator.GodModeMonsters:
                GameModText.text = "TERMINAL";
                GameModDesc.text = "Monsters are unkillable now. Good luck.";
                break;
            case NetworkedGameManagerScript.GameModificator.InvisibleMonsters:
                GameModText.text = "INVISIBLE MONSTERS";
                GameModDesc.text = "...";
                break;
            case NetworkedGameManagerScript.GameModificator.DoorsOpened:
                GameModText.text = "OPENED DOORS";
                GameModDesc.text = "Most of the doors in the facility are now opened.";
                break;
            case NetworkedGameManagerScript.GameModificator.DoorsClosed:
                GameModText.text = "UNLOCKED DOORS";
                GameModDesc.text = "Most of the doors in the facility are now unlocked.";
                break;
            case NetworkedGameManagerScript.GameModificator.DiscoPenumbra:
                GameModText.text = "DISCO PENUMBRA";
                GameModDesc.text = "...";
                break;
            case NetworkedGameManagerScript.GameModificator.RandomKill:
                GameModText.text = "MARTYR";
                GameModDesc.text = "Players will spawn with 1hp.";
                break;
            case NetworkedGameManagerScript.GameModificator.Mist:
                GameModText.text = "MIST";
                GameModDesc.text = "There's a white haze everywhere.";
                break;
            case NetworkedGameManagerScript.GameModificator.Undertow:
                GameModText.text = "BLINDNESS";
                GameModDesc.text = "It's too dark here!";
                break;
        }
    }


    public void WinScreenShowReturnButton()
    {
        ReturnToLobbyButton.SetActive(true);
    }
    /// <summary>
    /// Also used when the restart countdown in Update runs out.
    /// </summary>
    public void SendCmdToReturnToLobby()
    {
        NetworkedGameManagerScript._instance.EndGame();
    }

    /// <summary>
    /// Sets the singleton before any Start runs and hides the selection overlay until the game
    /// starts.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        selectionObject.SetActive(false);
    }
    /// <summary>
    /// Cached pieces of the HUD timer text, refreshed on every UpdateTimerText call.
    /// </summary>
    string hours;
    string minutes;
    string seconds;
    /// <summary>
    /// Formats whole seconds as h:mm:ss; 59 becomes "0:00:59".
    /// </summary>
    public void UpdateTimerText()
    {
        if (GameTimerText == null) return;
        int secondsLeft = NetworkedGameManagerScript._instance.GameTimer;
        // The division is integer before Floor, so 3599 / 3600 is already 0.
        hours = Mathf.Floor(secondsLeft / 3600).ToString("0");
        minutes = Mathf.Floor((secondsLeft / 60) % 60).ToString("00");
        seconds = (secondsLeft % 60).ToString("00");

        GameTimerText.text = hours + ":" + minutes + ":" + seconds;
    }
    public void HideTimerText()
    {
        GameTimerText.gameObject.SetActive(false);
    }
    public void UiButtonInteracted(AudioClip clip)
    {
        OhNoSfx.PlayOneShot(clip, 0.5f);
    }
    /// <summary>
    /// Replaces the alert text with a short fixed error marker.
    /// </summary>
    public void NetworkError()
    {
        alertText.text = "err";
    }

    /// <summary>
    /// Shows the weapon name on one line and ammo on the next; 255 for both values clears the text
    /// instead.
    /// </summary>
    public void UpdateWeaponAmmunitionText(int ammoIn, int ammoOut)
    {
        // UI type 2 skips the reveal animation for this element.
        if (SettingsManagerScript.UI_type != 2) { Reveal_UI_Element(2); }
        WeaponManager wpnmgr = NetworkedGameManagerScript._instance.localGamePlayer?.GetComponentInChildren<WeaponManager>();
        if (ammoIn == 255 && ammoOut == 255)
        {
            PlayerData.text = "";
            return;
        }
        // Reads the weapon currently held by the animator side of the manager, not the inventory
        // slots.
        WeaponScript curScript = wpnmgr.allWeapons[wpnmgr.animWeapon].GetComponent<WeaponScript>();
        PlayerData.text = string.Format("{0}{1}", UITextLocScript.GetLocalizationText(curScript.WeaponNameFile, true)[curScript.WeaponNameFileId], System.Environment.NewLine);
        // Small magazines draw one bar per round: 3 loaded and 12 spare gives "| | | 12"; larger
        // ones print "30|90".
        if(curScript.MaxAmmoIn < 50)
        {
            for (int i = 0; i < ammoIn; i++)
            {
                PlayerData.text += "| ";
            }
        }
        else
        {
            PlayerData.text += ammoIn.ToString() + "|";
        }
        PlayerData.text += ammoOut;
    }
    /// <summary>
    /// Lists slots as "1. name(ammo)"; an empty array leaves the text blank.
    /// </summary>
    public void UpdateWeaponsText(int[] invWpns)
    {
        if (SettingsManagerScript.UI_type != 2) { Reveal_UI_Element(1); }
        WeaponManager wpnmgr = NetworkedGameManagerScript._instance.localGamePlayer?.GetComponentInChildren<WeaponManager>();
        InvWeaponsText.text = "";
        if (invWpns.Length < 1) { return; }
        for (int i = 0; i < invWpns.Length; i++)
        {
            InvWeaponsText.text += (i + 1) + ". " + GetInventoryItemName(wpnmgr, invWpns, i) + System.Environment.NewLine;
        }
    }
    /// <summary>
    /// invWpns holds indices into allWeapons; an empty entry gives "---", otherwise the name and
    /// the ammo count for its ammunition type.
    /// </summary>
    private string GetInventoryItemName(WeaponManager wpnmgr, int[] invWpns, int id)
    {
        if (wpnmgr.allWeapons[invWpns[id]] == null)
        {
            return "---";
        }
        WeaponScript curScript = wpnmgr.allWeapons[invWpns[id]].GetComponent<WeaponScript>();
        return string.Format("{0}({1})", UITextLocScript.GetLocalizationText(curScript.WeaponNameFile, true)[curScript.WeaponNameFileId], wpnmgr.ammunition[curScript.TypeOfAmmunition]);
    }

    /// <summary>
    /// The branch order decides which status line shows: a win first, then infection, then
    /// deployments, otherwise the default line.
    /// </summary>
    public void UpdateSpectatorText(int secondsLeft, float Health, PlayerScript spectating)
    {
        SpectatorText.text = UITextLocScript.GetLocalizationText("other", true)[7] + System.Environment.NewLine;
        if (NetworkedGameManagerScript._instance.PlayerWon)
        {
            SpectatorText.text += UITextLocScript.GetLocalizationText("other", true)[15];
        }
        else if (NetworkedGameManagerScript._instance.PlayerInfection)
        {
            // Below 100 HP the health is shown out of 100; at 100 or more a different line plus
            // the waiting text is shown.
            if (Health < 100)
                SpectatorText.text += string.Format("{2}({0}HP/100){1}", Health, System.Environment.NewLine, UITextLocScript.GetLocalizationText("other", true)[12]);
            else
            {
                SpectatorText.text += string.Format("{2}({0}HP){1}", Health, System.Environment.NewLine, UITextLocScript.GetLocalizationText("other", true)[13]);
                SpectatorText.text += UITextLocScript.GetLocalizationText("other", true)[17];
            }
        }
        else if (NetworkedGameManagerScript._instance.Deployments)
        {
            // With lives left, shows the count when above 1, a separate line at exactly 1, then a
            // countdown while secondsLeft is positive or the waiting text otherwise.
            if (NetworkedGameManagerScript._instance.CoopLivesLeft != 0)
            {
                SpectatorText.text += UITextLocScript.GetLocalizationText("other", true)[8 ] + System.Environment.NewLine;
                if (NetworkedGameManagerScript._instance.CoopLivesLeft > 1)
                    SpectatorText.text += UITextLocScript.GetLocalizationText("other", true)[9] + NetworkedGameManagerScript._instance.CoopLivesLeft + System.Environment.NewLine;
                else if (NetworkedGameManagerScript._instance.CoopLivesLeft == 1)
                    SpectatorText.text += UITextLocScript.GetLocalizationText("other", true)[10] + System.Environment.NewLine;
                if (secondsLeft> 0)
                    SpectatorText.text += string.Format("{1} {0}", secondsLeft, UITextLocScript.GetLocalizationText("other", true)[16]);
                else
                    SpectatorText.text += UITextLocScript.GetLocalizationText("other", true)[17];
            }
            else
                SpectatorText.text += UITextLocScript.GetLocalizationText("other", true)[11] + System.Environment.NewLine;
        }
        else
        {
            SpectatorText.text += UITextLocScript.GetLocalizationText("other", true)[15];
        }
        if(spectating != null)
        {
            // Header, newline, operative name, newline, then health clamped to at least 1, so 0.4
            // HP is cast to 0 and shown as 1.
            SpectatorInfoText.text = string.Format("{4}{0}{1}{2}{0}({3}HP)", System.Environment.NewLine, "", spectating.OperativeName, Mathf.Clamp((int)spectating.PlayerHealth, 1, float.PositiveInfinity), UITextLocScript.GetLocalizationText("other", true)[22]);
        }
        else
        {
            SpectatorInfoText.text = string.Format("{1}{0}", System.Environment.NewLine, UITextLocScript.GetLocalizationText("other", true)[23]);
        }
    }

    /// <summary>
    /// Maps each known class to a short label with a trailing space; any other value gives a
    /// fallback label.
    /// </summary>
    private string RevealClassString(PlayerHumanScript.PlayerClass classId)
    {
        switch (classId)
        {
            case PlayerHumanScript.PlayerClass.Recon:
                return "Recon ";
            case PlayerHumanScript.PlayerClass.Assault:
                return "Rifleman ";
            case PlayerHumanScript.PlayerClass.Medic:
                return "Medic ";
            case PlayerHumanScript.PlayerClass.Commando:
                return "SpecOp ";
            default:
                return "noclass ";
        }
    }

    public void MonsterPlayerTriggerBerserk()
    {
        monsterSpec_berserkOvrl.SetTrigger("Berserk");
    }

    /// <summary>
    /// Marks alive players within 75 degrees of the camera's forward direction at their screen
    /// positions, then clears the markers after two seconds.
    /// </summary>
    public void MonsterPlayerPulseRefresh(Camera playercam)
    {
        PlayerScript[] allAlive = NetworkedGameManagerScript._instance.GetAlivePlayers();
        for (int i = 0; i < allAlive.Length; i++)
        {
            if (Vector3.Angle(playercam.transform.forward, allAlive[i].transform.position - playercam.transform.position) < 75)
            {
                // Pulse object i follows alive player i, so the array needs an entry for each
                // alive player.
                monsterSpec_pulseObjs[i].transform.position = playercam.WorldToScreenPoint(allAlive[i].transform.position);
                monsterSpec_pulseObjs[i].GetComponent<Animator>().SetTrigger("play");
            }
        }
        // Invoke runs by method name, so renaming InvokeClearPulse breaks this call without a
        // compile error.
        Invoke("InvokeClearPulse", 2f);
    }
    private void InvokeClearPulse()
    {
        foreach (var pulseObj in monsterSpec_pulseObjs)
        {         
            // Moves every marker far off screen instead of disabling it.
            pulseObj.transform.localPosition = new Vector2(-4096f, 4096f);
        }
    }
    /// <summary>
    /// Switches the HUD to monster mode: hides the spectated player's info, swaps the health bar
    /// sprite and writes the monster text.
    /// </summary>
    public void UpdateMonsterText()
    {
        SpectatorInfoText.gameObject.SetActive(false);
        healthBarMask.sprite = Resources.Load("UI/MonsterHealthBar", typeof(Sprite)) as Sprite;
        SpectatorText.text = UITextLocScript.GetLocalizationText("other", true)[5] + System.Environment.NewLine + UITextLocScript.GetLocalizationText("other", true)[6];
    }
    /// <summary>
    /// Shows or hides both spectator labels together and always clears the crosshair name.
    /// </summary>
    public void SwitchSpectatorText(bool state)
    {
        SpectatorText.gameObject.SetActive(state);
        SpectatorInfoText.gameObject.SetActive(state);
        OtherPlayerCrosshair.text = "";
    }

    /// <summary>
    /// Writes the survived title and the shared stats, then appends a closing line; unlike the win
    /// and defeat screens it does not activate WinScreenObj itself.
    /// </summary>
    public void ShowSurvivedScreen()
    {
        winScreenText.text = UITextLocScript.GetLocalizationText("other", true)[1];
        ShowMainInfoWinScreen();
        winScreenText.text += System.Environment.NewLine + System.Environment.NewLine + UITextLocScript.GetLocalizationText("other", true)[4];
    }
    public void ShowWinScreen()
    {
        WinScreenObj.SetActive(true);
        winScreenText.text = UITextLocScript.GetLocalizationText("other", true)[2];
        ShowMainInfoWinScreen();
    }
    public void ShowDefeatScreen()
    {
        WinScreenObj.SetActive(true);
        winScreenText.text = UITextLocScript.GetLocalizationText("other", true)[3];
        ShowMainInfoWinScreen();
    }
    /// <summary>
    /// Shared end-of-round setup: starts the audio fade, lists players with their escape status and
    /// writes the match stats.
    /// </summary>
    void ShowMainInfoWinScreen()
    {
        StartCoroutine(SoundListenerFadeOut());
        winScreenPlayerText.text = "";
        winScreenPlayerText.text = string.Format("<b>{0}</b>", UITextLocScript.GetLocalizationText("roundend", false)[1]);
        int count = 1;
        // Players are numbered from 1 in the order FindObjectsOfType returns them.
        foreach (LobbyPlayerScript player in FindObjectsOfType<LobbyPlayerScript>())
        {
            string status = player.Escaped ? UITextLocScript.GetLocalizationText("roundend", true)[4] : UITextLocScript.GetLocalizationText("roundend", true)[3];
            winScreenPlayerText.text += string.Format("{4}. <color=#{3}>{0}</color> | {5} | {1}{2}", player.Name, status, System.Environment.NewLine, player.NicknameColorHTML, count, player.Nickname);
            count++;
        }
        winScreenMatchText.text = "";
        // GameTimer is whole seconds, shown as the HUD timer shows it: 3725 is 1:02:05.
        int matchTime = NetworkedGameManagerScript._instance.GameTimer;
        // Matches the HUD timer format, with hours unpadded and minutes and seconds padded to two
        // digits.
        string matchTimeText = string.Format("{0}:{1:00}:{2:00}", matchTime / 3600, matchTime / 60 % 60, matchTime % 60);
        // Document modes add collected out of total documents; other modes pass empty strings for
        // those three fields.
        if (NetworkedGameManagerScript._instance.currentGameMode == NetworkedGameManagerScript.GameMode.DocumentFetch
            || NetworkedGameManagerScript._instance.currentGameMode == NetworkedGameManagerScript.GameMode.DocumentFetchPlus)
        {
            // Scores are shown scaled by 1.6, so a current score of 1000 appears as 1600.
            winScreenMatchText.text = string.Format("<b>{0}</b>{2}{3}{1}{1}"
                +"{4}{5}{11}{1}{1}"
                +"{6}{7}{1}{1}"
                +"{8}{9}/{10}{1}{1}",
                UITextLocScript.GetLocalizationText("roundend", false)[2],
                System.Environment.NewLine,
                UITextLocScript.GetLocalizationText("roundend", false)[5],
                matchTimeText,
                UITextLocScript.GetLocalizationText("roundend", false)[6],
                (int)(MenuCanvasUnlockablesScript.CurrentScore * 1.6f),
                UITextLocScript.GetLocalizationText("roundend", false)[8],
                (int)(MenuCanvasUnlockablesScript.ScoreTotal * 1.6f),
                UITextLocScript.GetLocalizationText("roundend", false)[9],
                NetworkedGameManagerScript._instance.DocumentsCollected,
                NetworkedGameManagerScript._instance.DocumentsAmount,
                UITextLocScript.GetLocalizationText("roundend", false)[7]);
        }
        else
        {
            winScreenMatchText.text = string.Format("<b>{0}</b>{2}{3}{1}{1}"
                + "{4}{5}{11}{1}{1}"
                + "{6}{7}{1}{1}"
                + "{8}{9}/{10}{1}{1}",
                UITextLocScript.GetLocalizationText("roundend", false)[2],
                System.Environment.NewLine,
                UITextLocScript.GetLocalizationText("roundend", false)[5],
                matchTimeText,
                UITextLocScript.GetLocalizationText("roundend", false)[6],
                (int)(MenuCanvasUnlockablesScript.CurrentScore * 1.6f),
                UITextLocScript.GetLocalizationText("roundend", false)[8],
                (int)(MenuCanvasUnlockablesScript.ScoreTotal * 1.6f),
                "",
                "",
                "",
                UITextLocScript.GetLocalizationText("roundend", false)[7]);
        }
        string revivalsEnabled = NetworkedGameManagerScript._instance.SelfRevivals ? UITextLocScript.GetLocalizationText("roundend", false)[13] : UITextLocScript.GetLocalizationText("roundend", false)[14];
        string deploymentEnabled = NetworkedGameManagerScript._instance.Deployments ? UITextLocScript.GetLocalizationText("roundend", false)[15] : UITextLocScript.GetLocalizationText("roundend", false)[16];
        // One lobby player or fewer picks the solo text, more picks the multiplayer text.
        string playersAmountVer = FindObjectsOfType<LobbyPlayerScript>().Length <= 1 ? UITextLocScript.GetLocalizationText("roundend", false)[17] : UITextLocScript.GetLocalizationText("roundend", false)[18];
        winScreenMatchText.text += string.Format("{0}{1}{3}{4}{5}", UITextLocScript.GetLocalizationText("roundend", false)[10], UITextLocScript.GetLocalizationText("roundend", false)[11], System.Environment.NewLine, revivalsEnabled, deploymentEnabled, playersAmountVer);
        //setup restart message
        if (NetworkedGameManagerScript._instance.RestartInterval != -5)
        {
            // -5 means no automatic restart; any other value starts the countdown Update runs.
            winScreenRestartText.gameObject.SetActive(true);
            restartTimerBoolean = true;
            restartTimer = NetworkedGameManagerScript._instance.RestartInterval;
            MenuCanvasScript.reconnect = true;
        }
    }

    /// <summary>
    /// Deactivates the whole chat manager object rather than just its input.
    /// </summary>
    public void DisableChat()
    {
        FindObjectOfType<ChatManagerScript>().gameObject.SetActive(false);
    }

    float restartTimer;
    bool restartTimerBoolean;
    string playerList;
    /// <summary>
    /// Lowers the listener volume by 0.4 per second, so from 1 it reaches zero in about 2.5
    /// seconds, then pauses the game.
    /// </summary>
    IEnumerator SoundListenerFadeOut()
    {
        while (AudioListener.volume > 0)
        {
            AudioListener.volume -= Time.deltaTime * 0.4f;
            yield return null;
        }
        PauseScript._isPaused = true;
    }

    public Text playerListText;

    [SerializeField] private GameObject preparationScreen;
    [SerializeField] private GameObject briefingBox;

    /// <summary>
    /// Flips the briefing box between shown and hidden.
    /// </summary>
    public void ToggleBriefing()
    {
        briefingBox.SetActive(!briefingBox.activeInHierarchy);
    }

    /// <summary>
    /// Runs every frame before the game starts and rebuilds the whole list each time.
    /// </summary>
    public void UpdatePlayerList()
    {
        playerList = "";
        LobbyPlayerScript[] players = FindObjectsOfType<LobbyPlayerScript>();
        int playerCount = 0;
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i] != null)
            {
                string htmlString;
                // Rainbow names get a new random light colour on every rebuild, so they change
                // colour each frame.
                if (players[i].RainbowNick)
                    htmlString = ColorUtility.ToHtmlStringRGBA(GetRandomColor());
                else htmlString = players[i].NicknameColorHTML;
                // Ready players get a lime [R] tag and the rest a yellow [A] tag.
                if (players[i].GetComponent<LobbyPlayerScript>().ReadyToBegin)
                {
                    playerList += string.Format("{0}.<color=lime>[R]</color> <color=#{4}>{2}</color> (aka {1}){3}", i + 1, players[i].GetComponent<LobbyPlayerScript>().Nickname, players[i].GetComponent<LobbyPlayerScript>().Name, System.Environment.NewLine, htmlString);
                }
                else
                {
                    playerList += string.Format("{0}.<color=yellow>[A]</color> <color=#{4}>{2}</color> (aka {1}){3}", i + 1, players[i].GetComponent<LobbyPlayerScript>().Nickname, players[i].GetComponent<LobbyPlayerScript>().Name, System.Environment.NewLine, htmlString);
                }
            }
        }
        playerCount = players.Length;
        // The header is inserted in front after the loop so it can show the player count against
        // the server's connection limit.
        playerList = playerList.Insert(0, string.Format("<b>Black Ravens({0}/{2}):</b>{1}", playerCount, System.Environment.NewLine, NetworkManager.singleton.maxConnections));
        // With no active lobby network manager the built list is discarded and a host-left message
        // is shown.
        if (LobbyNetworkManagerScript._instance == null || !LobbyNetworkManagerScript._instance.isNetworkActive)
        {
            playerListText.text = "Host left the lobby.";
            return;
        }
        else
        {
            playerListText.text = playerList;
        }
    }

    /// <summary>
    /// Readiness is decided by the game manager's LobbyPlayerCheckReady.
    /// </summary>
    public void ToggleReady()
    {
        int playerCount = 0;

        playerCount = FindObjectsOfType<LobbyPlayerScript>().Length;
        NetworkedGameManagerScript._instance.LobbyPlayerCheckReady();
    }

    /// <summary>
    /// Each channel lies between 0.56 and 1, which keeps random name colours light.
    /// </summary>
    private Color GetRandomColor()
    {
        return new Color(Random.Range(0.56f, 1f), Random.Range(0.56f, 1f), Random.Range(0.56f, 1f));
    }

    public void DisableLoadingScreen()
    {
        randomSpawnLoadScreen.SetActive(false);
    }

    /// <summary>
    /// Switches Update from the lobby list to the HUD, mutes audio until selection ends and opens
    /// class selection.
    /// </summary>
    public void GameIsStarting()
    {
        GameStarted = true;
        FindObjectOfType<GameRoundManager>().DisableLobbyCamera();
        AudioListener.volume = 0f;
        preparationScreen.SetActive(false);
        // The random spawn loading screen stays up until DisableLoadingScreen is called.
        if (NetworkedGameManagerScript._instance.RandomSpawns)
        {
            randomSpawnLoadScreen.SetActive(true);
        }
        ShowClassPerkPanel();
    }

    /// <summary>
    /// False shows the lobby list in Update; true runs the HUD input and bars.
    /// </summary>
    private bool GameStarted = false;
    private int screenshotid;
    bool chatBoolean = false;
    /// <summary>
    /// Sends non-empty text through the first local player that exists (game player, then
    /// spectator, then lobby player), then closes the chat box.
    /// </summary>
    public void SendMessage()
    {
        if (chatBoxInput.text != "")
        {
            if (NetworkedGameManagerScript._instance.localGamePlayer != null)
            {
                NetworkedGameManagerScript._instance.localGamePlayer?.SendChatMessage(chatBoxInput.text);
            }
            else if (NetworkedGameManagerScript._instance.localSpectator != null)
            {
                NetworkedGameManagerScript._instance.localSpectator?.SendChatMessage(chatBoxInput.text);
            }
            else
            {
                NetworkedGameManagerScript._instance.localLobbyPlayer?.SendChatMessage(chatBoxInput.text);
            }
        }
        chatBoxInput.text = "";
        EventSystem.current.SetSelectedGameObject(null);

        // Releases the lock taken when Y opened chat, which was also only taken when a game player
        // existed.
        if(NetworkedGameManagerScript._instance.localGamePlayer != null)
        {
            NetworkedGameManagerScript._instance.localGamePlayer.lockStates--;
        }

        chatBoxInput.gameObject.SetActive(false);
        chatBoolean = false;

    }
    /// <summary>
    /// Order each frame: hint expiry, monster floor countdown, restart countdown, HUD or lobby
    /// list, then the chat hotkey.
    /// </summary>
    private void Update()
    {
        if (HintTimer > 0)
        {
            HintTimer -= Time.deltaTime;
        }
        else
        {
            if (HintBoolean)
            {
                HintBoolean = false;
                PlayerHintText.text = "";
            }
        }

        if (monsterFloor_timer > 0)
        {
            monsterFloor_timer -= Time.deltaTime;
            Monster_floorMoveText.text = monsterFloor_timer.ToString("0.0");
        }
        else
        {
            // Runs once when the countdown ends, releasing the lock from
            // EnableMonsterFloorMovingUI.
            if (monsterFloor_start)
            {
                monsterFloor_start = false;
                NetworkedGameManagerScript._instance.localGamePlayer.lockStates--;
                Monster_floorMovePanel.SetActive(false);
            }
        }

        // Shows the whole seconds left, then asks to end the game once the timer reaches zero.
        if (restartTimerBoolean)
        {
            if (restartTimer > 0)
            {
                restartTimer -= Time.deltaTime;
                winScreenRestartText.text = string.Format("{0}{1}", UITextLocScript.GetLocalizationText("roundend", false)[21], (int)restartTimer);
            }
            else
            {
                if (NetworkedGameManagerScript._instance?.RestartInterval != -5)
                    SendCmdToReturnToLobby();
            }
        }

        if (GameStarted)
        {
            UpdateUI();
        }
        else
        {
            UpdatePlayerList();
        }
        // chatBoolean stops a second Y press from taking another lock while the chat is open.
        if (Input.GetKeyDown(KeyCode.Y) && !chatBoolean)
        {
            chatBoolean = true;
            if (NetworkedGameManagerScript._instance.localGamePlayer != null)
            {
                NetworkedGameManagerScript._instance.localGamePlayer.lockStates++;
            }

            chatBoxInput.gameObject.SetActive(true);
            chatBoxInput.ActivateInputField();
        }
    }
    /// <summary>
    /// An id of -1 picks a random entry from 1 up to the array length minus one, because the int
    /// form of Random.Range excludes its upper bound, so entry 0 is never picked at random.
    /// </summary>
    public void AddMessageFromHeadquaters(string path, int id = -1)
    {
        int messageId;
        string[] hqmsgs = UITextLocScript.GetLocalizationText(path, true);
        if (id == -1)
        {
            messageId = Random.Range(1, hqmsgs.Length);
        }
        else
        {
            messageId = id;
        }
        // For found folders and tasks entry 2, the number of documents still missing is appended:
        // 10 total and 3 collected gives 7.
        if (path == "hqmessages/foldersfound" || (path == "hqmessages/tasks" && id == 2)) hqMessagesCache.Add(string.Format("{0}{2}{1}~~~{1}", hqmsgs[messageId], System.Environment.NewLine, NetworkedGameManagerScript._instance.DocumentsAmount - NetworkedGameManagerScript._instance.DocumentsCollected));
        else hqMessagesCache.Add(string.Format("{0}{1}~~~{1}", hqmsgs[messageId], System.Environment.NewLine));
        // Keeps only the four most recent messages by dropping the oldest.
        if (hqMessagesCache.Count > 4)
        {
            hqMessagesCache.RemoveAt(0);
        }
        hqMsgs.text = "";
        foreach (var message in hqMessagesCache)
        {
            hqMsgs.text += message;
        }
        // Flags new messages until the tab panel is next opened.
        hqMsgsHint.SetActive(true);
    }

    /// <summary>
    /// Fires animator trigger "ui_" plus the id, so 2 fires "ui_2".
    /// </summary>
    public void Reveal_UI_Element(int id)
    {
        gameUI_anim.SetTrigger("ui_" + id);
    }
    /// <summary>
    /// Chooses the sprite by integer division by 35: 100 and 70 give sprite 2, 69 gives 1, 34 and 0
    /// give 0, and any negative value gives the out sprite.
    /// </summary>
    public void UpdatePlayerHealthUI(int health)
    {
        // Clamping keeps the sprite index between 0 and 2.
        health = Mathf.Clamp(health, -100, 100);
        if (health < 0)
            healthBarMask.sprite = Resources.Load("UI/healthBar_out", typeof(Sprite)) as Sprite;
        else
            healthBarMask.sprite = Resources.Load("UI/healthBar_" + health / 35, typeof(Sprite)) as Sprite;
    }

    /// <summary>
    /// Handles HUD-only input and refreshes health and stamina bars every frame once the game has
    /// started.
    /// </summary>
    void UpdateUI()
    {
        // Holding the taskboard button shows the tab panel with own name and score, the squad list
        // and any active modificator; releasing it hides the panel.
        if (Input.GetButtonDown("Taskboard"))
        {
            TabPanelObj.SetActive(true);
            if(hqMsgsHint.activeInHierarchy)
            {
                hqMsgsHint.SetActive(false);
            }
            var gameManager = NetworkedGameManagerScript._instance;
            YourOwnInfo.text = string.Format("<color=#{2}>{0}</color> | <color=cyan>{1}</color>", gameManager.localLobbyPlayer.Name, MenuCanvasUnlockablesScript.CurrentScore, gameManager.localLobbyPlayer.NicknameColorHTML);
            PlayerSquad.text = "Black Ravens:" + System.Environment.NewLine;
            foreach (var player in FindObjectsOfType<PlayerScript>())
            {
                PlayerSquad.text += string.Format("{0}{1}{2}", "", player.OperativeName, System.Environment.NewLine);
            }
            if (NetworkedGameManagerScript._instance.gamemod != NetworkedGameManagerScript.GameModificator.Nothing)
            {
                GameModObj.SetActive(true);
            }
        }
        // F12 while holding L toggles the mask that hides the debug canvas.
        if (Input.GetKeyDown(KeyCode.F12) && Input.GetKey(KeyCode.L))
        {
            debugCanvasHider.enabled = !debugCanvasHider.enabled;
        }        
        if (Input.GetKeyDown(KeyCode.F7))
        {
            // Creates the screenshot folder under the user's pictures folder if it is missing.
            string screenshotFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures, System.Environment.SpecialFolderOption.Create) + "/Phenomenon";
            if (!Directory.Exists(screenshotFolder))
            {
                Directory.CreateDirectory(screenshotFolder);
            }
            // Names the file by counting the files already there, so 4 files give screenshot5.png;
            // the final argument is the super-size factor.
            ScreenCapture.CaptureScreenshot(screenshotFolder + string.Format("/screenshot{0}.png", Directory.GetFiles(screenshotFolder).Length + 1), 1);
        }
        if (Input.GetButtonUp("Taskboard"))
        {
            TabPanelObj.SetActive(false);
        }
        if(Input.GetButtonDown("Inventory"))
        {
            if(!PauseScript._isPaused)
            {
                // With no game player the null-conditional gives null, the comparison is false and
                // the inventory stays shut.
                if(NetworkedGameManagerScript._instance.localGamePlayer?.lockStates <= 0)
                {
                    SwitchInventoryUI(true);
                }
            }
        }

        if (NetworkedGameManagerScript._instance.localGamePlayer != null)
        {
            // The shown health never drops below 1 while a game player exists.
            healthText.text = Mathf.Clamp((int)NetworkedGameManagerScript._instance.localGamePlayer.PlayerHealth, 1, float.PositiveInfinity).ToString();
            // Bar height is health times 1.21, so 100 HP gives 121 and 50 gives 60.5.
            healthBar.sizeDelta = new Vector2(66, NetworkedGameManagerScript._instance.localGamePlayer.PlayerHealth * 1.21f);
            // Bar width is stamina times 0.52, so a stamina of 100 gives 52.
            SprintBar.sizeDelta = new Vector2(NetworkedGameManagerScript._instance.localGamePlayer.StaminaLeft * 0.52f, 4f);
        }
        else
        {
            // With no local game player the HUD readouts are blanked and both bars shrink to zero.
            healthText.text = "";
            healthBar.sizeDelta = new Vector2(66, 0);
            SprintBar.sizeDelta = new Vector2(0, 4f);
            mentalText.text = "";
        }
    }
}
