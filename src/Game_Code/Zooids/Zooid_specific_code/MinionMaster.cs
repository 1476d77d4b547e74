/*
 * Tracks the siphonophores serving this colony as minions: it raises onMinionAdded before storing
 * each one, and removes each minion when its onDeath fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MinionMaster : MonoBehaviour
{
	Siphonophore siphonophore;
	List<Siphonophore> minions = new List<Siphonophore>();
	public int MinionCount {
		get { return minions.Count; }
	}

	public event Action<Siphonophore> onMinionAdded;

	void Awake()
	{
		siphonophore = GetComponent<Siphonophore>();
	}

	public void AddMinion(Siphonophore minionSiphonophore)
	{
		if(onMinionAdded != null)
		{
			onMinionAdded(minionSiphonophore);
		}
		minions.Add(minionSiphonophore);
		// The lambda captures the minion, so the death handler removes the right entry from the
		// list.
		minionSiphonophore.onDeath += () =>
		{
			RemoveMinion(minionSiphonophore);
		};
	}

	void RemoveMinion(Siphonophore minionSiphonophore)
	{
		minions.Remove(minionSiphonophore);
	}
}
