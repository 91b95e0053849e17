/*
 * Component holding a path string, an integer id and a hint flag.
 */
using UnityEngine;

public class NoteInteractableScript : MonoBehaviour{
    public string path;
    public int id;
    public bool hint;
}
