/*
 * Runs one segment of a colony: its health, feeding, physics body and its removal by death or by
 * ungrowing. Feeding and regeneration go through the owning Siphonophore, so Initialize must have
 * run before either can succeed. The Health setter is the main hub: it clamps the value, calls Die
 * when it reaches zero and raises healed or damaged events. Update regenerates health while alive
 * and decays it after death until Decompose drops food and destroys the object. Ungrow is the
 * other exit: it shrinks the zooid toward a neighbour and refunds nutrition instead of dropping
 * food.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Zooid : MonoBehaviour, IDamageable, IDevelopmentMenuProvider, ISinkable {
    public delegate void ZooidDelegate();
    public event ZooidDelegate onDeath;
    public event ZooidDelegate onUngrow;
    public event ZooidDelegate onBirth;
    public event ZooidDelegate onDamaged;
    public event ZooidDelegate onProtectedByShell;
    public event ZooidDelegate onHealed;
    public event ZooidDelegate onFoodConsumed;

    public ZooidGraphics Graphics { get; private set; }
    public Siphonophore Siphonophore { get; private set; }

    CircleCollider2D circleCollider;
    public CircleCollider2D CircleCollider {
        get {
            if (!circleCollider) {
                circleCollider = GetComponent<CircleCollider2D>();
            }
            return circleCollider;
        }
    }
    public int Index { get; set; }

    public ZooidType zooidType;
    public ZooidStats stats;
    public ZooidInfo info;
    [HideInInspector]
    public BuffManager BuffManager { get; private set; }
    [HideInInspector]
    public Rigidbody2D rig;

    [NonSerialized]
    public List<Consumable> DropPrefabs = new List<Consumable>();
    public bool reducedFoodDrop;

    public List<Zooid> neighbors;

    public bool protectedByShell;

    /// <summary>
    /// Nutrition this zooid adds to its colony's storage: Head 15, Utility 4, Structure 1, any
    /// other type 0.
    /// </summary>
    public int NutritionCapacity {
        get {
            switch (zooidType) {
                case ZooidType.Utility: return 4;
                case ZooidType.Structure: return 1;
                case ZooidType.Head: return 15;
                default: return 0;
            }
        }
    }

    /// <summary>
    /// Refund scaled by remaining health and floored, using the cost for one fewer entry of this
    /// info; for example a cost of 10 at 3 of 4 health gives floor(7.5) = 7.
    /// </summary>
    public int UngrowthNutrition {
        get {
            return Mathf.FloorToInt(Siphonophore.GetZooidFullCost(this, Siphonophore.zooidsByZooid[info].Count-1) * ((float)Health/(float)MaxHealth) );
        }
    }

    public bool Alive { get; private set; }

    /// <summary>
    /// Stun is a stat value, so any value of 1 or more counts as stunned.
    /// </summary>
    public bool Stunned {
        get => stats.stunned.Value >= 1f;
    }

    const float healthRegenerationInterval = 2f;
    float healthRegenerationStartTime = 0f;

    int health;
    public int MaxHealth { get { return (int)stats.maxHealth.Value; } }
    public int Health {
        get {
            return health;
        }
        set {
            int health_prev = health;
            // Die runs before the events below, so onDeath fires before onDamaged on a killing
            // blow; a value that clamps to the current health raises neither event.
            health = Mathf.Clamp(value, 0, MaxHealth);

            if (health < 1) {
                Die();
            }
            if (health_prev < health) {
                if (onHealed != null) {
                    onHealed();
                }
            } else if (health_prev > health) {
                if (onDamaged != null) {
                    onDamaged();
                }
            }
        }
    }

    public Mover mover;

    private void Awake() {
        // Alive is still false here, so Die returns early even if MaxHealth were below 1.
        Health = MaxHealth;
        Alive = true;
        Graphics = GetComponent<ZooidGraphics>();
        mover = GetComponent<Mover>();
        BuffManager = gameObject.AddComponent<BuffManager>();
        SetupRigidbody();
    }

    private void OnEnable() {
        // Eats food already under the collider, without the alive, stun, CanConsume or
        // allowedToConsumeFood checks that TryToEatFood applies.
        ConsumeOverlappedFood();
    }

    public void Initialize(Siphonophore siphonophore) {
        Siphonophore = siphonophore;
        if (siphonophore.causesRipples) {
            GameParameters.Instance.rippleEffect.Create(transform, 1f, false);
        }
    }

    void Update() {
        if (Alive) {
            Regenerate();
        }
        else {
            Decay();
        }
    }

    void OnCollisionEnter2D(Collision2D collision) {
        TryToEatFood(collision.gameObject);
    }
    void OnCollisionStay2D(Collision2D collision) {
        TryToEatFood(collision.gameObject);
    }

    /// <summary>
    /// Food is eaten only by a living, unstunned zooid, only from the food layer, and only when
    /// both the item and the colony allow it.
    /// </summary>
    public void TryToEatFood(GameObject other) {
        if (!Alive || Stunned) {
            return;
        }
        if (other.layer != GameLayers.FoodLayer) {
            return;
        }
        var consumable = other.GetComponent<Consumable>();
        if(consumable != null && consumable.CanConsume(Siphonophore) && Siphonophore.allowedToConsumeFood) {
            consumable.Consume(Siphonophore);
            if (onFoodConsumed != null) {
                onFoodConsumed();
            }
        }
    }

    void Regenerate() {
        if (Health < MaxHealth) {
            // Speedup runs from 2 at zero health to 1 at full, so damaged zooids heal faster; at 5
            // of 10 health and a regeneration speed of 0.5 one point needs 1/(0.5*1.5) ≈ 1.33
            // seconds.
            var regenerationSpeedup = Mathf.Lerp(healthRegenerationInterval, 1f, Health / (float)MaxHealth);
            var regeneratedHealth = (Time.time - healthRegenerationStartTime) * stats.regenerationSpeed.Value * regenerationSpeedup ;
            if (regeneratedHealth >= 1) {
                // The colony can refuse a regeneration step; the timer then keeps running and the
                // attempt repeats next frame.
                if (Siphonophore.Regenerate()) {
                    healthRegenerationStartTime = Time.time;
                    Health++;
                }
            }
        }
        else {
            // At full health the timer follows the clock so no regeneration builds up while
            // healthy.
            healthRegenerationStartTime = Time.time;
        }
    }

    public const float DecayInterval = 4f;
    public const float TimeToDecompose = 0.2f;
    float lastDecayTime = float.MinValue;
    public float rigidbodyMass = 1f;
    public float rigidbodyDrag = 1f;
    void Decay() {
        // lastDecayTime starts at float.MinValue, so the first decay after death happens on the
        // first Update.
        if (Time.time - lastDecayTime > DecayInterval) {
            Health--;
            lastDecayTime = Time.time;
            // Body mass falls from full at full health to half at zero health, overwriting the
            // heavier mass set in Die.
            rig.mass = rigidbodyMass * Mathf.Lerp(0.5f, 1f, Health / (float)MaxHealth);
            if (Health < 1) {
                Decompose();
            }
        }
    }

    bool decomposing = false;
    float energyLeftover;
    /// <summary>
    /// Drops from DropPrefabs appear at once, while the food drop waits in the coroutine; disabling
    /// the component stops Update but leaves the coroutine running.
    /// </summary>
    void Decompose() {
        decomposing = true;
        if (onDecomposed != null) {
            onDecomposed();
        }

        StartCoroutine(DecompositionCoroutine());
        foreach (var dropPrefab in DropPrefabs) {
            dropPrefab.Create(transform.position, Quaternion.identity);
        }

        enabled = false;
    }

    [SerializeField]
    List<Joint2D> joints = new List<Joint2D>();

    void SetupRigidbody() {
        rig = GetComponent<Rigidbody2D>();
        if (!rig) {
            rig = gameObject.AddComponent<Rigidbody2D>();
        }
        rig.simulated = true;
        rig.mass = rigidbodyMass;
        rig.drag = rigidbodyDrag;
        rig.angularDrag = 0f;
        rig.sleepMode = RigidbodySleepMode2D.NeverSleep ;
        rig.interpolation = RigidbodyInterpolation2D.Interpolate;
    }

    void ConsumeOverlappedFood() {
        // Layer mask is built from the layer name "Food", a single bit.
        var overlaps = Physics2D.OverlapCircleAll((Vector2)transform.position, CircleCollider.radius, 1 << LayerMask.NameToLayer("Food"));
        foreach (var overlap in overlaps) {
            var consumable = overlap.GetComponent<Consumable>();
            if (consumable) {
                consumable.Consume(Siphonophore);
            }
        }
    }

    public event ZooidDelegate onDecomposed;

    /// <summary>
    /// A shell blocks every hit and only raises onProtectedByShell; hits below 1 do nothing.
    /// </summary>
    public void Damage(int damage = 1, Siphonophore damageSource = null) {
        if (protectedByShell) {
            if(onProtectedByShell != null) {
                onProtectedByShell();
            }
            return;
        }
        if (damage < 1) {
            return;
        }
        if (damageSource != null) {
            // Source and time are kept so Die can credit a kill landed within the timeout.
            damageDealerTimeOfDamage = Time.time;
            lastDamageDealer = damageSource;
        }

        // Any hit restarts the regeneration timer.
        healthRegenerationStartTime = Time.time;
        Health -= damage;

        // A killing blow skips decay: health is pushed to zero without raising events and the
        // zooid decomposes at once with an explosion.
        if (!Alive && !decomposing) {
            Health -= MaxHealth;
            Decompose();

            // Zooid explosion effect
            GameParameters.Instance.zooidExplodeEffect.Create(rig.position, rig.rotation, 1f);
        }
    }
    Siphonophore lastDamageDealer;
    float damageDealerTimeOfDamage = 0f;
    const float damageDealerTimeoutDuration = 3f;

    public void Die(bool disconnectJoints = true) {
        // Unity's overloaded comparison treats a destroyed object as false, so calls on destroyed
        // zooids end here.
        if(!this) {
            return;
        }
        if (!Alive) {
            return;
        }
        Alive = false;
        if (onDeath != null) {
            onDeath();
        }

        Siphonophore.RemoveZooid(this, disconnectJoints);
        Siphonophore.Statistics.ZooidDeaths++;

        // Kill credit goes to the last damage source only if it hit within the last 3 seconds.
        if (lastDamageDealer != null && Time.time <= (damageDealerTimeOfDamage + damageDealerTimeoutDuration) ) {
            lastDamageDealer.IncreaseKillCount(this);
        }

        // Heavy drag and mass make the corpse drift slowly once detached.
        rig.drag = 10f;
        rig.angularDrag = 0.5f;
        rig.mass *= 4;

        // Cleared after all colony bookkeeping above, which still needs it.
        Siphonophore = null;

        // The corpse is destroyed when the area unloads; OnDestroy removes this subscription.
        GameSceneManager.onAreaUnloaded += Destroy;
    }

    /// <summary>
    /// Unlike Die, this keeps Alive true and raises onUngrow then onDeath.
    /// </summary>
    public void Ungrow() {
        if (!enabled) {
            return;
        }
        if (onUngrow != null) {
            onUngrow();
        }
        if (onDeath != null) {
            onDeath();
        }

        // StartCoroutine runs the coroutine up to its first yield, so the refund is computed
        // before RemoveZooid changes the colony.
        StartCoroutine(UngrowCoroutine());

        Siphonophore.RemoveZooid(this, true) ;

        enabled = false;
    }

    IEnumerator UngrowCoroutine() {
        const float timeToUngrow = 0.5f;
        float startTime = Time.unscaledTime;
        float ungrowAmount = 0f;
        var originalScale = transform.localScale;
        Vector2 originalPosition = transform.position;
        // The first neighbour, if any, is where the zooid retracts to.
        Transform parent = neighbors.Count > 0 ? neighbors[0].transform : null;

        // Collider off so the shrinking zooid no longer collides or eats.
        CircleCollider.enabled = false;
        var ungrowthNutrition = UngrowthNutrition;

        do {
            ungrowAmount = (Time.unscaledTime - startTime) / timeToUngrow;
            // Square root curve shrinks fast early: a quarter of the time in, scale is already
            // half.
            transform.localScale = Vector3.Lerp(originalScale, Vector3.zero, Mathf.Pow(ungrowAmount, 0.5f));
            if (parent != null) {
                var outOfBodyPosition = parent.position;
                // Moves at 1/timeToUngrow = 2 units per unscaled second; unscaled time lets this
                // finish even when time scale is zero.
                transform.position = Vector3.MoveTowards(transform.position, outOfBodyPosition, Time.unscaledDeltaTime/timeToUngrow);
            }
            yield return null;
        }while (ungrowAmount < 1f);


        Siphonophore.Nutrition += ungrowthNutrition; // full resource back
        Destroy(gameObject);
        yield break;
    }

    IEnumerator DecompositionCoroutine() {
        yield return new WaitForSeconds(TimeToDecompose);

        float ratio;
        if (zooidType == ZooidType.Head) {
            ratio = GameParameters.Instance.headFoodDropRatio;
        }
        else {
            ratio = GameParameters.Instance.zooidFoodDropRatio;
        }

        if (ratio > 0) {
            // Food is the cost times the ratio, rounded: cost 10 and ratio 0.5 give 5;
            // reducedFoodDrop caps any positive amount at 1.
            int dropAmount = Mathf.RoundToInt(info.Cost * ratio);
            if (reducedFoodDrop && dropAmount > 0) {
                dropAmount = 1;
            }
            CreateFood(dropAmount);
        }

        Destroy(gameObject);
    }

    void Destroy() {
        Destroy(gameObject);
    }

    private void OnDestroy() {
        GameSceneManager.onAreaUnloaded -= Destroy;
    }

    void CreateFood(int count) {
        // Splits the amount into triple and single pickups, turning one triple into singles when
        // fewer than 2 singles remain: 7 gives 1 triple and 4 singles, 3 gives 3 singles, 5 stays
        // 1 triple and 2 singles.
        int countTriple = count / 3;
        int countSingle = count % 3;
        if(countSingle<2 && countTriple > 0) {
            countSingle += 3;
            countTriple--;
        }

        for (int i = 0; i < countTriple; i++) {
            var food = GameParameters.Instance.foodPrefabTriple.Create(RandomNearbyPosition(), Quaternion.identity);
            SpawnerManager.AttachObjectForDespawn(food.gameObject, true);
        }
        for (int i = 0; i < countSingle; i++) {
            var food = GameParameters.Instance.foodPrefabSingle.Create(RandomNearbyPosition(), Quaternion.identity);
            SpawnerManager.AttachObjectForDespawn(food.gameObject, true);
        }
    }

    Vector2 RandomNearbyPosition() {
        // Offset up to half the scaled collider radius on each axis: radius 0.5 at scale 2 allows
        // ±0.5.
        float positionNoise = circleCollider.radius * transform.lossyScale.x * 0.5f;
        return (Vector2)transform.position + new Vector2(UnityEngine.Random.Range(-positionNoise, positionNoise), UnityEngine.Random.Range(-positionNoise, positionNoise));
    }

    void OnDrawGizmosSelected() {

    }

    public Collider2D GetCollider() {
        return CircleCollider;
    }

    public UnityEngine.Object GetOwner() {
        return Siphonophore;
    }

    /// <summary>
    /// Reports enabled, which stays true after Die until Decompose or Ungrow disables the
    /// component.
    /// </summary>
    public bool IsAlive() {
        return enabled;
    }

    /// <summary>
    /// Dead zooids decompose; living ones make their whole colony sink unless it is the main
    /// colony.
    /// </summary>
    public void Sink(float relativeDistance) {
        if(!Alive) {
            Decompose();
        }
        if(!Siphonophore) {
            return;
        }
        if(MainSiphonophore.Instance!=this.Siphonophore) {
            Siphonophore.Sink();
        }

    }

    public void DevelopmentGUI() {
        Vector2 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
        if (screenPoint.x < 0 || screenPoint.x > Screen.width || screenPoint.y < 0 || screenPoint.y > Screen.height) {
            return;
        }
        // Screen space has y up while IMGUI has y down; the 100 by 100 box is then centred on the
        // zooid and skipped when off screen.
        screenPoint.y = Screen.height - screenPoint.y; // Convert to IMGUI's frame-of-reference
        Vector2 size = new Vector2(100, 100);
        screenPoint -= size / 2;
        Rect area = new Rect(screenPoint, size);
        GUILayout.BeginArea(area, new GUIStyle("box"));

        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("HP: {0}/{1} {2}", Health, MaxHealth, Alive ? "Alive" : "Dead");
        GUILayout.Label(sb.ToString());
        protectedByShell = GUILayout.Toggle(protectedByShell, "Shell On");
        GUILayout.BeginHorizontal();
        if(GUILayout.Button("-1HP")) {
            Damage();
        }
        if (GUILayout.Button("-" + MaxHealth + "HP")) {
            Damage(MaxHealth);
        }
        GUILayout.EndHorizontal();

        if(GUILayout.Button("Kill")) {
            Die();
        }

        GUILayout.EndArea();
    }
}
