/*
 * Gives configured buffs to a siphonophore's zooids: to those present at Awake, and to each zooid
 * added later through onZooidAdded while this component is enabled.
 */
using UnityEngine;

public class SiphonophoreAutoBuff : MonoBehaviour
{
	// When a zooid is added to the siphonophore, he gets any
	// buffs in this array
	public Buff[] autoBuffs;
	private Siphonophore siphonophore;

	private void Awake()
	{
		siphonophore = GetComponent<Siphonophore>();
		foreach (var zooid in siphonophore.zooids)
		{
			ApplyBuffs(zooid);
		}
	}

	private void OnEnable()
	{
		siphonophore.onZooidAdded += ApplyBuffs;
	}

	private void OnDisable()
	{
		siphonophore.onZooidAdded -= ApplyBuffs;
	}

	private void ApplyBuffs(Zooid zooid)
	{
		foreach (var auto in autoBuffs)
		{
			// A buff with no listed types goes to every zooid. Otherwise it goes only to zooids of
			// a listed type, once for each matching entry.
			if (auto.affectedZooidTypes.Length == 0)
			{
				zooid.BuffManager.AddBuff(auto);
			}
			else
			{
				foreach (var type in auto.affectedZooidTypes)
				{
					if (zooid.zooidType == type)
					{
						zooid.BuffManager.AddBuff(auto);
					}
				}
			}
		}
	}
}
