/*
 * Receives a consumable's current count from InventoryManager on registration and on change.
 */
using UnityEngine;

public abstract class InventoryListener : MonoBehaviour
{
	public abstract void UpdateInventory(int count);
}
