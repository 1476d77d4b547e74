/*
 * Refills the siphonophore's inventory with random unowned zooids each time an area loads, keeping
 * the same number of entries. It listens only while enabled, and it leaves the inventory alone in
 * environment 0 and in area 0 of environment 1.
 */
using UnityEngine;

public class InventoryScrambler : MonoBehaviour
{
	private void Start()
	{
		this.siphonophore = base.GetComponent<Siphonophore>();
		this.inventory = this.siphonophore.GetInventory();
	}

	private void OnEnable()
	{
		GameSceneManager.onAreaLoaded += this.ScrambleInventory;
	}

	private void OnDisable()
	{
		GameSceneManager.onAreaLoaded -= this.ScrambleInventory;
	}

	private void ScrambleInventory(int environment, int level, int area)
	{
		if (environment == 0)
		{
			return;
		}
		if (environment == 1 && area == 0)
		{
			return;
		}
		// The count is read before clearing so that the refill restores as many entries as there
		// were.
		int count = this.inventory.availableZooids.Count;
		this.inventory.availableZooids.Clear();
		for (int i = 0; i < count; i++)
		{
			this.inventory.AddZoidToInventory(ZooidRoster.GetRandomUnownedZooid(this.inventory));
		}
	}

	private Siphonophore siphonophore;

	private Inventory inventory;
}
