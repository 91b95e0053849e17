/*
 * Defines an editor-creatable item asset pairing a name and prefab with animation and item
 * categories.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "InventoryItem")]
public class InventoryItem : ScriptableObject
{
	public string ItemName;
    public GameObject itemPrefab;
	public enum AnimType
	{
		Hold,
		Embrace,
		PointTwoHands,
		PointOneHand
	};
	public enum ItemType
	{
		Key,
		RangeWeapon,
		Medical,
		Unusable
	};
	public AnimType ItemAnimType;
	public ItemType TypeOfItem;
	/// <summary>
	/// Defaults to true for newly created item assets.
	/// </summary>
	public bool isDroppable = true;
}
