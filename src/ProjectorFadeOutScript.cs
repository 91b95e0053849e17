/*
 * Shrinks a projector's far clip plane by 1.8 units per second and destroys the object five
 * seconds after it starts.
 */
using UnityEngine;

public class ProjectorFadeOutScript : MonoBehaviour
{
    private Projector projComp;
    private float lifeTime;
    // Start is called before the first frame update
    void Start()
    {
        projComp = GetComponent<Projector>();
        Destroy(this.gameObject, 5);
    }

    // Update is called once per frame
    void Update()
    {
        projComp.farClipPlane -= Time.deltaTime * 1.8f;
    }
}
