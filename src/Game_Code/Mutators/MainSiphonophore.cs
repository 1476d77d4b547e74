/*
 * Designates one Siphonophore as the game's single main colony and publishes it through the static
 * Instance property and the onMainSiphonophoreChanged event. OnEnable claims the slot and
 * announces it, and OnDisable releases it and announces null. While enabled, Update feeds a
 * smoothed centre and radius of that colony to shaders. Every structure change re-checks the
 * one-of-each-breed achievement, and death triggers analytics and save deletion.
 */
using UnityEngine;

public class MainSiphonophore : MonoBehaviour
{
	private Siphonophore siphonophore;

	private Vector3 shaderPlayerPosition;
	private Vector3 shaderPlayerPositionChangeVelocity;
	private float shaderPlayerRadius;

	public static Siphonophore Instance { get; private set; }
	public static event MainSiphonophoreChangedDelegate onMainSiphonophoreChanged;
	public delegate void MainSiphonophoreChangedDelegate(Siphonophore siphonophore);

	public void GetScoreReport()
	{
	}

	void Start()
	{
		// The handlers run in the order they are added: the score report, then analytics, then
		// deleting the save.
		siphonophore.onDeath += GetScoreReport;
		siphonophore.onDeath += () => { DeathAnalytics.OnSiphoDie(siphonophore); };
		siphonophore.onDeath += GameSave.DeleteSave;
	}

	void OnEnable()
	{
		siphonophore = GetComponent<Siphonophore>();

		// The first colony enabled takes the slot; a later one logs a message and disables this
		// component rather than replacing it.
		if(Instance == null)
		{
			Instance = siphonophore;
			if(onMainSiphonophoreChanged != null)
			{
				onMainSiphonophoreChanged(Instance);
			}
		}
		else if(Instance != siphonophore)
		{
			Debug.Log("More than one Main siphonophore found!", this);
			this.enabled = false;
		}
		GetComponent<Deformable>().parameters.quadraticMatch = true;
		siphonophore.onStructureChanged += CheckForOneOfEachBreedAchievement;
	}

	void OnDisable()
	{
		if(siphonophore != null)
		{
			siphonophore.onStructureChanged -= CheckForOneOfEachBreedAchievement;
		}
		// The slot is cleared only by the colony that holds it, and listeners are then told the
		// main colony is null.
		if(Instance == siphonophore)
		{
			Instance = null;
			if(onMainSiphonophoreChanged != null)
			{
				onMainSiphonophoreChanged(Instance);
			}
		}
	}

	void Update()
	{
		// SmoothDamp with a 0.5 second smoothing time makes the shader position trail the centre
		// of mass instead of snapping to it.
		shaderPlayerPosition = Vector3.SmoothDamp(shaderPlayerPosition, Instance.CenterOfMass, ref shaderPlayerPositionChangeVelocity, 0.5f);
		// The radius changes by at most Time.deltaTime per frame, so it follows at no more than
		// one unit per second.
		shaderPlayerRadius = Mathf.MoveTowards(shaderPlayerRadius, Instance.RadiusAroundCenterOfMass, Time.deltaTime);
		// The smoothed radius travels in the w component of the global shader vector.
		Shader.SetGlobalVector("_PlayerPosition", new Vector4(shaderPlayerPosition.x, shaderPlayerPosition.y, shaderPlayerPosition.z, shaderPlayerRadius));
	}

	void CheckForOneOfEachBreedAchievement()
	{
		bool foundAlien = false;
		bool foundSea = false;
		bool foundInsect = false;
		bool foundBone = false;
		// All four breeds must appear somewhere among the current zooids; the count of each one
		// does not matter.
		foreach(var zooid in siphonophore.zooids)
		{
			switch(zooid.info.Breed)
			{
				case ZooidInfo.ZooidBreed.Alien:
					foundAlien = true;
					break;
				case ZooidInfo.ZooidBreed.Bone:
					foundBone = true;
					break;
				case ZooidInfo.ZooidBreed.Bug:
					foundInsect = true;
					break;
				case ZooidInfo.ZooidBreed.Sea:
					foundSea = true;
					break;
			}
		}
		if(foundAlien && foundSea && foundInsect && foundBone)
		{
			LongtermProgress.UnlockAchievement(LongtermProgress.AchievementID.ACH_ONE_OF_EACH_BREED);
		}
	}


	public static void GrowFromBlueprint(SiphonophoreBlueprint blueprint)
	{
		Growth growth = Instance.GetComponent<Growth>();
		// Growing the whole blueprint is done with unlimited nutrition, and the previous flag
		// value is put back afterwards.
		bool wasUnlimited = Instance.debugUnlimitedNutrition;
		Instance.debugUnlimitedNutrition = true;
		growth.Blueprint = blueprint;
		growth.GrowWholeBlueprint();
		Instance.debugUnlimitedNutrition = wasUnlimited;
	}
}
