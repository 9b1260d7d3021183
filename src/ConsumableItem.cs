/*
 * Store item that grants up to two consumable kinds and counts, and whose Awake flags it as
 * consumable.
 */
using UnityEngine;

public class ConsumableItem : StoreItem 
{

	public InventoryManager.ComsumableType consumableType;
	public InventoryManager.ComsumableType consumableType2;
	public int numberOfConsumables;
	public int numberOfConsumables2;

	void Awake()
	{
		this.isConsumable 	= true;
	}
}
