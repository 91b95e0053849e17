/*
 * Plays the ending cutscene as a chain of timed steps. Start schedules the light, then the camera
 * and avatars, and on a separate timer the explosion, which schedules the tower particles and the
 * win screen. Update spins the plane, lets the player aim the camera within clamped angles with a
 * fading shake, plays sounds on input, and moves the spawned avatars to the despawn point. The
 * spawn coroutine fills the avatar list, and Update removes and destroys each avatar when it
 * arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndingSceneManager : MonoBehaviour
{
    [SerializeField] Transform planeAnchor;
    [SerializeField] Transform camAnchor;
    [SerializeField] GameObject mainCam;
    [SerializeField] GameObject light;

    Vector3 curCamRot;

    [SerializeField] float rotationSpeed = 1f;
    [SerializeField] float camRotHorClamp = 15f;
    [SerializeField] float camRotVerClamp = 45f;

    [SerializeField] Animator ceaseFireAnim;
    [SerializeField] Animator radioTowerAnim;
    [SerializeField] GameObject radioTowerFallParticles;

    [SerializeField] GameObject Hint;


    List<GameObject> virtualPlayers = new List<GameObject>();
    [SerializeField] GameObject playerPrefab;
    [SerializeField] Transform spawnPoint;
    [SerializeField] Transform despawnPoint;

    [SerializeField] float[] spawnInterspaces;

    
    /// <summary>
    /// Spawns one avatar per alive player and waits spawnInterspaces[i] after each one, so that
    /// array needs at least as many entries as there are alive players.
    /// </summary>
    IEnumerator playerSpawnCoroutine()
    {
        int alivePlayersCount = NetworkedGameManagerScript._instance.GetAlivePlayers().Length;
        
        for(int i = 0; i < alivePlayersCount; i++)
        {
            // Integer Random.Range excludes its maximum, so each horizontal offset is -2, -1, 0 or
            // 1.
            GameObject tempPlayer = Instantiate(playerPrefab, spawnPoint.position + new Vector3(Random.Range(-2, 2), 0, Random.Range(-2,2)), Quaternion.identity);
            virtualPlayers.Add(tempPlayer);
            yield return new WaitForSeconds(spawnInterspaces[i]);
        }
        
        yield return null;
    }

    [SerializeField] AudioSource source;
    [SerializeField] AudioClip[] clipArray;

    private void Start()
    {
        // All cameras are switched off first and mainCam is re-enabled afterwards, so mainCam ends
        // up as the only active camera.
        foreach(Camera c in FindObjectsOfType<Camera>())
        {
            c.gameObject.SetActive(false);
        }

        mainCam.gameObject.SetActive(true);
        GameCanvasScript._instance.SwitchSpectatorText(false);
        // Invoke finds these methods by name, so renaming them breaks the timeline. Counting from
        // scene start, the light comes on at 3 s, the camera and avatars at 5 s, and the explosion
        // at 44 s.
        Invoke("StartLight", 3f);
        Invoke("EnvelopeExplosion", 44f);
    }

    [SerializeField] GameObject envelopeExplode;

    void EnvelopeExplosion()
    {
        envelopeExplode.SetActive(true);
        radioTowerAnim.SetTrigger("fall");
        // Update reduces the shake by 2 per second, so a value of 3 lasts about 1.5 s. The
        // particles follow at 48.5 s and the win screen at 51 s after scene start.
        shakeMultiplier = 3f;
        Invoke("TowerParticles", 4.5f);
        Invoke("EndPlaneScene", 7f);
    }

    void TowerParticles()
    {
        radioTowerFallParticles.SetActive(true);
    }

    void EndPlaneScene()
    {
        NetworkedGameManagerScript._instance.CallRpcShowWinScreen(0);
    }

    void StartLight()
    {
        light.SetActive(true);
        Invoke("StartCameraAndPlayers", 2f);
    }

    [SerializeField] float VP_speedMp;

    void StartCameraAndPlayers()
    {
        camAnchor.gameObject.SetActive(true);
        StartCoroutine(playerSpawnCoroutine());
        source.PlayOneShot(clipArray[0]);
    }

    Vector3 shakeVector;
    float shakeMultiplier = 0;
    void Update()
    {
        planeAnchor.rotation *= Quaternion.Euler(0, 1f * Time.deltaTime * rotationSpeed, 0);


        curCamRot.x = Mathf.Clamp(curCamRot.x - Input.GetAxis("Vertical") * Time.deltaTime,-camRotHorClamp, camRotHorClamp);
        curCamRot.y = Mathf.Clamp(curCamRot.y + Input.GetAxis("Horizontal") * Time.deltaTime,-camRotVerClamp, camRotVerClamp);
        camAnchor.localRotation = Quaternion.Euler(curCamRot + shakeVector * shakeMultiplier);

        if(shakeMultiplier > 0)
            shakeMultiplier -= Time.deltaTime * 2f;

        // Easing toward a new random point each frame makes the shake drift smoothly instead of
        // jumping.
        shakeVector = Vector3.Lerp(shakeVector, Random.insideUnitSphere, Time.deltaTime * 2);

        if (Input.GetMouseButtonDown(0))
        {
            ceaseFireAnim.SetTrigger("fire");
            // Clip 0 plays when the camera starts, 1 on key press, 2 on key release and 3 on
            // click, so clipArray needs four entries.
            source.PlayOneShot(clipArray[3]);
        }

        if(Input.GetButtonDown("Vertical") || Input.GetButtonDown("Horizontal"))
            source.PlayOneShot(clipArray[1]);

        if(Input.GetButtonUp("Vertical") || Input.GetButtonUp("Horizontal"))
            source.PlayOneShot(clipArray[2]);


        // Looping over a copy lets avatars be removed from the list inside the loop.
        foreach(GameObject avatar in virtualPlayers.ToArray())
        {
            endingScenePlayerAvatar scr = avatar.GetComponent<endingScenePlayerAvatar>();
            avatar.transform.position += (despawnPoint.position - avatar.transform.position).normalized * Time.deltaTime * VP_speedMp * scr.localSpeedMultiplier;

            // A squared distance under 1 means the avatar is within one unit of the despawn point.
            if((despawnPoint.position - avatar.transform.position).sqrMagnitude < 1f)
            {
                virtualPlayers.Remove(avatar);
                Destroy(avatar);
            }       
        }
    }
}
