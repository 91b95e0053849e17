/*
 * Fills a UI Text with one entry from a localized text resource. GetLocalizationText loads
 * localization/<language>/<path> from Resources. It can strip line breaks and splits the text on
 * the "[st]" marker. Empty entries are kept so indices stay fixed; for example "A[st][st]C" gives
 * "A", "", "C", and id 2 selects "C".
 */
using UnityEngine;

public class UITextLocScript : MonoBehaviour
{
    [SerializeField]
    int id;
    [SerializeField]
    string path;
    [SerializeField]
    bool removeNewLines = true;
    private void Start()
    {
        string[] content = GetLocalizationText(path, removeNewLines);
        GetComponent<UnityEngine.UI.Text>().text = content[id];
    }

    public static string[] GetLocalizationText(string path, bool removeNewlines = true)
    {
        TextAsset textAsset = (TextAsset)Resources.Load($"localization/{SettingsManagerScript.LocStr}/{path}");

        string reqTxt = removeNewlines ? textAsset.text.Replace(System.Environment.NewLine, "") : textAsset.text;

        return reqTxt.Split(new string[] { "[st]" }, System.StringSplitOptions.None);
    }
}
