/*
 * Plays the audio clip at index type through the menu canvas, if one exists, and through the game
 * canvas singleton, if set. Both may fire.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiButtonScript : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] clips;
    public void ButtonMouseInteract(int type)
    {
        FindObjectOfType<MenuCanvasScript>()?.UiButtonInteracted(clips[type]);
        if(GameCanvasScript._instance != null)
        {
            GameCanvasScript._instance.UiButtonInteracted(clips[type]);
        }
    }

}
