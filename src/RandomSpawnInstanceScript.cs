using UnityEngine;

/// <summary>
/// Empty component. It does nothing at runtime.
/// </summary>
public class RandomSpawnInstanceScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
