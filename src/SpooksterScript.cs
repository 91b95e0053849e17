/*
 * Spawns a face at a random spawn point that keeps turning toward the player it was parented to.
 * It fades while that player looks at it and jumps elsewhere once fully faded or when the player
 * comes within 12 units. Start captures the player and then unparents. Update drains energy and
 * ties the material's alpha and glow to it. ChangePos picks a new spot and face and refills energy
 * to 1.
 */
using UnityEngine;

public class SpooksterScript : MonoBehaviour
{
    [SerializeField]
    Texture[] possibleFaces;

    [SerializeField]
    PlayerScript player;

    float energy;
    void Start()
    {
        // The parent lookup must come before unparenting, because afterwards GetComponentInParent
        // could no longer find the player.
        player = GetComponentInParent<PlayerScript>();
        transform.parent = null;
        ChangePos();
    }

    void Update()
    {
        if (player == null)
        {
            // Once the player is gone the face has nothing to track, so it removes itself.
            Destroy(gameObject);
            return;
        }
        if (energy > 0)
        {
            // Energy drains only while the direction to this object is within 50 degrees of the
            // camera's forward. At 2.5 per second, a full charge of 1 lasts 0.4 seconds of
            // looking.
            if (Vector3.Angle(player.freelookscr.transform.forward, transform.position - player.freelookscr.transform.position) < 50)
            {
                energy -= Time.deltaTime * 2.5f;
            }
        }
        else
        {
            ChangePos();
        }
        // Alpha and emission both follow energy, so the face dims as it drains and vanishes at 0.
        GetComponentInChildren<MeshRenderer>().material.SetColor("_Color", new Color(1, 1, 1, energy));
        GetComponentInChildren<MeshRenderer>().material.SetColor("_EmissionColor", new Color(energy, energy, energy));

        if (Vector3.Distance(transform.position, player.transform.position) < 12)
        {
            ChangePos();
        }
        transform.LookAt(player.transform.position);
    }

    void ChangePos()
    {
        GameObject[] posMarkers = GameObject.FindGameObjectsWithTag("InGameSpawn");
        if (posMarkers.Length > 0)
        {
            transform.position = posMarkers[Random.Range(0, posMarkers.Length)].transform.position;
        }
        else
        {
            // Without any spawn markers the face is parked 500 units below the origin.
            transform.position = Vector3.down * 500;
        }
        // The same random texture goes into both the main and the emission slot, so the glow
        // matches the visible face.
        int faceIndex = Random.Range(0, possibleFaces.Length);
        GetComponentInChildren<MeshRenderer>().material.SetTexture("_MainTex", possibleFaces[faceIndex]);
        GetComponentInChildren<MeshRenderer>().material.SetTexture("_EmissionMap", possibleFaces[faceIndex]);

        energy = 1;
    }
}
