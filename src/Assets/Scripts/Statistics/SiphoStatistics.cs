using UnityEngine;

[System.Serializable]
public class SiphoStatistics {
	//-------Killed, Lifetime, Score
	public int KilledZooids;
	public int KilledSiphos;
	public int Lifetime;
	public int NutritionCollected;     // times we successfully ate fish | counter on the footer
	public int ZooidDeaths; 	//zooids that burst | STAT 1 AMOUNT OF BURSTS
	// seperate categories of total health because one increments in value, and the other doesnt
	public int TotalHealth;

	[SerializeField] private int currentMaxHealth;
	[SerializeField] private int totalMaxHealthHistorical;
	public int MaxTotalHealth {
		get { return currentMaxHealth; }
		set {
			currentMaxHealth = value;
			totalMaxHealthHistorical = Mathf.Max(currentMaxHealth, totalMaxHealthHistorical);
		}
	}
	public int MaxTotalHealthHistorical {
		get { return totalMaxHealthHistorical; }
	}

	public int Wealth;
	public int MaxWealth;
	public float RelativeWealth { // STAT 7 HEALTH METER
		get { return Wealth / (float)MaxWealth; }
	}


	public SiphoStatistics CreateClone () {
		return MemberwiseClone() as SiphoStatistics;
	}
}
