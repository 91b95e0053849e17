/*
 * Loads the text asset at TutorialHelp/{id} from Resources and shows it as the help page.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuHelpGuideScript : MonoBehaviour
{
    [SerializeField] private Text helpText;
    public void TranslatePage(string id)
    {
        TextAsset textFile = (TextAsset)Resources.Load($"TutorialHelp/{id}");
        helpText.text = textFile.text;
        
    }
}
