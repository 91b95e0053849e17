using UnityEngine;

/// <summary>
/// Empty behaviour with no Start or Update logic; attaching it has no effect.
/// </summary>
public class NetworkHudManagerControlScript : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
