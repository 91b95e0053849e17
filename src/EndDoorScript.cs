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
        // Pairs only while at least two doors in the scene remain unlinked.
        if (FindedList.Count - endDoorDict.Count >= 2)
        {
            for (int i = 0; i < endDoorDict.Keys.Count; i++)
            {
                FindedList.Remove(endDoorDict.Keys.ToArray()[i]);
            }
            for (int i = 0; i < endDoorDict.Values.Count; i++)
            {
                FindedList.Remove(endDoorDict.Values.ToArray()[i]);
            }
            // The int upper bound is exclusive, so the last unpaired door is never chosen.
            EndDoorScript val = FindedList[Random.Range(0, FindedList.Count - 1)];
            // If the draw is this door nothing is linked, and a later door draws again.
            if (val != this)
            {
                endDoorDict.Add(this, val);
                endDoorDict.Add(val, this);

            }
            EndDoorsLinked += 2;
        }
    }
}
