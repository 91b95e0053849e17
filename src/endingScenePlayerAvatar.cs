/*
 * Gives each ending-scene avatar a random speed factor from 0.9 to 1.2 and passes it to its
 * animator.
 */
using UnityEngine;

public class endingScenePlayerAvatar : MonoBehaviour
{
    [SerializeField] Animator anim;

    public float localSpeedMultiplier = 1f;

    void Start()
    {
        localSpeedMultiplier = Random.Range(0.9f, 1.2f);
        anim.SetFloat("speed", localSpeedMultiplier);
    }

    void Update()
    {
        
    }
}
