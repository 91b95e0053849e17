/*
 * Each frame, keeps the camera 41.102 units above its parent player, looking straight down.
 */
using UnityEngine;

public class SeekerCameraScript : MonoBehaviour
{
    private void LateUpdate()
    {
        transform.position = (GetComponentInParent<PlayerScript>().transform.position) + Vector3.up * 41.102f;
        transform.rotation = Quaternion.Euler(90f, 0f, 0f);
    }
}
