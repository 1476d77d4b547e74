/*
 * Turns player input into movement and skill use for the siphonophore on the same object. Each
 * physics step, FixedUpdate picks one of four steering schemes from the control type stored in
 * PlayerPrefs, and that scheme passes a move vector and a turn angle to the siphonophore. Each
 * frame, Update fires every bound skill whose key is held. A static set of lock owners, shared by
 * all instances, turns off both paths while it holds any object. Skill slots pair a key with a
 * skill and are rebuilt whenever the skill manager reports a change.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class PlayerControls : MonoBehaviour
{
    public enum MovementControlType
    {
        Tank,
        TwinStickAbsolute,
        TwinStickRelative,
        AutoTurn
    }

    /// <summary>
    /// One skill slot: the key stays with the slot while skills move in and out of it, and a null
    /// skill means the slot is empty.
    /// </summary>
    [System.Serializable]
    public class SkillKeyBinding
    {
        public Skill targetSkill;
        public KeyCode binding;

        public SkillKeyBinding(Skill s, KeyCode c)
        {
            targetSkill = s;
            binding = c;
        }
    }

    public const string PlayerPrefsControlTypeKey = "PlayerControlType";
    private const string TankTurnSensitivityKey = "TankTurnSensivity";

    /// <summary>
    /// Scratch set for EnsureLockConsistency, so destroyed lockers are removed after the loop over
    /// lockers ends, since a HashSet can't be changed during its own foreach.
    /// </summary>
    private static HashSet<Object> invalidLockers = new HashSet<Object>();
    /// <summary>
    /// Objects holding the controls locked. Because this is a set, locking twice with the same
    /// object counts once, and a single AllowUnlockControls call releases it.
    /// </summary>
    private static HashSet<Object> lockers = new HashSet<Object>();

    // Internal
    private Siphonophore siphonophore;
    private SkillManager skillManager;
    private List<SkillKeyBinding> skillBindings = new List<SkillKeyBinding>();

    /// <summary>
    /// Default keys for new slots, given out by slot index and starting again from the first key
    /// after the seventh slot.
    /// </summary>
    private KeyCode[] possibleSkillKeyCodes = new KeyCode[]
    {
        KeyCode.Mouse0,
        KeyCode.Mouse1,
        KeyCode.Q,
        KeyCode.E,
        KeyCode.F,
        KeyCode.Alpha1,
        KeyCode.Alpha2
    };

    private bool isTargetMovePositionSet = false;
    private Vector2 targetMovePosition;
    /// <summary>
    /// Heading that tank and strafing moves hold or steer back to; the other schemes also update
    /// it.
    /// </summary>
    private float lastAngle;

    public static MovementControlType ControlType
    {
        // Stored as an int, and reads TwinStickAbsolute when nothing is saved. It is read again
        // every physics step, so a change takes effect at once.
        get => (MovementControlType)PlayerPrefs.GetInt(PlayerPrefsControlTypeKey, (int)MovementControlType.TwinStickAbsolute);
        set
        {
            PlayerPrefs.SetInt(PlayerPrefsControlTypeKey, (int)value);
            PlayerPrefs.Save();
        }
    }

    public static float TankTurnSensitivity
    {
        get => PlayerPrefs.GetFloat(TankTurnSensitivityKey, 1f);
        set
        {
            PlayerPrefs.SetFloat(TankTurnSensitivityKey, value);
            PlayerPrefs.Save();
        }
    }

    public event System.Action onBindingsChanged;

    private static int ControlLockCount => lockers.Count;

    public static bool ControlsEnabled => ControlLockCount < 1;

    public static void LockControls(Object locker)
    {
        lockers.Add(locker);
    }

    public static void AllowUnlockControls(Object locker)
    {
        lockers.Remove(locker);
    }

    /// <summary>
    /// Subscribes to skill changes first; any saved bindings then replace the empty default list.
    /// </summary>
    private void Awake()
    {
        siphonophore = GetComponent<Siphonophore>();
        skillManager = GetComponent<SkillManager>();
        skillManager.onSkillChange += RegenerateSkillBindings;

        if (GameSave.currentSave != null)
            skillBindings = GameSave.SkillIDKeyBinding.ConvertToRealBindings(GameSave.currentSave.skillBindings);
    }

    private void FixedUpdate()
    {
        if (!siphonophore.Alive)
            return;
        if (!ControlsEnabled)
            return;

        switch (ControlType)
        {
            case MovementControlType.AutoTurn:
                AutoTurnMovement();
                break;

            case MovementControlType.Tank:
                TankMovement();
                break;

            case MovementControlType.TwinStickAbsolute:
                TwinStickMovement(relative: false);
                break;

            case MovementControlType.TwinStickRelative:
                TwinStickMovement(relative: true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Returns the live list, so a caller's edits change the bindings that Update uses.
    /// </summary>
    public List<SkillKeyBinding> GetCurrentSkillBindings()
    {
        return skillBindings;
    }

    private void Update()
    {
        // Runs before the lock check so destroyed lockers are purged even while controls are
        // locked; otherwise a locker destroyed without unlocking would block input for good.
        EnsureLockConsistency();

        if (!ControlsEnabled)
            return;

        if (BuildUITransition.InBuildMode)
            return;

        for (int i = 0; i < skillBindings.Count; i++)
        {
            var skill = skillBindings[i];
            if (skill.targetSkill != null)
            {
                // Mouse-bound skills are skipped while the pointer is over UI, so clicking menus
                // doesn't fire them.
                if ((skill.binding == KeyCode.Mouse0 || skill.binding == KeyCode.Mouse1)
                    && EventSystem.current.IsPointerOverGameObject())
                    continue;
                // GetKey is true on every frame the key is held, so ActivateSkill is called
                // repeatedly while it stays down.
                if (Input.GetKey(skill.binding))
                    skillManager.ActivateSkill(skill.targetSkill);
            }
        }
    }

    private void EnsureLockConsistency()
    {
        foreach (var otherLock in lockers)
        {
            // Unity's == treats a destroyed object as null, which is how lockers that were
            // destroyed without unlocking are found.
            if (otherLock == null)
                invalidLockers.Add(otherLock);
        }

        foreach (var item in invalidLockers)
        {
            lockers.Remove(item);
            Debug.Log(string.Format("Removed destroyed locker {0}", item?.GetType()));
        }

        invalidLockers.Clear();
    }

    /// <summary>
    /// Gets the heading along the body as the angle of the vector from the center of mass to the
    /// head, turned by 180 when it is more than 90 degrees from the head's own z rotation. It falls
    /// back to the head rotation for a single zooid, or when the head is within about 0.32 units of
    /// the center (squared distance under 0.1). Example: a head rotation of 10 and a vector angle
    /// of 200 differ by -170, so 380 is returned, the same direction as 20.
    /// </summary>
    public float GetCurrentDirectionFromCenterOfMass()
    {
        float realHeadDir = siphonophore.Head.transform.eulerAngles.z;
        if (siphonophore.ZooidCount == 1)
            return realHeadDir;
        bool isNotMoving = (siphonophore.CenterOfMass - (Vector2)siphonophore.Head.transform.position).sqrMagnitude < Mathf.Epsilon + 0.1f;
        if (isNotMoving)
            return realHeadDir;
        float angleToHead = Math2D.Angle((Vector2)siphonophore.Head.transform.position - siphonophore.CenterOfMass);
        if (Mathf.Abs(Mathf.DeltaAngle(realHeadDir, angleToHead)) > 90)
            angleToHead += 180;
        return angleToHead;
    }

    /// <summary>
    /// Tank steering: the horizontal axis turns the head and the vertical axis moves it along its
    /// current heading.
    /// </summary>
    private void TankMovement()
    {
        bool haveAxes = false;
        float dir = siphonophore.GetCurrentHeadDirection();

        float axis = InputManager.GetHorizontalAxis();
        bool hasInputHor = !Mathf.Approximately(Mathf.Abs(axis), 0);
        haveAxes |= hasInputHor;

        float speedMult = TankTurnSensitivity;
        float tankTurnConstant = 1800f * speedMult;
        // With sensitivity 1, full right input (axis 1) and a 0.02 s step, this gives -36.
        float diffAngle = axis * -tankTurnConstant * Time.deltaTime;

        float yAxis = InputManager.GetVerticalAxis();
        haveAxes |= !Mathf.Approximately(Mathf.Abs(yAxis), 0);
        Vector2 absMove = Math2D.AngleToVector(dir) * yAxis;

        bool strafe = InputManager.GetKey(GameKey.Strafe);
        // Strafing moves along the raw axes, normalized, and leaves the heading to the lastAngle
        // hold below.
        if (strafe)
            absMove = new Vector2(axis, yAxis).normalized;

        float w = siphonophore.AngularVelocity;
        float wsign = Mathf.Sign(w);
        float wabs = Mathf.Abs(w);

        if (!strafe && hasInputHor)
        {
            // While turning, the held heading is placed slightly ahead in the direction of spin:
            // at angular velocity 16 it is dir + 4.
            lastAngle = dir + Mathf.Sqrt(wabs) * wsign;
        }

        if (!hasInputHor || strafe)
        {
            // With no turn input, the head is steered back toward the held heading. If it already
            // spins that way faster than 1, the correction is divided by w²·10, so a 20 degree gap
            // at w = 2 becomes 0.5.
            diffAngle = Mathf.DeltaAngle(dir, lastAngle);
            bool turningSameDir = Mathf.Sign(diffAngle) == wsign;
            if (turningSameDir && wabs > 1)
            {
                diffAngle /= wabs * wabs * 10;
            }
        }
        else if (wabs < 60f * speedMult && siphonophore.ZooidCount > 1)
        {
            // A body of more than one zooid turning slower than 60 × sensitivity has its turn
            // scaled up by that factor, so the -36 above becomes -2160.
            diffAngle *= 60f * speedMult;
        }

        if (haveAxes)
        {
            siphonophore.Move(absMove, diffAngle);
        }
        else
        {
            // With no input at all, the held heading drifts toward the real one at 30 degrees per
            // second, so it doesn't pull the head back to an old angle later.
            lastAngle = Mathf.MoveTowardsAngle(lastAngle, dir, Time.deltaTime * 30);
        }
    }

    /// <summary>
    /// Twin-stick steering: the axes give the move vector, and turning aims at the mouse or
    /// otherwise back toward lastAngle.
    /// </summary>
    private void TwinStickMovement(bool relative)
    {
        bool haveAxes = false;
        float dir = siphonophore.GetCurrentHeadDirection();

        float diffAngle = Mathf.DeltaAngle(dir, lastAngle);

        // The aim is measured from the center of mass to the mouse's world point and saved in
        // lastAngle, so the head keeps that heading once the button is released.
        if (Input.GetMouseButton(0) || GameParameters.Instance.TwinstickAlwaysTurnsToMouse)
        {
            Vector2 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            float angle = Math2D.Angle(v - siphonophore.CenterOfMass);
            lastAngle = angle;
            diffAngle = Mathf.DeltaAngle(dir, angle);
        }

        // Move is called while there is still a turn to make or there is any axis input, so the
        // head keeps closing the gap to lastAngle with no keys pressed.
        haveAxes |= !Mathf.Approximately(Mathf.Abs(diffAngle), 0);

        Vector2 absMove = new Vector2(InputManager.GetHorizontalAxis(), InputManager.GetVerticalAxis());
        // Rotates the input by the head direction minus 90, so movement is relative to the head
        // rather than to the screen.
        if (relative)
            absMove = Math2D.RotateVector(absMove, dir - 90);

        haveAxes |= absMove.sqrMagnitude > 0;

        if (haveAxes)
        {
            siphonophore.Move(absMove, diffAngle);
        }
    }

    /// <summary>
    /// Click-to-move steering: a click that isn't on UI sets a world target, and the head turns and
    /// moves toward it until within 1 unit. Keyboard input overrides and cancels that target.
    /// </summary>
    private void AutoTurnMovement()
    {
        if (Input.GetMouseButton(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            targetMovePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            isTargetMovePositionSet = true;
        }

        Vector2 moveDirection = targetMovePosition - siphonophore.Position;
        float distToTargetPos = moveDirection.magnitude;
        moveDirection = moveDirection / distToTargetPos;

        bool haveAxes = false;

        Vector2 absMove = new Vector2(InputManager.GetHorizontalAxis(), InputManager.GetVerticalAxis());
        // Input with a squared length above 0.1 replaces the click direction as it is, without
        // normalizing.
        if (absMove.sqrMagnitude > 0.1f)
        {
            // override mouse move!
            isTargetMovePositionSet = false;
            haveAxes = true;
            moveDirection = absMove;
        }

        float targetAngle = Math2D.Angle(moveDirection);
        float currentAngle = siphonophore.GetCurrentHeadDirection();
        float angleDiff = Mathf.DeltaAngle(currentAngle, targetAngle);

        bool strafe = InputManager.GetKey(GameKey.Strafe);
        if (strafe)
        {
            // Strafing holds the heading at lastAngle while moving. Otherwise lastAngle follows
            // the head, so a strafe starts from the current heading.
            angleDiff = Mathf.DeltaAngle(currentAngle, lastAngle);
        }
        else
        {
            lastAngle = currentAngle;
        }

        if (isTargetMovePositionSet)
        {
            // Coming within 1 unit clears the target, and movement stops.
            if (distToTargetPos > 1f)
                haveAxes = true;
            else
                isTargetMovePositionSet = false;
        }

        if (haveAxes)
        {
            siphonophore.Move(moveDirection, angleDiff);
        }
    }

    public int GetZooidCount()
    {
        return siphonophore.ZooidCount;
    }

    /// <summary>
    /// Rebuilds the slots in three passes: slots whose skill is gone are emptied, slots are added
    /// until there are as many as skills, and each unbound skill goes into the first empty slot.
    /// Slots are never removed, so keys stay put. Example: with slots [A:Mouse0, B:Mouse1] and
    /// skills [B, C, D], A's slot empties, a third slot gets Q, C takes Mouse0 and D takes Q.
    /// </summary>
    private void RegenerateSkillBindings(Skill[] skills)
    {
        // remove any missing skills
        foreach (var binding in skillBindings)
        {
            if (!skills.Any(x => x == binding.targetSkill))
                binding.targetSkill = null;
        }

        // ensure we have enough slots
        while (skillBindings.Count < skills.Length)
            skillBindings.Add(new SkillKeyBinding(null, possibleSkillKeyCodes[skillBindings.Count % possibleSkillKeyCodes.Length]));

        // add any skills not in binding list
        foreach (var skill in skills)
        {
            bool anyMatching = skillBindings.Any(x => x.targetSkill == skill);
            if (anyMatching)
                continue;
            for (int i = 0; i < skillBindings.Count; i++)
            {
                if (skillBindings[i].targetSkill == null)
                {
                    skillBindings[i].targetSkill = skill;
                    break;
                }
            }
        }

        onBindingsChanged?.Invoke();
    }

    /// <summary>
    /// Returns the first non-empty slot with this key. If a key is bound twice, later slots aren't
    /// found here, though Update fires them all.
    /// </summary>
    public Skill GetSkillBoundToKey(KeyCode target)
    {
        foreach (var skill in skillBindings)
        {
            if (skill.binding == target && skill.targetSkill != null)
                return skill.targetSkill;
        }
        return null;
    }

    public SkillKeyBinding GetSkillBindingAt(int index)
    {
        return skillBindings[index];
    }

    /// <summary>
    /// Exchanges only the skills; each slot keeps its key.
    /// </summary>
    public void SwapSkillSlots(int first, int second)
    {
        Skill first_skill = skillBindings[first].targetSkill;
        skillBindings[first].targetSkill = skillBindings[second].targetSkill;
        skillBindings[second].targetSkill = first_skill;
        onBindingsChanged?.Invoke();
    }

    /// <summary>
    /// Nothing stops a key from being used by more than one slot.
    /// </summary>
    public void RebindSkillSlot(int index, KeyCode newKey)
    {
        skillBindings[index].binding = newKey;
        onBindingsChanged?.Invoke();
    }

    public KeyCode[] GetPossibleSkillKeyCodes()
    {
        return possibleSkillKeyCodes;
    }
}
