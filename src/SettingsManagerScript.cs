/*
 * Keeps player options and menu choices in static fields that last for the whole session, with one
 * persistent manager object. SetPlayerSettings copies the menu controls into those fields, stores
 * them in PlayerPrefs, and applies them to the local player, the game canvas, post-processing and
 * vsync. RestartServerDelay stops the host and starts it again a moment later.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class SettingsManagerScript : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake. Later copies destroy themselves.
    /// </summary>
    public static SettingsManagerScript _instance;

    public static int resolutionInt = -1;
    public static int qualityInt = -1;
    public static float FieldOfView = 65f;
    public static float MouseSens = 1f;
    public static float MouseSmooth = 0.02f;
    /// <summary>
    /// A 0..1 fraction: SetPlayerSettings divides the 0..100 slider by 100.
    /// </summary>
    public static float maxVolume = 0.8f;
    public static bool colorAndBloom = true;
    public static bool motionBlur = false;
    public static bool ambOcclusion = false;
    public static bool vertexLit = false;
    public static bool vsync = false;
    public static bool AutoReload = false;
    public static int UI_type = 0;
    public static bool LanguageSelected = false;
    public static string LocStr = "eng";

    public static bool extralife = false;
    public static bool noRespawnDelayBoolean = false;
    public static bool rainbowNicknameBoolean = false;
    public static bool AllClassesNvgBoolean = false;
    public static bool discoLightBoolean = false;
    public static bool ExtraTraining = false;
    public static bool BetterDoorHacking = false;
    public static bool Sunglasses = false;
    public static bool RevolverForRecon = false;
    public static bool FirstAidsForMedic = false;
    public static bool RiflemanLMG = false;
    public static bool MedicShotgunDB = false;

    /// <summary>
    /// When true, StartServerInvoke restarts the host without opening the relay.
    /// </summary>
    public static bool Singleplayer = false;
    public static bool SP_revivals = false;
    public static bool SP_randItems = false;
    public static bool SP_randSpawns = false;
    public static bool SP_gamemods = false;
    public static int SP_mapSize = 0;
    public static int SP_docsAmount = 0;
    public static int SP_gamemode = 0;

    public static PlayerHumanScript.PlayerClass selectedPlayerClass = PlayerHumanScript.PlayerClass.Recon;
    public static PlayerHumanScript.PlayerModel selectedPlayerModel = PlayerHumanScript.PlayerModel.Cat;
    public static Color nicknameColor = Color.white;
    [HideInInspector] public bool ServerLock = false;
    public static bool CheatMode = false;

    /// <summary>
    /// A second copy destroys its own object, so the first instance stays the only one.
    /// </summary>
    private void Awake()
    {
        if (_instance == null) { _instance = this; }
        else { Destroy(gameObject); }

        DontDestroyOnLoad(gameObject);
    }
    /// <summary>
    /// Requires MenuSettingsScript.instance. A volume slider of 80 becomes 0.8. Booleans are stored
    /// as 1 or 0. The four colour-correction slider values are only stored here, not applied.
    /// Fields are set before ApplySettings reads them.
    /// </summary>
    public void SetPlayerSettings()
    {
        FieldOfView = MenuSettingsScript.instance.fovField.value;
        MouseSens = MenuSettingsScript.instance.mouseSens.value;
        MouseSmooth = MenuSettingsScript.instance.mouseSmooth.value;
        maxVolume = MenuSettingsScript.instance.gameVolume.value / 100;
        colorAndBloom = MenuSettingsScript.instance.ColorAndBloom.isOn;
        motionBlur = MenuSettingsScript.instance.MotionBlur.isOn;
        ambOcclusion = MenuSettingsScript.instance.AmbOcclusion.isOn;
        vertexLit = MenuSettingsScript.instance.VertexLit.isOn;
        vsync = MenuSettingsScript.instance.VSync.isOn;
        AutoReload = MenuSettingsScript.instance.AutoReload.isOn;
        UI_type = MenuSettingsScript.instance.ui_mode;

        PlayerPrefs.SetFloat("player_fov", FieldOfView);
        PlayerPrefs.SetFloat("player_mouse_sens", MouseSens);
        PlayerPrefs.SetFloat("player_mouse_smooth", MouseSmooth);
        PlayerPrefs.SetFloat("player_gameVolume", maxVolume);
        PlayerPrefs.SetInt("player_colorcor", colorAndBloom == true ? (1) : (0));
        PlayerPrefs.SetInt("player_blur", motionBlur == true ? (1) : (0));
        PlayerPrefs.SetInt("player_vsync", vsync == true ? (1) : (0));
        PlayerPrefs.SetInt("player_ambO", ambOcclusion == true ? (1) : (0));
        PlayerPrefs.SetInt("player_vertLit", vertexLit == true ? (1) : (0));
        PlayerPrefs.SetInt("player_typeUI", UI_type);
        PlayerPrefs.SetInt("player_autoReload", AutoReload == true ? (1) : (0));

        PlayerPrefs.SetFloat("colorcor_brightness", MenuSettingsScript.instance.cc_brightnessSlider.value);
        PlayerPrefs.SetFloat("colorcor_contrast", MenuSettingsScript.instance.cc_contrastSlider.value);
        PlayerPrefs.SetFloat("colorcor_hue", MenuSettingsScript.instance.cc_hueSlider.value);
        PlayerPrefs.SetFloat("colorcor_satur", MenuSettingsScript.instance.cc_saturationSlider.value);

        ApplySettings();
    }

    /// <summary>
    /// The local player, if there is a game manager and a player yet, takes the settings. Assumes
    /// the canvas, a PostProcessVolume and all four effects in its profile exist. If one is
    /// missing, these lines throw.
    /// </summary>
    private void ApplySettings ()
    {
        if (NetworkedGameManagerScript._instance != null && NetworkedGameManagerScript._instance.localGamePlayer != null)
        {
            NetworkedGameManagerScript._instance.localGamePlayer.ApplySettings();
        }
        GameCanvasScript._instance.SettingsApplied();
        // post processing settings!!!
        PostProcessVolume volume = FindObjectOfType<PostProcessVolume>();
        AmbientOcclusion AO;
        // TryGetSettings leaves the out value null when the profile lacks that effect.
        volume.profile.TryGetSettings(out AO);
        MotionBlur blur;
        volume.profile.TryGetSettings(out blur);
        ColorGrading colorgrade;
        volume.profile.TryGetSettings(out colorgrade);
        Bloom bloom;
        volume.profile.TryGetSettings(out bloom);

        AO.enabled.value = ambOcclusion; // ambient occlusion
        blur.enabled.value = motionBlur; // movement blur
        // Bloom and colour grading both follow the one colorAndBloom toggle.
        colorgrade.enabled.value = colorAndBloom; bloom.enabled.value = colorAndBloom; // color correction
        // vsync
        QualitySettings.vSyncCount = vsync == true ? (1) : (0);
    }

    /// <summary>
    /// Invoke finds StartServerInvoke by its name string, so renaming that method breaks the
    /// restart without a compile error. The host stays stopped for 0.15 seconds.
    /// </summary>
    public void RestartServerDelay()
    {
        LobbyNetworkManagerScript._instance.StopHost();
        Invoke("StartServerInvoke", 0.15f);
    }

    private void StartServerInvoke()
    {
        // Clears the reconnect flag before the host starts again.
        MenuCanvasScript.reconnect = false;
        // StopHost closed the relay proxies, so an online host opens its relay room again, as MenuCanvasScript.StartHost does.
        if (!Singleplayer) RelayProxy.Ensure().StartHostProxy(RelayRuntime.RelayHost, RelayRuntime.RelayPort, RelayRuntime.RoomId, RelayRuntime.LocalServerPort);
        LobbyNetworkManagerScript._instance.StartHost();
    }
}
