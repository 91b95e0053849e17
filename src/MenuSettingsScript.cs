/*
 * Restores the player's graphics, input and audio options from PlayerPrefs into
 * SettingsManagerScript and the menu controls, then applies them. Start reads each saved key only
 * if it exists, so the SettingsManagerScript defaults stand otherwise. It then sets sliders and
 * toggles, fetches ColorGrading from the scene's post-process volume, restores the
 * colour-correction sliders and calls ApplySettings. Resolution and quality are picked by index
 * through the Translate methods and take effect only in ApplySettings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using Mirror;

public class MenuSettingsScript : MonoBehaviour
{
    public static MenuSettingsScript instance;
    public Slider fovField;
    [SerializeField] Text fovFieldText;
    public Slider mouseSens;
    [SerializeField] Text mouseSensText;
    public Slider mouseSmooth;
    [SerializeField] Text mouseSmoothText;
    public Slider gameVolume;
    [SerializeField] Text gameVolumeText;
    public Toggle ColorAndBloom;
    public Toggle VertexLit;
    public Toggle AmbOcclusion;
    public Toggle MotionBlur;
    public Toggle VSync;
    public GameObject cc_panel;
    public Slider cc_brightnessSlider;
    public Slider cc_contrastSlider;
    public Slider cc_hueSlider;
    public Slider cc_saturationSlider;
    
    public Toggle AutoReload;
    [SerializeField] Toggle[] ui_toggles;
    /// <summary>
    /// Index of the chosen toggle in ui_toggles. Start sets it from the saved UI type.
    /// </summary>
    public int ui_mode;

    [SerializeField] GameObject settings;
    [SerializeField] Text resolution;
    [SerializeField] Text quality;

    ColorGrading colorGr;

    public void SettingsToggle()
    {
        settings.SetActive(!settings.activeInHierarchy);
    }

    public void OnUIModeChanged()
    {
        // Picks the lowest-index toggle that is on. If none is on, ui_mode keeps its previous
        // value.
        for (int toggleInd = 0; toggleInd < ui_toggles.Length; toggleInd++) 
        {
            if (ui_toggles[toggleInd].isOn)
            {
                ui_mode = toggleInd;
                break;
            }
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void OnColorCorSliderMove()
    {
        // Writes the slider values straight into the ColorGrading that Start fetched, so it needs
        // Start to have run first. The hue slider drives temperature.
        colorGr.postExposure.value = cc_brightnessSlider.value;
        colorGr.temperature.value = cc_hueSlider.value;
        colorGr.contrast.value = cc_contrastSlider.value;
        colorGr.saturation.value = cc_saturationSlider.value;
    }

    public void ApplySettings()
    {
        // -1 means no choice has been made yet, so the current quality and resolution are kept.
        if (SettingsManagerScript.qualityInt != -1)
            QualitySettings.SetQualityLevel(SettingsManagerScript.qualityInt);

        if (SettingsManagerScript.resolutionInt != -1)
        {
            // The stored index must still fit within Screen.resolutions. The current full-screen
            // mode is kept.
            var res = Screen.resolutions[SettingsManagerScript.resolutionInt];
            Screen.SetResolution(res.width, res.height, Screen.fullScreen);
        }

        SettingsManagerScript._instance.SetPlayerSettings();

        cc_panel.SetActive(ColorAndBloom.isOn);

        // UI elements 0 to 2 are revealed after each apply. GameCanvasScript._instance must
        // already exist, including when Start calls this.
        GameCanvasScript._instance.Reveal_UI_Element(0);
        GameCanvasScript._instance.Reveal_UI_Element(1);
        GameCanvasScript._instance.Reveal_UI_Element(2);
    }

    void Start()
    {
        if (PlayerPrefs.HasKey("player_fov"))
            SettingsManagerScript.FieldOfView = PlayerPrefs.GetFloat("player_fov");
        if (PlayerPrefs.HasKey("player_mouse_sens"))
            SettingsManagerScript.MouseSens = PlayerPrefs.GetFloat("player_mouse_sens");
        if (PlayerPrefs.HasKey("player_mouse_smooth"))
            SettingsManagerScript.MouseSmooth = PlayerPrefs.GetFloat("player_mouse_smooth");
        if (PlayerPrefs.HasKey("player_gameVolume"))
            SettingsManagerScript.maxVolume = PlayerPrefs.GetFloat("player_gameVolume");
        if (PlayerPrefs.HasKey("player_typeUI"))
            SettingsManagerScript.UI_type = PlayerPrefs.GetInt("player_typeUI");
        if (PlayerPrefs.HasKey("player_autoReload"))
            SettingsManagerScript.AutoReload = PlayerPrefs.GetInt("player_autoReload") == 1 ? true : false;
        if (PlayerPrefs.HasKey("player_blur"))
            SettingsManagerScript.motionBlur = PlayerPrefs.GetInt("player_blur") == 1 ? true : false;
        if (PlayerPrefs.HasKey("player_vsync"))
            SettingsManagerScript.vsync = PlayerPrefs.GetInt("player_vsync") == 1 ? true : false;
        if (PlayerPrefs.HasKey("player_ambO"))
            SettingsManagerScript.ambOcclusion = PlayerPrefs.GetInt("player_ambO") == 1 ? true : false;
        if (PlayerPrefs.HasKey("player_vertLit"))
            SettingsManagerScript.vertexLit = PlayerPrefs.GetInt("player_vertLit") == 1 ? true : false;
        if (PlayerPrefs.HasKey("player_colorcor"))
            SettingsManagerScript.colorAndBloom = PlayerPrefs.GetInt("player_colorcor") == 1 ? true : false;

        fovField.value = SettingsManagerScript.FieldOfView;
        mouseSens.value = SettingsManagerScript.MouseSens;
        mouseSmooth.value = SettingsManagerScript.MouseSmooth;
        // Volume is held as 0 to 1 in settings but shown as 0 to 100 on the slider;
        // OnAudioSliderMoved divides by 100 again.
        gameVolume.value = SettingsManagerScript.maxVolume * 100;
        OnUIModeChanged();
        ColorAndBloom.isOn = SettingsManagerScript.colorAndBloom;
        VertexLit.isOn = SettingsManagerScript.vertexLit;
        AmbOcclusion.isOn = SettingsManagerScript.ambOcclusion;
        MotionBlur.isOn = SettingsManagerScript.motionBlur;
        VSync.isOn = SettingsManagerScript.vsync;
        AutoReload.isOn = SettingsManagerScript.AutoReload;
        ui_mode = SettingsManagerScript.UI_type;
        // Switches on exactly the saved index and switches off the rest. A saved index outside the
        // array leaves every toggle off.
        for (int toggleInd = 0; toggleInd < ui_toggles.Length; toggleInd++) 
        {
            if (toggleInd == ui_mode) ui_toggles[toggleInd].isOn = true;
            else ui_toggles[toggleInd].isOn = false;
        }

        // Takes the first PostProcessVolume found and reads the ColorGrading from its profile. The
        // colour sliders work only if that profile has one.
        FindObjectOfType<PostProcessVolume>().profile.TryGetSettings(out colorGr);
        // Saved colour values are written only into the sliders here. They reach the ColorGrading
        // through OnColorCorSliderMove.
        if(PlayerPrefs.HasKey("colorcor_brightness"))
            cc_brightnessSlider.value = PlayerPrefs.GetFloat("colorcor_brightness");
        if(PlayerPrefs.HasKey("colorcor_contrast"))
            cc_contrastSlider.value = PlayerPrefs.GetFloat("colorcor_contrast");
        if(PlayerPrefs.HasKey("colorcor_hue"))
            cc_hueSlider.value = PlayerPrefs.GetFloat("colorcor_hue");
        if(PlayerPrefs.HasKey("colorcor_satur"))
            cc_saturationSlider.value = PlayerPrefs.GetFloat("colorcor_satur");

        ApplySettings();
    }

    public void TranslateResolution(int shift)
    {
        // Mathf.Repeat wraps the index both ways. With 5 resolutions, 4 plus 1 gives 0 and 0 minus
        // 1 gives 4. From the unset value -1, a shift of +1 lands on 0.
        SettingsManagerScript.resolutionInt = (int)Mathf.Repeat(SettingsManagerScript.resolutionInt + shift, Screen.resolutions.Length);
        var res = Screen.resolutions[SettingsManagerScript.resolutionInt];
        resolution.text = $"{res.width}x{res.height}; {res.refreshRate}hz";
    }

    public void TranslateQuality(int shift)
    {
        // Wraps the same way over the quality level names. The choice is stored here but applied
        // only by ApplySettings.
        SettingsManagerScript.qualityInt = (int)Mathf.Repeat(SettingsManagerScript.qualityInt + shift, QualitySettings.names.Length);
        quality.text = $"Quality: {QualitySettings.names[SettingsManagerScript.qualityInt]}";
    }

    public void OnAudioSliderMoved()
    {
        AudioListener.volume = gameVolume.value / 100;
    }
    void Update()
    {
        // The value labels are refreshed every frame, but only while the game is paused.
        if (PauseScript._isPaused)
        {
            fovFieldText.text = fovField.value.ToString();
            mouseSensText.text = mouseSens.value.ToString("0.0");
            mouseSmoothText.text = mouseSmooth.value.ToString("0.00");
            gameVolumeText.text = $"{gameVolume.value}%";
        }
    }
}
