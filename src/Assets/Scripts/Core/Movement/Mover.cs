/*
 * Turns a requested direction and a signed turn angle into forces on the siphonophore's zooid
 * rigidbodies. Move first computes a turn weight, then a force amount (movement force times a
 * crawl multiplier, plus a timed burst), and scales that amount by a force multiplier. It then
 * splits the force: evenly over all zooids when the colony has no movement zooids, or has one
 * movement zooid and at most two zooids; otherwise mostly between this zooid and its neighbors.
 * MoveRigidbody blends the direction with a tangent around the center of mass and records
 * LastForceDirection and LastMovementForceRatio, and Move sets LastMovementTime; the graphics
 * components read these three values. Forces are multiplied by Time.deltaTime, so the push from
 * each call depends on frame time.
 */
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared component to move things around.
/// </summary>
public class Mover : ZooidComponent, IDevelopmentMenuProvider, ISkillProvider {
    /// <summary>
    /// The movement stat is a value multiplied by this for force multiplication.
    /// </summary>
    public const int BaseMovementForce = 1_200;

    /// <summary>
    /// The value given to the turn weight if there is no turn.
    /// </summary>
    public const float minTurnWeight = 0;

    /// <summary>
    /// The value given to the turn weight if there is a turn at max velocity.
    /// </summary>
    public const float maxTurnWeight = 0.75f;

    [SerializeField]
    private bool movementRecharges;

    /// <summary>
    /// Whether the ZooidType can crawl.
    /// </summary>
    [SerializeField]
    private bool crawls;
    /// <summary>
    /// The collider used to check for crawlable things.
    /// </summary>
    private Collider2D col;
    /// <summary>
    /// The rigidbody used to check for crawlable things.
    /// </summary>
    private Rigidbody2D rig;
    /// <summary>
    /// Cached in OnEnable; Crawl applies no recoil to bodies whose parent transform is this same
    /// parent.
    /// </summary>
    private Transform parent;
    /// <summary>
    /// OnEnable sets this filter to include triggers; it selects which contacts of crawlCollider
    /// count.
    /// </summary>
    private ContactFilter2D crawlFilter;
    /// <summary>
    /// GetContacts fills at most maxObjectsToCrawlOn (4) entries, so any further contacts are
    /// ignored in that frame.
    /// </summary>
    private Collider2D[] crawlOnObjects = new Collider2D[maxObjectsToCrawlOn];
    const int maxObjectsToCrawlOn = 4;

    /// <summary>
    /// Crawl reads contacts from this collider. The col field is used only to skip bodies that also
    /// touch this zooid's own collider.
    /// </summary>
    [SerializeField]
    private Collider2D crawlCollider;
    /// <summary>
    /// When directional movement is on, true makes transform.up the thrust axis in both signs;
    /// false uses -transform.right and allows forward thrust only.
    /// </summary>
    public bool movesSideways;

    /// <summary>
    /// 0 clamps thrust fully to the axis and 1 ignores the clamp. Only this zooid's own rigidbody
    /// uses this value in the split-force case; all other calls pass 1.
    /// </summary>
    [Range(0, 1)]
    public float omnidirectionality = 1;

    /// <summary>
    /// The strength of movement.
    /// </summary>
    public float MovementForce => Mathf.Max(0, this.Zooid.stats.movementForce.Value * BaseMovementForce);
    /// <summary>
    /// The movement force for bursts at the start and between movements.
    /// </summary>
    private float BurstForce => Mathf.Max(0, this.Zooid.stats.movementBurstForce.Value * BaseMovementForce);
    /// <summary>
    /// The amount of force applied for turning.
    /// </summary>
    private float TurnForce => MovementForce;


    /// <summary>
    /// The multiplier for movement at the first frame of movement for a "jump start."
    /// </summary>
    private const float movementStartBurstBonus = 0;
    /// <summary>
    /// Movement below this velocity gets a bonus multiplier.
    /// </summary>
    private const float movementStartBurstVelocityThreshold = 0.5f;
    /// <summary>
    /// The cooldown period between bursts of movement.
    /// </summary>
    private const float movementBurstInterval = 0.75f;


    private float movementStartBonusCharge = 1;
    /// <summary>
    /// Start time of the current burst window; Burst measures elapsed time from it.
    /// </summary>
    private float lastBurstTime = 1;
    /// <summary>
    /// Stored by Move only so DevelopmentGUI can display it, together with directionMagnitude.
    /// </summary>
    private float turnWeight;
    private float directionMagnitude;

    public Skill burstSkill;

    /// <summary>
    /// Set at the end of every Move. OnEnable resets it to float.MinValue, so the graphics
    /// components see the mover as idle for a very long time.
    /// </summary>
    public float LastMovementTime {
        get;
        private set;
    }

    /// <summary>
    /// Force in units of BaseMovementForce times the length of the final direction, recorded only
    /// for this zooid's own rigidbody.
    /// </summary>
    public float LastMovementForceRatio {
        get;
        private set;
    }

    public Vector2 LastForceDirection {
        get;
        private set;
    }

    protected override void OnEnable() {
        base.OnEnable();
        this.rig = GetComponent<Rigidbody2D>();
        this.col = GetComponent<Collider2D>();
        this.parent = this.transform.parent;
        this.crawlFilter.useTriggers = true;
        this.LastMovementTime = float.MinValue;
    }

    /// <summary>
    /// The length of direction caps the force ratio. The sign of angle chooses the turn side, and
    /// its size sets how strongly the thrust bends.
    /// </summary>
    public void Move(Vector2 direction, float angle) {
        this.directionMagnitude = direction.magnitude;

        this.turnWeight = CalculateTurnWeight(direction, angle, this.siphonophore);

        // MoveRigidbody drops the turn tangent for any body within about 0.1 units of the center
        // of mass, so a one-zooid colony also gets direct torque.
        if(this.siphonophore.ZooidCount == 1) {
            RotateHeadWhenSingle(angle);
        }

        // Total force is (MovementForce × crawl + BurstForce × burst) × max(min(|direction|, 1),
        // oscillation term).
        float forceAmount = CalculateForceAmount(direction, this.turnWeight);
        forceAmount *= CalculateForceMultiplier(direction, angle, this.siphonophore);

        // In this case and the next, the force is divided evenly over all zooids, each with
        // omnidirectionality 1.
        if(this.siphonophore.MovementZooidCount == 0) {
            foreach(var zooid in this.siphonophore.zooids) {
                MoveRigidbody(zooid.rig, direction, angle, turnWeight, forceAmount / this.siphonophore.zooids.Count, 1);
            }
        } else if(this.siphonophore.MovementZooidCount == 1 && this.siphonophore.ZooidCount <= 2) {
            foreach(var zooid in this.siphonophore.zooids) {
                MoveRigidbody(zooid.rig, direction, angle, turnWeight, forceAmount / this.siphonophore.zooids.Count, 1);
            }
        } else {
            // Mass bias applies only to a Head lying within its own circle radius of the colony's
            // center of mass.
            bool usesMassBias = (this.siphonophore.CenterOfMass - this.rig.position).sqrMagnitude < this.Zooid.CircleCollider.radius * this.Zooid.CircleCollider.radius &&
                this.Zooid.zooidType == ZooidType.Head;

            const float primaryForceRatio = 0.9f;
            const float secondaryForceRatio = 1 - primaryForceRatio;

            // Without bias, own rig gets 0.9 and neighbors share 0.1; e.g. 1200 force with 3
            // neighbors gives 1080 here and 40 each. With bias own rig gets 0 and neighbors share
            // all.
            float primaryForceRatioWithMassBias = usesMassBias ? 1 : secondaryForceRatio;

            MoveRigidbody(this.rig, direction, angle, turnWeight, forceAmount * (1f - primaryForceRatioWithMassBias), omnidirectionality);

            // With no neighbors this loop does not run, so the division by Count never happens.
            foreach(var zooid in this.Zooid.neighbors) {
                MoveRigidbody(zooid.rig, direction, angle, turnWeight, forceAmount * primaryForceRatioWithMassBias / this.Zooid.neighbors.Count, 1);
            }
        }
        this.LastMovementTime = Time.time;
    }

    private void MoveRigidbody(Rigidbody2D rigidbody, Vector2 direction, float angle, float turnWeight, float forceAmount, float omnidirectionality) {
        // Squared distance below 0.01 means the body is within about 0.1 units of the center of
        // mass, where the tangent direction would be unstable.
        var isNearlyCentered = (this.siphonophore.CenterOfMass - rigidbody.position).sqrMagnitude < Mathf.Epsilon + 0.01f;
        Vector2 turnDirection = isNearlyCentered ? Vector2.zero : TurnDirection(angle, rigidbody.position);

        // turnWeight is at most 0.75, so at least a quarter of the blend comes from the requested
        // direction. A zero direction normalizes to zero.
        Vector2 totalDirection = Vector2.Lerp(direction.normalized, turnDirection, turnWeight);

        if(GameParameters.Instance.movementZooidsAreDirectional) {
            Vector2 targetDirection = this.movesSideways ? (Vector2)this.transform.up : -(Vector2)this.transform.right;
            float dot = Vector2.Dot(totalDirection, targetDirection);
            // Forward mode keeps only the positive projection, so input opposite the axis gives
            // zero thrust. With omnidirectionality 0.5, that case still keeps half of
            // totalDirection.
            dot = this.movesSideways ? dot : Mathf.Max(0, dot);
            Vector2 clampedResult = targetDirection * dot;
            totalDirection = Vector2.Lerp(clampedResult, totalDirection, omnidirectionality);
        }

        if(rigidbody == this.rig) {
            this.LastForceDirection = totalDirection;
            // E.g. forceAmount 1080 with a unit direction gives a ratio of 0.9.
            this.LastMovementForceRatio = (forceAmount / BaseMovementForce) * totalDirection.magnitude;
        }
        rigidbody.AddForce(totalDirection * forceAmount * Time.deltaTime);

        // Debug-only line whose color intensity is scaled by the force.
        Debug.DrawLine(rigidbody.position, rigidbody.position + totalDirection, Color.red * forceAmount);
    }

    /// <summary>
    /// Example: angle 50 and angular velocity 100 give max 100, compensation sqrt(0.5)-0.5=0.207
    /// times clamp01(9)=1, plus sqrt(50/200)=0.5, which totals 0.707 after the 0–0.75 clamp. Below
    /// 5 the second factor is 0, leaving sqrt(absAngle/200). The floor of 1 keeps the divisor
    /// positive even when angular velocity opposes the angle.
    /// </summary>
    private static float CalculateTurnWeight(Vector2 direction, float angle, Siphonophore siphonophore) {
        float absAngle = Mathf.Abs(angle);

        float maxAngleAchieved = Mathf.Max(siphonophore.AngularVelocity * Mathf.Sign(angle), 1);
        // This basically prevents turning in the middle point of oscillations and allows turns where velocity is at max.
        float oscillationCompensationMultiplier = Mathf.Clamp(Mathf.Sqrt(Mathf.Abs(angle / maxAngleAchieved)) - 0.5f, -0.2f, 1) * Mathf.Clamp01((absAngle / 5) - 1);

        return Mathf.Clamp(
                    Mathf.Sqrt(absAngle / 200) + oscillationCompensationMultiplier, // This handles most of the turning
                    minTurnWeight, maxTurnWeight // max makes it so that we can always look around while moving, while min is there in case of overoscillation
                );
    }

    /// <summary>
    /// Example: magnitude 0.3, angle 10, angular velocity 20 give min(0.5, 1)=0.5, then min(4,
    /// 0.5)=0.5, and max(0.3, 0.5)=0.5, so a turn alone keeps force up. When angular velocity is
    /// zero or opposite, the division gives an infinite or NaN value, Mathf.Min yields 1, and
    /// angle/2.5 then caps the result.
    /// </summary>
    private static float CalculateForceMultiplier(Vector2 direction, float angle, Siphonophore siphonophore) {
        float forceRatio = Mathf.Min(direction.magnitude, 1);

        float maxAngleAchieved = Mathf.Max(siphonophore.AngularVelocity * Mathf.Sign(angle), 0);
        // This basically prevents turning in the middle point of oscillations.
        float oscillationCompensationMultiplier = Mathf.Min(Mathf.Abs(angle / maxAngleAchieved), 1);
        oscillationCompensationMultiplier = Mathf.Min(Mathf.Abs(angle) / 2.5f, oscillationCompensationMultiplier);

        return Mathf.Max(forceRatio, oscillationCompensationMultiplier);
    }

    /// <summary>
    /// turnRatio is the current turn weight; it decides whether Burst may start a new burst.
    /// </summary>
    private float CalculateForceAmount(Vector2 direction, float turnRatio) {
        float crawlMultiplier = 1;

        // Check collisions
        if(this.crawls) {
            crawlMultiplier = Crawl(direction, crawlMultiplier);
        }

        float burstMultiplier = Burst(turnRatio);
        var burstForce = this.BurstForce * burstMultiplier;
        var forceAmount = this.MovementForce * crawlMultiplier;

        var totalForce = forceAmount + burstForce;

        return totalForce;
    }

    /// <summary>
    /// Torque is angle/180 × dt × 1800; e.g. an angle of 90 gives 900 × dt.
    /// </summary>
    private void RotateHeadWhenSingle(float angle) {
        float bias = angle / 180;
        this.rig.AddTorque(bias * Time.deltaTime * BaseMovementForce * 1.5f);
    }

    private float InitialBurst() {
        const float burstMagnitude = movementStartBurstBonus;

        var equivalentSpeed = this.rig.velocity.magnitude / movementStartBurstVelocityThreshold;
        var relationToSpeed = Mathf.Clamp01(1 - Mathf.Clamp01(equivalentSpeed - 1));
        float burstForce = burstMagnitude * relationToSpeed * this.siphonophore.MassPerMovementForce;
        return burstForce;
    }

    /// <summary>
    /// Counts contacts that have a rigidbody, do not touch this zooid's collider and are not in
    /// this siphonophore. If any remain, the multiplier becomes ×5 and contacts not sharing this
    /// parent get recoil -force×5/count; e.g. direction (1,0) with 2 contacts gives (-2.5,0) each.
    /// </summary>
    private float Crawl(Vector2 force, float multiplier) {
        int effectiveContacts = 0;
        int totalContacts = crawlCollider.GetContacts(crawlFilter, crawlOnObjects);
        for(int i = 0; i < totalContacts; i++) {
            Rigidbody2D rigidbody = crawlOnObjects[i].attachedRigidbody;
            if(rigidbody == null) {
                continue;
            }
            if(rigidbody.IsTouching(col)) {
                continue;
            }
            Zooid zooid = rigidbody.GetComponent<Zooid>();
            if(zooid && zooid.Siphonophore == this.siphonophore) {
                continue;
            }
            effectiveContacts++;
        }
        if(effectiveContacts > 0) {
            multiplier *= 5;
            Vector2 recoil = ((-force) * multiplier / effectiveContacts);
            for(int i = 0; i < totalContacts; i++) {
                Rigidbody2D rigidbody = crawlOnObjects[i].attachedRigidbody;
                if(rigidbody == null) {
                    continue;
                }
                if(rigidbody.transform.parent == this.parent) {
                    continue;
                }
                rigidbody.AddForce(recoil);
            }
        }
        return multiplier;
    }

    /// <summary>
    /// With turnRatio 0 the turn factor is 1, and a new burst starts once 0.75 s have passed. The
    /// bonus falls from 4 at the start to 0 at 0.5 s. A turnRatio of 0.5 or more makes the factor
    /// 0, which blocks new bursts and returns 0; 0.375 halves it. Directional mode ignores turning.
    /// </summary>
    private float Burst(float turnRatio) {
        if(GameParameters.Instance.movementZooidsAreDirectional) {
            turnRatio = 0;
        }
        float durationSinceLastBurst = Time.time - lastBurstTime;
        var turnBonusMultiplier = Mathf.Clamp(-4 * turnRatio + 2, 0, 1);

        if(durationSinceLastBurst >= movementBurstInterval && turnBonusMultiplier > 0) {
            lastBurstTime = Time.time;
            durationSinceLastBurst = 0;
        }

        var movementDurationRatio = durationSinceLastBurst / movementBurstInterval;

        float bonusMultiplier = Mathf.Max(-6 * movementDurationRatio + 4, 0);

        return bonusMultiplier * turnBonusMultiplier;
    }

    private Vector2 TurnDirection(float angle, Vector2 pivot) {
        Vector2 directionToCenterOfMass = (this.siphonophore.CenterOfMass - pivot).normalized;
        // (y, -x) rotates the unit vector toward the center of mass by 90° clockwise, and
        // Mathf.Sign(angle) flips it for negative angles.
        Vector2 tangent = new Vector2(directionToCenterOfMass.y, -directionToCenterOfMass.x) * Mathf.Sign(angle);
        return tangent;
    }

    /// <summary>
    /// Draws the debug stats in a box centered on the zooid's screen position.
    /// </summary>
    public void DevelopmentGUI() {
        var builder = new StringBuilder();

        builder.AppendFormat("Velocity: {0:F}\n", this.rig.velocity.magnitude);
        builder.AppendFormat("Mass/MovementPower: {0:F}\n", this.siphonophore.MassPerMovementForce);
        builder.AppendFormat("Direction Magnitude: {0:F}\n", this.directionMagnitude);
        builder.AppendFormat("Force amount: {0:F}\n", this.LastMovementForceRatio);
        builder.AppendFormat("Turn Weight: {0:F}", this.turnWeight);

        var content = new GUIContent(builder.ToString());
        var size = GUI.skin.box.CalcSize(content);

        var screenPoint = Camera.main.WorldToScreenPoint(this.transform.position);
        // Screen coordinates grow upward while GUI coordinates grow downward, so y is flipped.
        screenPoint.y = Screen.height - screenPoint.y;
        var rect = new Rect(screenPoint, size);
        rect.x -= (rect.width / 2);
        rect.y -= rect.height / 2;

        GUI.Label(rect, content, "box");
    }

    public void ActivateSkill() {
        StartCoroutine(this.MovementBurst());
    }

    /// <summary>
    /// Adds 2 to the movement stat multiplier for 0.35 s and then removes it. Overlapping
    /// activations stack, and each one removes only its own 2.
    /// </summary>
    IEnumerator MovementBurst() {
        var burstPower = 2;
        var duration = 0.35f;

        this.Zooid.stats.movementForce.valueMultiplier += burstPower;
        yield return new WaitForSeconds(duration);
        this.Zooid.stats.movementForce.valueMultiplier -= burstPower;
    }

    public Skill GetSkill() {
        return this.burstSkill;
    }
}
