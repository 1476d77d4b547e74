/*
 * Records a siphonophore's zooids as serializable entries holding ID, type, position and angle
 * relative to the siphonophore, and neighbour indices. Total value, bounding radius and per-breed
 * counts are computed lazily from the entries and cached. Every change to the entries resets the
 * caches to -1 or null, so the next read recomputes them. Zooid data is looked up through
 * ZooidRoster by ID.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class SiphonophoreBlueprint
{
	public List<BlueprintEntry> entries = new List<BlueprintEntry>();

	private Dictionary<ZooidInfo.ZooidBreed, int> countsPerBreed;
	private int cachedValue = -1;
	private float cachedRadius = -1f;

	public int Value
	{
		get
		{
			// -1 marks a value as not computed, because any real total is 0 or more.
			if (cachedValue > -1)
			{
				return cachedValue;
			}
			UpdateStatistics();
			return cachedValue;
		}
	}

	public float Radius
	{
		get
		{
			if (cachedRadius > -1)
			{
				return cachedRadius;
			}
			cachedRadius = CalculateBlueprintRadius();

			return cachedRadius;
		}
	}

	public Dictionary<ZooidInfo.ZooidBreed, int> CountsPerBreed
	{
		get
		{
			if (countsPerBreed == null)
			{
				UpdateStatistics();
			}
			return countsPerBreed;
		}
	}

	public void UpdateBlueprint(Siphonophore siphonophore)
	{
		entries.Clear();

		List<Zooid> zooids = siphonophore.zooids;
		cachedValue = -1;
		cachedRadius = -1f;
		countsPerBreed = null;
		if (zooids.Count == 0)
		{
			return;
		}

		for (int i = 0; i < zooids.Count; i++)
		{
			AddZooid(zooids[i]);
		}
	}

	public void AddZooid(Zooid zooid)
	{
		var siphonophore = zooid.Siphonophore;
		var siphoZooids = siphonophore.zooids;
		// Storing position and angle relative to the siphonophore lets the layout be rebuilt at
		// any place and heading. Repeat keeps the angle in [0, 360), so -30 becomes 330.
		var pos = siphonophore.transform.InverseTransformPoint(zooid.transform.position);
		var entry = new BlueprintEntry()
		{
			id = zooid.info.ID,
			type = zooid.zooidType,
			position = pos,
			angle = Mathf.Repeat(zooid.rig.rotation - siphonophore.Rotation, 360f),
			neighbors = new List<int>(),
		};

		foreach (var neighbor in zooid.neighbors)
		{
			// Neighbours are stored as Zooid.Index values, which the siphonophore keeps in step
			// with its zooid list order.
			entry.neighbors.Add(neighbor.Index);
		}

		entries.Add(entry);

		cachedValue = -1;
		cachedRadius = -1f;
		countsPerBreed = null;
	}

	private void UpdateStatistics()
	{
		cachedValue = 0;
		Dictionary<Zooid, int> currentZooidCounts = new Dictionary<Zooid, int>();
		countsPerBreed = new Dictionary<ZooidInfo.ZooidBreed, int>();

		foreach (var entry in entries)
		{
			// Head entries are skipped, so they count toward neither the value nor the breed
			// counts.
			if (entry.type == ZooidType.Head)
			{
				continue;
			}

			var zooid = ZooidRoster.GetZooidFromID(entry.id);

			if (!currentZooidCounts.ContainsKey(zooid))
			{
				currentZooidCounts[zooid] = 0;
			}
			// count is how many of the same zooid came before, so the first of a kind is priced
			// with count 0 and later repeats cost more.
			cachedValue += GetZooidFullCost(zooid, currentZooidCounts[zooid]);
			currentZooidCounts[zooid]++;

			var breed = zooid.info.Breed;
			if (!countsPerBreed.ContainsKey(breed))
			{
				countsPerBreed[breed] = 0;
			}
			countsPerBreed[breed]++;
		}
	}

	public int GetZooidFullCost(Zooid zooid, int count)
	{
		// With a threshold of 2 and an increase of 0.5, count 4 gives 1 + 2 * 0.5 = 2, doubling
		// the cost. Counts at or below the threshold keep the multiplier at 1.
		float mult = 1f + Mathf.Max(0, (count - GameParameters.Instance.zooidCostMinZooidCountBeforeRising)) * GameParameters.Instance.zooidCostIncreasePerZooid;
		return Mathf.FloorToInt(zooid.info.Cost * mult);
	}

	private float CalculateBlueprintRadius()
	{
		// Starts at 0.25 (radius 0.5) as a minimum. Each entry raises it to the square of its
		// distance from the origin plus its collider radius.
		float newRadiusSqr = 0.25f;

		foreach (var entry in entries)
		{
			var zooid = ZooidRoster.GetZooidFromID(entry.id);
			newRadiusSqr = Mathf.Max(newRadiusSqr,
				Mathf.Pow(entry.position.magnitude + zooid.CircleCollider.radius, 2));
		}

		return Mathf.Sqrt(newRadiusSqr);
	}

	public SiphonophoreBlueprint Clone()
	{
		var clone = MemberwiseClone() as SiphonophoreBlueprint;
		// The list is copied so that adding entries to the clone leaves the original's list alone.
		// The cached values and the per-breed dictionary reference carry over as they are.
		clone.entries = new List<BlueprintEntry>(entries);

		return clone;
	}
}
