/*
 * Declares an empty component with no fields or behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;


public class InteractScript : MonoBehaviour
{
}
