/*
 * Controls one placed room: which prop bundle shows, whether its lights are on, and which wall
 * materials replace the default one.
 */
using UnityEngine;

public class RandomRoomScript : MonoBehaviour
{
    [SerializeField] private GameObject[] bundles;
    public MeshCollider roomCollider;

    /// <summary>
    /// GetComponentsInChildren skips inactive objects, so lights switched off earlier are not found
    /// by a later call.
    /// </summary>
    public void SwitchLights (bool change)
    {
        foreach (Light light in GetComponentsInChildren<Light>())
        {
            light.gameObject.SetActive(change);
        }
    }

    public void ChangeBundle (int change)
    {
        // A value of -1 leaves the bundles as they are. Otherwise all bundles are hidden and the
        // index wraps, so 57 with 4 bundles shows bundles[1].
        if (change != -1 && bundles.Length > 0)
        {
            foreach (GameObject bundle in bundles)
            {
                bundle.SetActive(false);
            }
            bundles[(int)Mathf.Repeat(change, bundles.Length)].SetActive(true);
        }
    }

    public void PlaceRandomProps ()
    {
        // Does nothing until a generator holds inst. Each material matching defMaterial's main
        // texture takes one GetGenInt draw, and renderer.materials gives this renderer its own
        // copies.
        if (RandomRoomGenerationScript.inst == null)
        {
            return;
        }
        RandomRoomGenerationScript GenScript = RandomRoomGenerationScript.inst;

        if (GenScript.wallMats.Length != 0)
        {
            foreach (MeshRenderer rend in GetComponentsInChildren<MeshRenderer>())
            {
                if (rend.materials.Length > 0)
                {
                    for (int i = 0; i < rend.materials.Length; i++)
                    {
                        if (rend.materials[i].GetTexture("_MainTex") == GenScript.defMaterial.GetTexture("_MainTex"))
                        {
                            rend.materials[i].CopyPropertiesFromMaterial(GenScript.wallMats[GenScript.GetGenInt(GenScript.wallMats.Length)]);
                            Debug.Log("WALLS REPLACED!!");
                        }
                    }
                }
            }
        }
    }
}
