using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EndDoorScript : MonoBehaviour
{
    /// <summary>
    /// Holds each pairing in both directions, so either door finds its partner.
    /// </summary>
    public static Dictionary<EndDoorScript, EndDoorScript> endDoorDict = new Dictionary<EndDoorScript, EndDoorScript>();
    static int EndDoorsLinked = 0;

    void Start()
    {
        EndDoorScript[] finded = GameObject.FindObjectsOfType<EndDoorScript>();
        List<EndDoorScript> FindedList = new List<EndDoorScript>();
        FindedList.AddRange(finded);
        // Pairs only a door that no earlier Start paired, while at least two doors in the scene
        // remain unlinked.
        if (!endDoorDict.ContainsKey(this) && FindedList.Count - endDoorDict.Count >= 2)
        {
            for (int i = 0; i < endDoorDict.Keys.Count; i++)
            {
                FindedList.Remove(endDoorDict.Keys.ToArray()[i]);
            }
            for (int i = 0; i < endDoorDict.Values.Count; i++)
            {
                FindedList.Remove(endDoorDict.Values.ToArray()[i]);
            }
            // This door is taken out of the draw, whose int upper bound is exclusive, so every other
            // unpaired door can be chosen.
            FindedList.Remove(this);
            EndDoorScript partner = FindedList[Random.Range(0, FindedList.Count)];
            if (partner != this)
            {
                endDoorDict.Add(this, partner);
                endDoorDict.Add(partner, this);

            }
            EndDoorsLinked += 2;
        }
    }
}
