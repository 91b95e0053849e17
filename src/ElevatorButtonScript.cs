/*
 * Updates one floor's outer elevator doors and floor display whenever the elevator reports a new
 * floor.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElevatorButtonScript : MonoBehaviour
{
    public int currentFloor;
    public ElevatorScript elevator;
    [SerializeField]
    Animator doors;
    [SerializeField]
    Text elevatorFloorText;
    /// <summary>
    /// Opens the doors only when the car stands at currentFloor. The display shows Abs(floor - 1),
    /// so floor 3 shows 2 and floor 0 shows 1. The value -25, which ElevatorScript sends while
    /// travelling, shows M instead.
    /// </summary>
    public void ElevatorChangedPos(int elevatorFloor)
    {
        if (elevatorFloor == currentFloor)
        {
            doors.SetBool("opened", true);
        }
        else
        {
            doors.SetBool("opened", false);
        }
        if (elevatorFloor != -25)
        {
            elevatorFloorText.text = "" + Mathf.Abs(elevatorFloor - 1);
        }
        else
        {
            elevatorFloorText.text = "M";
        }
    }
}
