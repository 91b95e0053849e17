/*
 * Holds single-player menu choices: a difficulty index selects at most one of three flags, medic
 * by default, and a toggle sets hardcore.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuCanvasScriptSinglePlayer : MonoBehaviour
{
    bool medic = true;
    bool hardcore;
    bool specop;
    bool force;
    public void OnDifficultyChanged(int id)
    {
        specop = false;
        force = false;
        medic = false;
        // Any id other than 0, 1 or 2 leaves all three flags false.
        switch (id)
        {
            case 0:
                medic = true;
                break;
            case 1:
                force = true;
                break;
            case 2:
                specop = true;
                break;
            default:
                break;
        }
    }

    public void OnGameTypeChanged(bool state)
    {
        hardcore = state;
    }
}
