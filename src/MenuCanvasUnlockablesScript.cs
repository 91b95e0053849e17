/*
 * Tracks the player's saved score totals and uses them to decide which unlockable options in the
 * menu can be switched on. The scores live in static fields shared across instances and are
 * mirrored into PlayerPrefs, so the static AddScore and CheckHighscore can be called during
 * gameplay even when no menu exists. On Start the toggles are first set from
 * SettingsManagerScript, then the saved scores are loaded, and UpdateMenu enables controls by
 * threshold and writes the rank text. A text field in one of the custom layouts accepts developer
 * commands that reset or raise the stored scores.
 */
using System;
using Mirror;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class MenuCanvasUnlockablesScript : MonoBehaviour
{
    /// <summary>
    /// Score added since the statics were initialised. This class never resets it, so it keeps
    /// growing across matches within one run, and it is used only for the highscore comparison in
    /// AddScore.
    /// </summary>
    public static int CurrentScore = 0;
    /// <summary>
    /// Best single score, saved under the HighscorePlayer key. Start loads it from PlayerPrefs only
    /// while it is still 0, so a value already raised in this run is kept.
    /// </summary>
    public static int HighestScore = 0;
    /// <summary>
    /// Lifetime sum of all scores, saved under TotalScorePlayer. Every unlock threshold except the
    /// Sunglasses check, and the rank text, read this value rather than HighestScore.
    /// </summary>
    public static int ScoreTotal = 0;

    [SerializeField] private Text HighscoreText;
    // unlockables pt2

    [SerializeField] private Button customNicknameColor;
    [SerializeField] private Toggle extraLife;
    [SerializeField] private Toggle NoRespawnDelay;
    [SerializeField] private Toggle RainbowNickname;
    //unlockables pt 3
    [SerializeField] private Toggle NvgForAllClasses;
    [SerializeField] private Toggle DiscoLight;
    [SerializeField] private Toggle ReconRevolver;
    //pt 4
    [SerializeField] private Toggle MedicFirstAids;
    [SerializeField] private Toggle RiflemanLMG;
    [SerializeField] private Toggle ExtraTraining;
    //pt 5
    [SerializeField] private Toggle SeekerManual;
    [SerializeField] private Toggle Sunglasses;
    [SerializeField] private Toggle MedicShotgunDB;

    // unlockables pt 2 end
    
    //custom lobby layout
    [SerializeField] private GameObject[] CustomLayouts;
    [SerializeField] private InputField musicUrl;
    [SerializeField] private InputField playerMusicUrl;
    
    //secret input
    [SerializeField] private InputField devInput;

    //nickname color picker

    [SerializeField] private Slider nicknameRedColor;
    [SerializeField] private Slider nicknameBlueColor;
    [SerializeField] private Slider nicknameGreenColor;
    [SerializeField] private Text nicknameColorPreview;

    [SerializeField] private Text hintText;

    /// <summary>
    /// Adds the amount to both the lifetime total and the running score, stores them and saves at
    /// once. Example: with ScoreTotal 3900, CurrentScore 1200 and HighestScore 1500, AddScore(400)
    /// gives 4300 and 1600, so the highscore is also raised to 1600 and stored. Nothing on the menu
    /// is refreshed here; unlocks are recomputed only in Start and after the developer commands.
    /// </summary>
    public static void AddScore(int amount)
    {
        ScoreTotal += amount;
        PlayerPrefs.SetInt("TotalScorePlayer", ScoreTotal);
        CurrentScore += amount;
        if (CurrentScore > HighestScore)
        {
            HighestScore = CurrentScore;
            PlayerPrefs.SetInt("HighscorePlayer", HighestScore);
        }
        PlayerPrefs.Save();
    }

    public void ToggleCLMLayout(GameObject selectedlayout)
    {
        // The flip is based on activeInHierarchy, so a layout whose parent is inactive reads as
        // off and is switched on in itself.
        selectedlayout.SetActive(!selectedlayout.activeInHierarchy);
    }

    public void ToggleSettingBoolean()
    {
        // Copies every toggle into the shared settings at once, whatever toggle changed. It
        // returns early while StartingUp is set, because setting isOn during Start raises
        // value-change events, and a partly restored set of toggles would otherwise be written
        // back.
        if (StartingUp) return;
        
        SettingsManagerScript.extralife = extraLife.isOn;
        SettingsManagerScript.noRespawnDelayBoolean = NoRespawnDelay.isOn;
        SettingsManagerScript.rainbowNicknameBoolean = RainbowNickname.isOn;
        SettingsManagerScript.AllClassesNvgBoolean = NvgForAllClasses.isOn;
        SettingsManagerScript.discoLightBoolean = DiscoLight.isOn;
        SettingsManagerScript.RevolverForRecon = ReconRevolver.isOn;
        SettingsManagerScript.FirstAidsForMedic = MedicFirstAids.isOn;
        SettingsManagerScript.RiflemanLMG = RiflemanLMG.isOn;
        SettingsManagerScript.ExtraTraining = ExtraTraining.isOn;
        // The SeekerManual toggle carries the BetterDoorHacking setting.
        // ToggleButtonsAccordingToSettings restores the same pair, so both places must change
        // together.
        SettingsManagerScript.BetterDoorHacking= SeekerManual.isOn;
        SettingsManagerScript.Sunglasses = Sunglasses.isOn;
        SettingsManagerScript.MedicShotgunDB = MedicShotgunDB.isOn;
    }

    public void OnNicknameColorSliderMoved()
    {
        // Color takes components from 0 to 1 in red, green, blue order. Moving the sliders only
        // updates this preview; ChangeCustomColorSetting commits the colour.
        nicknameColorPreview.color = new Color(nicknameRedColor.value, nicknameGreenColor.value, nicknameBlueColor.value);
    }

    public void ChangeCustomColorSetting()
    {
        SettingsManagerScript.nicknameColor = new Color(nicknameRedColor.value, nicknameGreenColor.value, nicknameBlueColor.value);
    }

    public void ConfirmLobbyMusicUrl()
    {
    }

    public void ConfirmPlayerMusicUrl()
    {
    }
    
    
    public void ModelSettingsRefresh(Toggle model)
    {
    }
    
    /// <summary>
    /// True from field initialisation until the end of Start. It is read only by the guard in
    /// ToggleSettingBoolean.
    /// </summary>
    private bool StartingUp = true;
    private void Start()
    {
        StartingUp = true;
        // Toggles are restored first, while StartingUp is still true. Locked toggles still show
        // their saved value, because interactable only blocks clicks and does not change isOn.
        ToggleButtonsAccordingToSettings();
        // Static fields survive scene loads, so loading is skipped once a value is non-zero.
        // Returning to the menu later in the same run then keeps the in-memory scores.
        if (PlayerPrefs.HasKey("HighscorePlayer") && HighestScore == 0)
            HighestScore = PlayerPrefs.GetInt("HighscorePlayer");
        if (PlayerPrefs.HasKey("TotalScorePlayer") && ScoreTotal == 0)
            ScoreTotal = PlayerPrefs.GetInt("TotalScorePlayer");
        UpdateMenu();
        StartingUp = false;
    }
    public void ShowHint(int id)
    {
        // Looks up the hint by index in the unlockables localization array, fetched with true here
        // and with false in UpdateMenu. An id outside the array throws.
        hintText.text = UITextLocScript.GetLocalizationText("unlockables", true)[id];
    }
    public void HideHint()
    {
        hintText.text = "";
    }

    private void UpdateMenu()
    {
        // The stage name starts at entry 3, and each threshold crossed overwrites it with the next
        // entry, so the highest one passed wins. Example: ScoreTotal 30000 passes 4000, 17000 and
        // 25000 and shows entry 6. Checks use strict greater-than, so exactly 4000 still shows
        // entry 3.
        EnableButtonsAccordingToHighscore();
        HighscoreText.text = "";
        string[] hslocalization = UITextLocScript.GetLocalizationText("unlockables",false);
        string localizedStageName = hslocalization[3];
        if (ScoreTotal > 4000)
            localizedStageName = hslocalization[4];
        if (ScoreTotal > 17000)
            localizedStageName = hslocalization[5];
        if (ScoreTotal > 25000)
            localizedStageName = hslocalization[6];
        if (ScoreTotal > 38000)
            localizedStageName = hslocalization[7];
        if (ScoreTotal > 60000)
            localizedStageName = hslocalization[8];
        if (ScoreTotal > 100000)
            localizedStageName = hslocalization[9];
        // Entry 36 is appended only above 100000, the same top tier that selects entry 9.
        string autofarming = ScoreTotal > 100000 ? hslocalization[36] : "";
        // The shown score is ScoreTotal times 1.6, truncated: 12345 becomes 19752. It therefore
        // differs from the raw total that the thresholds use.
        HighscoreText.text =
            $"{hslocalization[1]}<size=41><b>{localizedStageName}</b></size>{autofarming}{Environment.NewLine}{Environment.NewLine}{hslocalization[2]}<size=35><b>{(int) (ScoreTotal * 1.6f)}</b></size>";
    }

    /// <summary>
    /// Locks every unlockable first so EnableButtonsAccordingToHighscore turns on only what is
    /// earned now. Without this, a drop in score, such as after the wipe command, would leave
    /// earlier unlocks usable.
    /// </summary>
    private void DisableAllButtons()
    {
        customNicknameColor.interactable = false;
        extraLife.interactable = false;
        NoRespawnDelay.interactable = false;
        RainbowNickname.interactable = false;
        
        NvgForAllClasses.interactable = false;
        DiscoLight.interactable = false;
        ReconRevolver.interactable = false;
        
        MedicFirstAids.interactable = false;
        RiflemanLMG.interactable = false;
        ExtraTraining.interactable = false;
        
        SeekerManual.interactable = false;
        Sunglasses.interactable = false;
        MedicShotgunDB.interactable = false;
    }

    private void EnableButtonsAccordingToHighscore()
    {
        DisableAllButtons();
        // Tier checks are independent and cumulative, so a higher total passes every lower check
        // as well. Sunglasses is the one control gated on HighestScore rather than ScoreTotal.
        // Example: ScoreTotal 40000 with HighestScore 10000 unlocks everything up to the 38000
        // tier, but not Sunglasses.
        if (ScoreTotal > 4000) customNicknameColor.interactable = true;
        if (HighestScore > 12540) Sunglasses.interactable = true;
        if (ScoreTotal > 17000)
        {
            RainbowNickname.interactable = true;
            extraLife.interactable = true;
            
        }
        if (ScoreTotal > 25000)
        {
            NoRespawnDelay.interactable = true;
            NvgForAllClasses.interactable = true;
        }

        if (ScoreTotal > 38000)
        {
            ExtraTraining.interactable = true;
            DiscoLight.interactable = true;
        }

        if (ScoreTotal > 60000)
        {
            MedicFirstAids.interactable = true;
            SeekerManual.interactable = true;
        }

        if (ScoreTotal > 100000)
        {
            ReconRevolver.interactable = true;
            MedicShotgunDB.interactable = true;
            RiflemanLMG.interactable = true;
        }
        
    }

    private void ToggleButtonsAccordingToSettings()
    {
        // Pushes the shared settings into the toggles. The nickname colour button has no on/off
        // state, so it is not restored here.
        extraLife.isOn = SettingsManagerScript.extralife;
        NoRespawnDelay.isOn = SettingsManagerScript.noRespawnDelayBoolean;
        RainbowNickname.isOn = SettingsManagerScript.rainbowNicknameBoolean;
       
        NvgForAllClasses.isOn = SettingsManagerScript.AllClassesNvgBoolean;
        DiscoLight.isOn = SettingsManagerScript.discoLightBoolean;
        ReconRevolver.isOn = SettingsManagerScript.RevolverForRecon;
        
        MedicFirstAids.isOn = SettingsManagerScript.FirstAidsForMedic;
        RiflemanLMG.isOn = SettingsManagerScript.RiflemanLMG;
        ExtraTraining.isOn = SettingsManagerScript.ExtraTraining;
        
        SeekerManual.isOn = SettingsManagerScript.BetterDoorHacking;
        Sunglasses.isOn = SettingsManagerScript.Sunglasses;
        MedicShotgunDB.isOn = SettingsManagerScript.MedicShotgunDB;
    }

    public static void CheckHighscore(int highscore)
    {
        // Raises and saves HighestScore only when the given value is larger. Unlike AddScore, it
        // leaves ScoreTotal and CurrentScore unchanged.
        if (highscore > HighestScore)
        {
            HighestScore = highscore;
            PlayerPrefs.SetInt("HighscorePlayer", highscore);
            PlayerPrefs.Save();
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.RightBracket))
        {
            // This is the same layout that BracketMenuInput toggles. CustomLayouts needs at least
            // four entries.
            ToggleCLMLayout(CustomLayouts[3]);
        }
    }

    public void BracketMenuInput()
    {
        // Submitting closes or opens layout 3, then matches the typed text by substring, so one
        // entry can trigger several commands. Enabling is checked first, so text that holds both
        // the enabling phrase and a command runs both in a single submit.
        ToggleCLMLayout(CustomLayouts[3]);
        if (devInput.text.Contains("Quentara") & !SettingsManagerScript.CheatMode)
        {
            SettingsManagerScript.CheatMode = true;
            GetComponent<MenuCanvasScript>().alertText.text = "Developer mode enabled.";
        }

        if (devInput.text.Contains("wipe") & SettingsManagerScript.CheatMode)
        {
            HighestScore = 0;
            ScoreTotal = 0;
            PlayerPrefs.SetInt("HighscorePlayer", HighestScore);
            PlayerPrefs.SetInt("TotalScorePlayer", ScoreTotal);
            PlayerPrefs.Save();
            UpdateMenu();
        }

        if (devInput.text.Contains("give me all") & SettingsManagerScript.CheatMode)
        {
            // These values pass every ScoreTotal tier, the top one being above 100000, and the
            // Sunglasses highscore check above 12540.
            HighestScore = 16500;
            ScoreTotal = 110000;
            PlayerPrefs.SetInt("HighscorePlayer", HighestScore);
            PlayerPrefs.SetInt("TotalScorePlayer", ScoreTotal);
            PlayerPrefs.Save();
            UpdateMenu();
        }

        // The field is cleared after every submit, whether or not a command matched.
        devInput.text = "";
    }

    public void TestMusicCortineStart()
    {
        if (string.IsNullOrEmpty(playerMusicUrl.text))
        {
        }
    }

    public void StopTestingMusic()
    {
        MenuCanvasScript menuCanvasScript = GetComponent<MenuCanvasScript>();
        // Switches back to the default track only when another clip is assigned, so calling this
        // while the default plays does not restart it.
        if (menuCanvasScript.music.clip != menuCanvasScript.defaultMusic)
        {
            menuCanvasScript.music.Stop();
            menuCanvasScript.music.clip = menuCanvasScript.defaultMusic;
            menuCanvasScript.music.Play();
        }
    }
}
