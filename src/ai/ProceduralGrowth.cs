/*
 * Grows a body outward in two mirrored branches, one step per call. ProceduralGrowth builds an
 * upper and a lower branch that start 4 units above and below the transform origin, and each
 * GrowStep call advances both. Each branch chains structure zooids one collider diameter apart
 * along a wavy path. It adds combat and utility zooids to the sides at fixed index patterns, with
 * prefabs picked at random from the inventory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class ProceduralGrowth
{
	private Siphonophore sipho;
	private List<ProceduralGrowthBranch> branches = new List<ProceduralGrowthBranch>();

	public ProceduralGrowth(Siphonophore sipho)
	{
		this.sipho = sipho;

		// A 30-degree sine wave plus a bend from integer division: (x + 6) / 15 is 0 for x up to 8
		// and 1 for 9 to 23, so the path turns 45 degrees further at index 9. The two functions
		// are exact negatives, so the branches mirror each other.
		Func<int, float> upperDirectionFunction = (int x) => Mathf.Sin(x * 0.8f + Mathf.PI) * 30 - 45 * ((x + 6) / 15);
		Func<int, float> lowerDirectionFunction = (int x) => Mathf.Sin(x * 0.8f) * 30 + 45 * ((x + 6) / 15);

		branches.Add(new ProceduralGrowthBranch(sipho, Vector2.up * 4, 90, upperDirectionFunction, 80));
		branches.Add(new ProceduralGrowthBranch(sipho, Vector2.down * 4, -90, lowerDirectionFunction, 80));

		// Reserves room for 300 more entries in both lists, so adding up to that many does not
		// reallocate them.
		sipho.zooids.Capacity += 300;
		sipho.growth.Blueprint.entries.Capacity += 300;
	}

	public void GrowStep()
	{
		foreach (ProceduralGrowthBranch branch in branches) {
			branch.GrowStep();
		}
	}
}

internal class ProceduralGrowthBranch
{
	private float startDirection;
	private Vector2 startPosition;
	private Growth growth;
	private Func<int, float> directionFunction;
	/// <summary>
	/// Holds the structure zooids this branch grew, in order; dead or destroyed ones are pruned
	/// from the end in GrowStep.
	/// </summary>
	private List<Zooid> grownZooids = new List<Zooid>();
	private int zooidLimit;
	private Inventory inventory;
	private Siphonophore sipho;

	public ProceduralGrowthBranch(Siphonophore sipho, Vector2 startPosition, float startDirection, Func<int, float> directionFunction, int zooidLimit)
	{
		this.sipho = sipho;
		this.startDirection = startDirection;
		this.startPosition = startPosition;
		this.zooidLimit = zooidLimit;
		this.directionFunction = directionFunction;

		inventory = sipho.GetInventory();
		growth = sipho.growth;
	}

	public void GrowStep()
	{
		Zooid lastZooid = null;
		int zooidIndex = grownZooids.Count;
		// Drops dead or destroyed zooids from the end until a live one is found. zooidIndex ends
		// at that zooid's index, or at 0 when the list empties.
		while (lastZooid == null && zooidIndex > 0) {
			lastZooid = grownZooids[--zooidIndex];
			if (lastZooid == null || !lastZooid.Alive) {
				grownZooids.RemoveAt(zooidIndex);
				lastZooid = null;
				continue;
			}
		}

		// The limit counts only surviving structure zooids, so losses let the branch grow again.
		if (grownZooids.Count >= zooidLimit)
			return;

		Vector2 prevPos = lastZooid != null ? lastZooid.rig.position : sipho.transform.TransformPoint(startPosition);
		float direction = sipho.Rotation + startDirection;

		float deltaDirection = directionFunction(zooidIndex);
		Vector2 toDirection = Math2D.AngleToVector(direction + deltaDirection);
		// The step is one collider diameter; with no prior zooid it is 0, so the first zooid grows
		// at the start point itself.
		float step = lastZooid != null ? GrowthUtils.CircleColliderRadius(lastZooid.CircleCollider) * 2 : 0;
		Vector2 newPosition = prevPos + toDirection * step;

		// grow structure zooid
		Zooid zooidPrefab = GetZooidPrefab(ZooidType.Structure);
		Zooid grownZooid = growth.GrowPrefab(zooidPrefab, newPosition, UnityEngine.Random.value * 360);
		if (grownZooid != null) {
			grownZooids.Add(grownZooid);
		}

		// grow combat zooids
		if ((zooidIndex + 2) % 3 == 0) {
			Zooid combatZooidPrefab = GetZooidPrefab(ZooidType.Combat);
			Vector2 combatPosition = prevPos + Math2D.AngleToVector(direction + deltaDirection - 90) * step;
			DebugUtils.DrawCircle(combatPosition, 1, Color.red, 0.2f);
			growth.GrowPrefab(combatZooidPrefab, combatPosition);
		}
		if ((zooidIndex + 3) % 5 == 0) {
			Zooid combatZooidPrefab = GetZooidPrefab(ZooidType.Combat);
			Vector2 combatPosition = prevPos + Math2D.AngleToVector(direction + deltaDirection + 90) * step;
			DebugUtils.DrawCircle(combatPosition, 1, Color.red, 0.2f);
			growth.GrowPrefab(combatZooidPrefab, combatPosition);
		}

		if ((zooidIndex + 1) % 4 == 0) {
			Zooid supportZooidPrefab = GetZooidPrefab(ZooidType.Utility);
			Vector2 neuronPosition = prevPos + Math2D.AngleToVector(direction + deltaDirection - 90) * step;
			DebugUtils.DrawCircle(neuronPosition, 1, Color.red, 0.2f);
			growth.GrowPrefab(supportZooidPrefab, neuronPosition);
		}

		DebugUtils.DrawCircle(newPosition, 1, Color.blue, 0.2f);
	}

	/// <summary>
	/// Returns a random prefab among the inventory's available zooids of that type, and expects at
	/// least one to exist.
	/// </summary>
	private Zooid GetZooidPrefab(ZooidType type)
	{
		var zooids = inventory.GetAvailableZooidsOfType(type);
		return zooids[UnityEngine.Random.Range(0, zooids.Count)];
	}
}
