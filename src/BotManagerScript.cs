/*
 * Spawns networked bot prefabs at random "InGameSpawn" tagged points. Each collected document
 * raises difficulty and spawns a bot at once, and each reported death schedules a respawn that
 * comes sooner as difficulty grows.
 */
using Mirror;
using UnityEngine;
using System.Collections;

public class BotManagerScript : NetworkBehaviour
{
    [SerializeField]
    GameObject[] bots;

    int difficulty = 1;

    IEnumerator RespawnBot()
    {
        // Integer division: difficulty 1 waits 60 s, 2 waits 30 s and 7 waits 8 s.
        yield return new WaitForSeconds(60/difficulty);
        SpawnBot();
    }

    public void BotDied()
    {
        StartCoroutine(RespawnBot());
    }
    void SpawnBot()
    {
        GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("InGameSpawn");
        GameObject chosenPos = spawnPoints[Random.Range(0, spawnPoints.Length)];
        NetworkServer.Spawn(Instantiate(bots[Random.Range(0, bots.Length)], chosenPos.transform.position, Quaternion.Euler(0, Random.Range(0, 359), 0)));
    }

    public void OnDocumentsAdd()
    {
        difficulty++;
        SpawnBot();
    }
}
