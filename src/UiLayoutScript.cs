/*
 * Shows one layout by first hiding all listed layouts and then enabling the given one.
 */
using UnityEngine;

public class UiLayoutScript : MonoBehaviour
{
    [SerializeField]
    GameObject[] layouts;

    public void ChangeLayout(GameObject layout_p)
    {
        foreach(GameObject layout in layouts)
        {
            // Hiding all layouts first means the chosen layout ends up active even when it is in
            // the list.
            layout.SetActive(false);
        }
        layout_p.SetActive(true);
    }
}
