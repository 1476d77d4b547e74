/*
 * Keeps a population of enemy siphonophores around the player. Start fills it up; then each
 * physics step refills destroyed slots, teleports enemies that drift too far to a new spot ahead
 * of the player, and tops up to targetEnemyCount. Spawn spots are checked with physics overlap
 * tests; a spawn into an occupied spot fails and is retried on a later step. When progress
 * completes, spawning stops, enemies focus on the other faction, and surplus enemies are destroyed
 * once far enough away.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    public int targetEnemyCount;
    public int maxEnemyCountAfterLevelEnd;
	public bool growInstantly;
    public int bonusNutrition;
    public EnemySettings enemySettings;
    public Enemy enemyPrefab;
    public Faction enemyFaction;

    [SerializeField] private bool scaleBlueprintWithPlayersWealth;
    [FloatMinMaxSlider(0, 2, false)]
    public FloatMinMax blueprintValueRange = new FloatMinMax(0, 2);

    [SerializeField] private List<SiphonophoreBlueprintAsset> blueprints;

    public float maxDistance = 60.0f;
    public float spawnDistanceFromPlayer = 30.0f;
    public float spawnAreaRadius = 15.0f;
    public float spawnDistanceFromOtherSiphos = 10.0f;

    /// <summary>
    /// Slots can hold destroyed enemies, which compare equal to null, until UpdateSpawns refills
    /// them. Index 0 is the enemy MoveFirstEnemyNextToPlayer uses.
    /// </summary>
    private List<Enemy> spawnedEnemies = new List<Enemy>();

    /// <summary>
    /// Chosen ahead of spawning, so a failed spawn retries the same blueprint.
    /// </summary>
    private SiphonophoreBlueprintAsset nextBlueprint;
    private bool spawnEnemies = true;

	private bool startedSpawningEnemies = false;
	public bool moveFirstEnemyToPlayer = false;
	private bool firstEnemyMovedNextToPlayer = false;

    private void OnEnable()
    {
        // Removed again in OnDisable, which also destroys every tracked enemy.
        ProgressManager.onProgressComplete += LevelEnded;
    }

    private void OnDisable()
    {
        DespawnAllEnemies();
        ProgressManager.onProgressComplete -= LevelEnded;
    }

    public void Start()
    {
        nextBlueprint = SelectBlueprint();
        // Start fills to maxEnemyCountAfterLevelEnd. Right after a save load it uses the smaller
        // of that and the saved count; for example, saved 3 with a cap of 5 spawns 3.
        int fillUpCount = maxEnemyCountAfterLevelEnd;
        //if a save was loaded that targeted more, let the count be updated by spawnManager
        if (GameSave.currentSave != null && GameSave.saveWasJustLoaded)
        {
            fillUpCount = Mathf.Min(GameSave.currentSave.currentEnemyCount, fillUpCount);
        }
        // Stops at the first failed spawn; the remaining slots are left to UpdateSpawns.
        while (spawnedEnemies.Count < fillUpCount)
        {
            Enemy spawnedEnemy = SpawnEnemy();
            if (spawnedEnemy == null)
            {
                break;
            }
            spawnedEnemies.Add(spawnedEnemy);
        }
    }

    public void FixedUpdate()
    {
        UpdateSpawns();
		// startedSpawningEnemies is set only once no spawner has chunks left to update. Until a
		// move succeeds, it is attempted every step.
		if(moveFirstEnemyToPlayer && startedSpawningEnemies && !firstEnemyMovedNextToPlayer){
			MoveFirstEnemyNextToPlayer();
		}
        if(!spawnEnemies)
            DespawnOffscreenEnemies();
    }

    private void LevelEnded()
    {
        spawnEnemies = false;
        // Stops all new spawns and switches the aggressiveness setting handed to spawned enemies.
        enemySettings.aggresivenessTowardsOtherBreed = EnemySettings.AggresivenessLevel.FocusOnOtherFactionAlways;
    }

    private void MoveFirstEnemyNextToPlayer(){
		if(spawnedEnemies.Count == 0)
			return;
		Enemy firstEnemy = spawnedEnemies[0];
		if(!firstEnemy){
			return;
		}
        Siphonophore firstEnemySipho = firstEnemy.Siphonophore;
        // Tries up to 10 random points within spawnAreaRadius of the player. Other siphonophores
        // are ignored in the test, so the enemy can land beside the player. If all 10 fail, the
        // next step tries again.
        int retryCount = 10;
        Siphonophore player = MainSiphonophore.Instance;
		while(retryCount-- > 0){
            Vector2 position = player.CenterOfMass + Random.insideUnitCircle * spawnAreaRadius;
            if (PositionFree(position, firstEnemySipho.RadiusAroundCenterOfMass, true)) {
                firstEnemySipho.TeleportTo(position);
				firstEnemyMovedNextToPlayer = true;
				DebugUtils.DrawCircle(position, firstEnemySipho.RadiusAroundCenterOfMass + 1, Color.blue, 0.2f);
                break;
            }
        }
    }

    private void UpdateSpawns()
    {
        Siphonophore player = MainSiphonophore.Instance;
        if (player == null)
        {
            return;
        }
        if (SpawnerManager.SpawnersHaveChunksToUpdate())
        {
            //wait for the world to expand before trying to spawn enemies, since the enemies might not fit into the parts of
            //the level that have been constructed but not loaded in
            return;
        }
		startedSpawningEnemies = true;
        transform.position = player.CenterOfMass;
        // Compares squared distances; for example, maxDistance 60 with a player radius of 5
        // teleports enemies at 65 units or more.
        float teleportDistanceSqr = Mathf.Pow(maxDistance + player.RadiusAroundCenterOfMass, 2);
        for (int i = 0; i < spawnedEnemies.Count; i++)
        {
            Enemy enemy = spawnedEnemies[i];
            if (enemy == null)
            {
                // This enemy has been destroyed in game
                if (spawnEnemies)
                {
                    // A failed refill stores null again, so the slot retries later. After the
                    // level ends, the slot stays empty.
                    spawnedEnemies[i] = SpawnEnemy();
                }
                continue;
            }
            Siphonophore enemySipho = enemy.Siphonophore;
            float distSqr = (player.CenterOfMass - enemySipho.CenterOfMass).sqrMagnitude;
            if (distSqr >= teleportDistanceSqr)
            {
                Vector2 position = GetNewEnemyPosition();
                if (PositionFree(position, enemySipho.RadiusAroundCenterOfMass))
                {
                    enemySipho.TeleportTo(position);
                    // Tops a teleported enemy up to its max wealth; for example, MaxWealth 20 and
                    // Wealth 12 adds 8.
                    int maxBonusNutrition = Mathf.Max(0, enemySipho.Statistics.MaxWealth - enemySipho.Statistics.Wealth);
                    if (maxBonusNutrition > 0)
                    {
                        enemySipho.AddNutrition(maxBonusNutrition, false);
                    }
                }
                else
                {
                    //if we couldn't find a free spot this turn, just reevaluate on the next frame
                }
            }
        }

        // Destroyed slots were refilled above, so this loop only grows the list toward
        // targetEnemyCount.
        while(spawnEnemies && spawnedEnemies.Count < targetEnemyCount)
        {
            Enemy spawnedEnemy = SpawnEnemy();
            if(spawnedEnemy == null){
                break;
            }
            spawnedEnemies.Add(spawnedEnemy);
        }
    }

    private void DespawnOffscreenEnemies()
    {
        Siphonophore player = MainSiphonophore.Instance;
        if(player == null){
            return;
        }
        int remainingEnemyCount = 0;
        for (int i = 0; i < spawnedEnemies.Count; i++)
        {
            Enemy enemy = spawnedEnemies[i];
            if (enemy != null)
            {
                remainingEnemyCount++;
                // The first maxEnemyCountAfterLevelEnd living enemies in list order are kept.
                // Later ones are destroyed beyond spawnDistanceFromPlayer - spawnAreaRadius +
                // their radius; for example, 30 - 15 + 4 = 19 units.
                if (remainingEnemyCount > maxEnemyCountAfterLevelEnd)
                {
                    Siphonophore enemySipho = enemy.Siphonophore;
                    float distSqr = (player.CenterOfMass - enemySipho.CenterOfMass).sqrMagnitude;
                    float offscreenDist = spawnDistanceFromPlayer - spawnAreaRadius + enemySipho.RadiusAroundCenterOfMass;
                    if (distSqr >= offscreenDist * offscreenDist)
                    {
                        Destroy(enemy.gameObject);
                        // The destroyed entry stays in the list as null; UpdateSpawns does not
                        // refill it while spawnEnemies is false.
                        remainingEnemyCount--;
                    }
                }
            }
        }
    }

    private bool PositionFree(Vector2 position, float radius, bool ignoreOtherSiphos = false)
    {
        // A default-layer collider within radius+1 blocks the spot. Unless ignoreOtherSiphos is
        // set, any zooid within radius + spawnDistanceFromOtherSiphos also blocks it.
        bool positionFree = !Physics2D.OverlapCircle(position, radius + 1, GameLayers.DefaultLayerMask);
        if (!ignoreOtherSiphos) {
            positionFree = positionFree && !Physics2D.OverlapCircle(position, radius + spawnDistanceFromOtherSiphos, GameLayers.ZooidLayerMask);
        }
        return positionFree;
    }

    private void DespawnAllEnemies()
    {
        for (int i = 0; i < spawnedEnemies.Count; i++)
        {
            Enemy enemy = spawnedEnemies[i];
            if (enemy != null)
            {
                Destroy(enemy.gameObject);
            }
        }
        spawnedEnemies.Clear();
    }

    private Vector2 GetNewEnemyPosition()
    {
        Siphonophore player = MainSiphonophore.Instance;
        // Aims along the player's velocity, or a random direction below speed 0.1. The spot is
        // spawnDistanceFromPlayer plus the player's radius away, jittered by up to
        // spawnAreaRadius.
        Vector2 forward = player.Velocity;
        if (forward.magnitude < 0.1f)
        {
            forward = Random.insideUnitCircle;
        }
        forward.Normalize();
        return player.CenterOfMass + forward * (spawnDistanceFromPlayer + player.RadiusAroundCenterOfMass)
            + Random.insideUnitCircle * spawnAreaRadius;
    }

    private Enemy SpawnEnemy()
    {
        // With blueprints, only a successful spawn advances nextBlueprint. Without any blueprints,
        // enemies grow procedurally.
        if (blueprints.Count > 0)
        {
            Enemy spawnedEnemy =  SpawnEnemy(nextBlueprint);
            if (spawnedEnemy)
            {
                nextBlueprint = SelectBlueprint();
            }
            return spawnedEnemy;
        }
        else
        {
            return SpawnEnemy(null);
        }
    }

    private Enemy SpawnEnemy(SiphonophoreBlueprintAsset targetBlueprint)
    {
        Vector2 position = GetNewEnemyPosition();
        Siphonophore spawnedSipho = null;
        // With no blueprint the radius is 0, so only the +1 and zooid-spacing margins apply.
        if (PositionFree(position, targetBlueprint ? targetBlueprint.blueprint.Radius : 0))
        {
            Enemy enemy = Instantiate(enemyPrefab, position, Quaternion.identity);
            enemy.enemySettings = enemySettings;

            // Nutrition is bonusNutrition, plus the blueprint's value when scaling with the
            // player's wealth; for example, 10 + 25 = 35.
            int nutritionScale = bonusNutrition;
            if (scaleBlueprintWithPlayersWealth && targetBlueprint != null)
            {
                nutritionScale += targetBlueprint.blueprint.Value;
            }
            enemy.Siphonophore.AddNutrition(nutritionScale, true);

            enemy.Siphonophore.Faction = enemyFaction;
            Growth growth = enemy.Siphonophore.growth;
            if (targetBlueprint != null)
            {
                growth.BlueprintAsset = targetBlueprint;
            }
            else
            {
                growth.allowProceduralGrowth = true;
            }
			if (growInstantly)
			{
				growth.GrowWholeBlueprint();
			}
            return enemy;
        }
        else
        {
            return null;
        }
    }

    private SiphonophoreBlueprintAsset SelectBlueprint()
    {
        if (blueprints.Count == 0)
        {
            return null;
        }
        if (scaleBlueprintWithPlayersWealth)
        {
            // Aims for the midpoint of blueprintValueRange; for example, range 0 to 2 gives 1.0, a
            // blueprint worth the player's max wealth.
            float targetNutritionRelativeToPlayer = blueprintValueRange.Lerp(0.5f);
            SiphonophoreBlueprintAsset bestChoice = blueprints[0];
            float bestChoiceRelativeNutriton = (float)bestChoice.blueprint.Value / MainSiphonophore.Instance.Statistics.MaxWealth;
            float leastDiffToTargetRelativeNutrition = Mathf.Abs(bestChoiceRelativeNutriton - targetNutritionRelativeToPlayer);
            int playerNutrition = MainSiphonophore.Instance.Statistics.MaxWealth;
            // Samples ceil(2·sqrt(n)) random blueprints; for example, 9 blueprints give 6 tries.
            // The first one inside the range wins at once; otherwise the one closest to the
            // midpoint wins, starting from blueprints[0].
            int retryCount = Mathf.CeilToInt(Mathf.Sqrt(blueprints.Count) * 2);
            while (retryCount-- > 0)
            {
                SiphonophoreBlueprintAsset choice = blueprints[Random.Range(0, blueprints.Count)];
                int nutrition = choice.blueprint.Value;
                float relativeNutrition = (float)nutrition / playerNutrition;
                if (blueprintValueRange.Includes(relativeNutrition))
                {
                    bestChoice = choice;
                    break;
                }
                float diffToTargetRelativeNutrition = Mathf.Abs(relativeNutrition - targetNutritionRelativeToPlayer);
                if (diffToTargetRelativeNutrition < leastDiffToTargetRelativeNutrition)
                {
                    bestChoice = choice;
                    bestChoiceRelativeNutriton = relativeNutrition;
                    leastDiffToTargetRelativeNutrition = diffToTargetRelativeNutrition;
                }
            }
            return bestChoice;
        }
        else
        {
            // Without wealth scaling, every blueprint is equally likely.
            return blueprints[Random.Range(0, blueprints.Count)];
        }
    }

    private void OnDrawGizmosSelected()
    {
        Vector2 position = transform.position;
        Vector2 forward = Vector2.zero;
        float radius = 1;
        Siphonophore player = MainSiphonophore.Instance;
        if (player) {
            position = player.CenterOfMass;
            forward = player.Velocity;
            radius = player.RadiusAroundCenterOfMass;
        }
        // Draws the spawn area ahead of a moving player, or the inner and outer bounds of possible
        // areas when the player is still. Gray marks the spawn distance and red the teleport
        // distance.
        if (forward.magnitude < 0.1f)
        {
            Gizmos.DrawWireSphere(position, spawnAreaRadius);
            Gizmos.DrawWireSphere(position, spawnDistanceFromPlayer + spawnAreaRadius);
        }
        else
        {
            Gizmos.DrawWireSphere(position + forward.normalized * spawnDistanceFromPlayer, spawnAreaRadius);
        }
        Gizmos.color = Color.gray;
        Gizmos.DrawWireSphere(position, spawnDistanceFromPlayer + radius);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(position, maxDistance + radius);
    }
}
