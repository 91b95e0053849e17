/*
 * Gives the camera a slow drifting wobble. Two endless coroutines set new targets every 1 to 3
 * seconds: a random rotation with length up to 5 degrees, and a field of view within 4 of the
 * starting one. Update eases the camera toward both targets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuCinematiicCamScript : MonoBehaviour
{
    [SerializeField] Vector3 currentRot;
    [SerializeField] Vector3 MoveRot;
    Vector3 MoveRotVelocity;
    [SerializeField] float currentZoom;
    float defaultZoom;
    [SerializeField] float moveZoomSpeed = 1;
    Camera camComp;

    // Start is called before the first frame update
    void Start()
    {
        camComp = GetComponent<Camera>();
        // Stores the starting field of view as the center of the zoom range.
        defaultZoom = camComp.fieldOfView;
        StartCoroutine(CameraShake());
        StartCoroutine(CameraZoom());
    }

    IEnumerator CameraShake()
    {
        while(true)
        {
            MoveRot = Random.insideUnitSphere * 5f;
            // Integer Range(1, 4) excludes 4, so the wait is 1, 2 or 3 whole seconds.
            yield return new WaitForSeconds(Random.Range(1, 4));
        }
    }

    IEnumerator CameraZoom()
    {
        while (true)
        {
            // The float Range includes both ends, so with a starting view of 60 the target lies
            // between 56 and 64.
            currentZoom = Random.Range(defaultZoom - 4, defaultZoom + 4);
            yield return new WaitForSeconds(Random.Range(1, 4));
        }
    }

    // Update is called once per frame
    void Update()
    {
        // SmoothDamp with a 3-second smoothing time keeps the rotation lagging well behind each
        // new target.
        currentRot = Vector3.SmoothDamp(currentRot, MoveRot, ref MoveRotVelocity, 3f);
        transform.localRotation = Quaternion.Euler(currentRot);

        // SmoothStep with a small t moves only part of the way each frame, so the zoom eases in. A
        // larger moveZoomSpeed makes each step bigger.
        camComp.fieldOfView = Mathf.SmoothStep(camComp.fieldOfView, currentZoom, moveZoomSpeed * Time.deltaTime);
    }
}
