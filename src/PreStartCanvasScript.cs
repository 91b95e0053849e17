/*
 * Drives the startup screen. On start the animator learns whether a language was already chosen,
 * and any key press triggers a skip. UI calls set the language, saving the choice, or load the
 * configured scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PreStartCanvasScript : MonoBehaviour
{
    [SerializeField] private string sceneName;
    [SerializeField] private Animator canvasAnim;

    private void Start()
    {
        bool languageSelected = PlayerPrefs.GetInt("LanguageSelected") == 1;
        canvasAnim.SetBool("LanguageSelected", languageSelected);
    }

    public void SelectLanguage(string lang)
    {
        SettingsManagerScript.LocStr = lang;
        PlayerPrefs.SetInt("LanguageSelected", 1);
        PlayerPrefs.Save();
        SettingsManagerScript.LanguageSelected = true;
    }

    void Update()
    {
        if(Input.anyKeyDown)
        {
            canvasAnim.SetTrigger("Skip");
        }
    }

    public void ChangeScene()
    {
        SceneManager.LoadScene(sceneName);
    }
}
