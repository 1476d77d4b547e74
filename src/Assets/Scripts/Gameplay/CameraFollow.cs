using UnityEngine;

// The design concept of the camera is to ensure the player is always able to understand what is going on, where they are and what is happening in the area around them.
// Views rectangles of the area directly around the siphonophor are generated based on the current position and desired pan-out of said siphonophor.
// For this purpose, we have the property ViewMargin, wich is a Vector2 saying how much bigger on average the distance is from the edge of the view rectangle to the outer sides of the siphonophore, 
// compared to the size of the rectangle that just exactly contains the siphonophore.

public class CameraFollow : MonoBehaviour
{
    //This gameobject should have two components: a camera and a cinemachine
    public Camera Camera { get; private set; }

    /// <summary>
    /// view is the unsmoothed rect around the main siphonophore, before any offset is added.
    /// </summary>
    [System.NonSerialized] public Rect view;
    /// <summary>
    /// The smoothed rect the camera actually shows. Update moves it toward the target rect each
    /// frame.
    /// </summary>
    [System.NonSerialized] public Rect lastView;

    public float viewChangeTime = 1f;
    /// <summary>
    /// Scales both the size and position smoothing times.
    /// </summary>
    [System.NonSerialized] public float viewChangeTimeMultiplier = 1f;
    public Vector2 viewMargins = new Vector2(5, 5);

    public float ZoomAmountMultiplier { get; set; }

    /// <summary>
    /// Kept within 0.1..1. Scrolling up lowers it by 0.1 per scroll unit, which shrinks the
    /// margins.
    /// </summary>
    private float zoomTarget = .5f;
    /// <summary>
    /// Taken from the starting z in Start. Every position update writes this z back.
    /// </summary>
    private float depth; // The camera should always be at this depth

    public bool suspend;

    // This setting decides how the camera moves
    public static class Settings
    {
        public enum ViewOffsetMethodType { Follow_Velocity, Follow_Mouse }

        public const string ViewOffsetTypeKey = "ViewOffsetMethod";
        private static ViewOffsetMethodType viewOffsetMethod;

        public const string ViewOffsetSensitivityKey = "ViewOffsetSensitivity";
        private static float viewOffsetSensitivity;

        static Settings()
        {
            // The method is stored as an int. With nothing saved, it defaults to Follow_Velocity
            // with sensitivity 1.
            viewOffsetMethod = (ViewOffsetMethodType)PlayerPrefs.GetInt(ViewOffsetTypeKey, (int)ViewOffsetMethodType.Follow_Velocity);

            viewOffsetSensitivity = PlayerPrefs.GetFloat(ViewOffsetSensitivityKey, 1f);
        }
        public static ViewOffsetMethodType ViewOffsetMethod
        {
            get { return viewOffsetMethod; }
            // Both setters write to PlayerPrefs immediately, so changes persist across runs.
            set
            {
                viewOffsetMethod = value;
                PlayerPrefs.SetInt(ViewOffsetTypeKey, (int)value);
                PlayerPrefs.Save();
            }
        }
        public static float ViewOffsetSensitivity
        {
            get { return viewOffsetSensitivity; }
            set
            {
                viewOffsetSensitivity = value;
                PlayerPrefs.SetFloat(ViewOffsetSensitivityKey, value);
                PlayerPrefs.Save();
            }
        }
    }

    private Siphonophore target;

    private float zoomAmount = 0;
    private float zoomChangeVelocity;

    private Vector2 previousPointerPosition;
    private Vector2 rectPosVelocity;
    private Vector2 rectSizeVelocity;

    [SerializeField] private Camera deepCamera;

    public bool useCustomView;
    public Rect customView;

    //Screenshake
    private float screenShakeDuration;
    private float screenShakeForce;

    // ------------- Initiation functions -------------

    public static CameraFollow Instance { get; private set; }
    /// <summary>
    /// The first enabled instance becomes Instance. Any later one logs an error and disables
    /// itself.
    /// </summary>
    private void OnEnable()
    {
        // Set up static singleton reference even if we do not automatically instantiate this singleton.
        if (Instance == null)
        {
            Instance = this;
        }
        else // If a singleton reference already exists then we have created an extra unnecessary instance - emit an error to console and disable the script.
        {
            Debug.LogErrorFormat(this, "Instance of {0} already exists!", typeof(CameraFollow));
            enabled = false;
        }
    }

    private void OnDisable()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Start()
    {
        if (!Camera)
        {
            Camera = GetComponent<Camera>();
        }
        ZoomAmountMultiplier = 1f;
        depth = transform.position.z;
        target = MainSiphonophore.Instance;
        if (target)
        {
            lastView.position = target.Position; //So that the camera starts where the player is, instead of zooming out from somewhere else
        }
    }

    // ------------- Update functions -------------

    private void Update()
    {
        // While suspended nothing here runs, including the zoom and the shake.
        if (suspend)
        {
            return;
        }
        // Update zooming level (affects view margin).
        if (PlayerControls.ControlsEnabled)
        {
            zoomTarget -= (Input.mouseScrollDelta.y) / 10f;
        }

        zoomTarget = Mathf.Clamp(zoomTarget, .1f, 1);
        // Uses unscaled time, so zooming still eases while timeScale is 0.
        zoomAmount = Mathf.SmoothDamp(zoomAmount, zoomTarget, ref zoomChangeVelocity, .2f, Mathf.Infinity, Time.unscaledDeltaTime);

        // With useCustomView, customView is used exactly as set: no velocity or mouse offset is
        // added.
        Rect targetRect = customView;

        // Do camera logic based on the view mode.
        // If we're focused on a siphonophore then calculate its view.
        if (!useCustomView)
        {
            target = MainSiphonophore.Instance;

            // Returning early leaves the camera and lastView where they were on the last frame.
            if (!target)
            {
                //This means that the player siphonophore is dead, likely. Nothing to follow.
                return;
            }
            else if (!target.Head)
            {
                //This means that the main siphonophore's head is missing, then this is going to be weird to try to follow. But it's kind of okay - the actual siphonophores will crash, instead.
                return;
            }

            // view keeps the rect without the offset; only targetRect is offset.
            targetRect = view = CalculateViewRect(target);
            //calculateViewRect only calculates based on the sipho's position, not velocity

            if (PlayerControls.ControlsEnabled)
            {
                Vector2 viewOffset = CalculateViewOffset();
                targetRect.position += viewOffset;
            }
        }

        //Applies smoothing to the view and makes the real camera take it in
        lastView.size = Vector2.SmoothDamp(lastView.size, targetRect.size, ref rectSizeVelocity, viewChangeTime * viewChangeTimeMultiplier, Mathf.Infinity, Time.unscaledDeltaTime);
        // Follow_Mouse halves only the position time, e.g. 1 s becomes 0.5 s. Size keeps the full
        // time.
        float viewPositionChangeTime = viewChangeTime * viewChangeTimeMultiplier * (Settings.ViewOffsetMethod == Settings.ViewOffsetMethodType.Follow_Mouse ? .5f : 1f);
        lastView.position = Vector2.SmoothDamp(lastView.position, targetRect.position, ref rectPosVelocity, viewPositionChangeTime, Mathf.Infinity, Time.unscaledDeltaTime);
        // Order matters: position is set from lastView first, then size, then shake is added on
        // top. The shake never feeds back into lastView.
        UpdateViewPosition(lastView);
        UpdateViewSize(lastView);
        DoScreenShake();
    }

    private void UpdateViewPosition(Rect targetViewRect)
    {
        Vector3 newCamPos = targetViewRect.center;
        newCamPos.z = depth;
        transform.position = newCamPos;
    }

    private Vector2 CalculateViewOffset()
    {
        Vector2 viewOffset = Vector2.zero;
        // Follow the mouse.
        switch (Settings.ViewOffsetMethod)
        {
            case Settings.ViewOffsetMethodType.Follow_Mouse:
                {
                    // Apply the mouse movement and move the center of the screen there.
                    Vector2 mousePosition = Input.mousePosition;
                    // Mouse position measured in units of the shorter screen side, with 0.5 at the
                    // centre. On 1920x1080 with the mouse at (1920, 540), this gives (1.389, 0.5).
                    Vector2 mousePositionOnScreen = (mousePosition - new Vector2(Screen.width, Screen.height) / 2f) / Mathf.Min(Screen.width, Screen.height) + Vector2.one / 2f;
                    // Moves the centre to 0. The example above becomes (1.778, 0).
                    Vector2 mousePosTorecenteredCoords = mousePositionOnScreen * 2 - Vector2.one;
                    Vector2 fovTargetViewOffset = mousePosTorecenteredCoords * 1.5f * Settings.ViewOffsetSensitivity;

                    // Clamp the difference from the center of the screen before adjusting the camera. (So the r center of the screen tries to follow the mouse, not the mouse itself.)
                    fovTargetViewOffset.x = Mathf.Clamp01(Mathf.Abs(fovTargetViewOffset.x) - 0.2f) * Mathf.Sign(fovTargetViewOffset.x);
                    fovTargetViewOffset.y = Mathf.Clamp01(Mathf.Abs(fovTargetViewOffset.y) - 0.2f) * Mathf.Sign(fovTargetViewOffset.y);

                    fovTargetViewOffset.x = Mathf.Clamp(fovTargetViewOffset.x, -1f, 1f);
                    fovTargetViewOffset.y = Mathf.Clamp(fovTargetViewOffset.y, -1f, 1f);

                    // At most 5 world units of offset per axis.
                    viewOffset = fovTargetViewOffset * 5f;
                    break;
                }
            case Settings.ViewOffsetMethodType.Follow_Velocity:
                {
                    //Effectively centers on a point ahead of the sipho to show where it is heading
                    Vector2 fovTargetVelocityOffset = target.Velocity * Settings.ViewOffsetSensitivity;
                    // The offset is 1.4 times the scaled velocity, capped at 12 units. Zero
                    // velocity normalizes to zero, which gives no offset.
                    float viewVelocityOffsetMagnitude = fovTargetVelocityOffset.magnitude * 1.4f;
                    viewVelocityOffsetMagnitude = Mathf.Min(viewVelocityOffsetMagnitude, 12f);
                    viewOffset = fovTargetVelocityOffset.normalized * viewVelocityOffsetMagnitude;
                    break;
                }
        }
        return viewOffset;
    }

    //This function which expands the inputted rect so that it fits with the view margins (like it's dilating). viewMargin the thing that decides how much space should exist between the distance from the edge of the view rectangle to the outer sides of the siphonophore, compared to the rectangle that just exactly contains the siphonophore
    private void UpdateViewSize(Rect targetViewRect)
    {
        //Takes in a rect, reasures that it has the right viewMargins around itself, then makes the actual camera fit in it
        Vector2 margin = new Vector2(viewMargins.x / Mathf.Sqrt(targetViewRect.width),
                                        viewMargins.y / Mathf.Sqrt(targetViewRect.height)) * zoomAmount * ZoomAmountMultiplier;
        targetViewRect.xMin -= margin.x;
        targetViewRect.xMax += margin.x;
        targetViewRect.yMin -= margin.y;
        targetViewRect.yMax += margin.y;

        // If we have requested too small of an area then expand the area to fit the camera aspect ratio.
        float size = Mathf.Max(targetViewRect.height, targetViewRect.width / Camera.aspect);
        Camera.orthographicSize = size;

        //The deep camera does not have a cinemachine that handles it (simpler), thus we feed it the values directly
        deepCamera.orthographicSize = size;
    }

    // Creates the view rectangle around the sipho, based on its head and zooids.
    private Rect CalculateViewRect(Siphonophore sipho)
    {
        // Starts as a 1x1 rect around the position, so the rect is never empty, even with no
        // zooids.
        Rect viewRect = new Rect(sipho.Position - Vector2.one * .5f, Vector2.one);
        foreach (Zooid zooid in sipho.zooids)
        {
            viewRect = ExpandRectToFitZooid(zooid, viewRect);
        }
        return viewRect;
    }

    // Expand the view rectangle to fit a zooid so that its inside the view.
    private Rect ExpandRectToFitZooid(Zooid zooid, Rect viewRect)
    {
        var result = ExpandRectToFitPosition(zooid.transform.position, viewRect);
        return result;
    }

    //This function expands the rect by a certain amount of units in size only if its becomes surpassed by the inputted position
    private Rect ExpandRectToFitPosition(Vector2 position, Rect viewRect)
    {
        // The rect only grows; a point already inside leaves it unchanged.
        viewRect.xMin = Mathf.Min(viewRect.xMin, position.x);
        viewRect.xMax = Mathf.Max(viewRect.xMax, position.x);
        viewRect.yMin = Mathf.Min(viewRect.yMin, position.y);
        viewRect.yMax = Mathf.Max(viewRect.yMax, position.y);

        return viewRect;
    }

    // ------------- Public functions -------------

    public void FocusViewOnTarget()
    {
        //Doesn't really do so, but it forces the camera to smoothdamp from wherever it actually is
        Siphonophore target = MainSiphonophore.Instance;
        transform.position = target.Position; //So that the camera starts where the player is, instead of zooming out from somewhere else
        lastView.position = target.Position;
    }

    public void ScreenShake(float duration, float force = .2f)
    {
        screenShakeDuration = duration;
        screenShakeForce = force;
    }

    //This method shifts it to a specific position, which is intended to be outside of the usual look, such as cutscene or something special
    public void FocusPoint(Vector2 point)
    {
        //Should show a square around a point, with "zooming"
        customView = new Rect(point.x - viewMargins.x / 2, point.y - viewMargins.y / 2, viewMargins.x, viewMargins.y);
        // Custom views stay active until useCustomView is set back to false elsewhere.
        useCustomView = true;
    }

    //This method focuses on both the sipho and the point, trying to show both. It's set to zoom in only so far when they are close enough.
    public void FocusMainSiphoAndPoint(Vector2 point)
    {
        if (MainSiphonophore.Instance != null)
        {
            Rect sipho = CalculateViewRect(MainSiphonophore.Instance);
            customView = ExpandRectToFitPosition(point, sipho);
            useCustomView = true;
        }
    }

    public void FocusSiphonophore(Siphonophore siphonophore)
    {
        customView = CalculateViewRect(siphonophore);
        useCustomView = true;
    }


    private void DoScreenShake()
    {
        // Shake goes on while force is above 0 after the duration ends. Force then decays by 1 per
        // second, so 0.2 fades in 0.2 s.
        if (screenShakeDuration > 0 || screenShakeForce > 0)
        {
            // Uses scaled time, so with timeScale 0 neither duration nor force drops and the shake
            // holds.
            screenShakeDuration -= Time.deltaTime;

            float xNoise = Mathf.PerlinNoise((Time.time + .791f) * 100.41f, 102.78f * (Time.time + .257f)) * 2f - 1f;
            float yNoise = Mathf.PerlinNoise((Time.time + .113f) * 100.75f, 101.13f * (Time.time + .377f)) * 2f - 1f;

            // Normalized so each frame moves exactly screenShakeForce units. The position was just
            // reset from lastView, so the offsets never accumulate.
            Vector3 noiseVector = new Vector3(xNoise, yNoise, 0).normalized;
            transform.position += noiseVector * screenShakeForce;
        }

        if (screenShakeDuration <= 0)
        {
            screenShakeForce = Mathf.MoveTowards(screenShakeForce, 0, Time.deltaTime);
        }
    }

    /// <summary>
    /// margin is in viewport units: 0.1 means 10% of the screen beyond each edge still counts as
    /// visible. Depth is not checked.
    /// </summary>
    public bool PointVisible(Vector3 position, float margin = .1f)
    {
        // Slightly off view and off screen both count as off view
        Vector3 viewportPosition = Camera.WorldToViewportPoint(position);

        bool visible =
            viewportPosition.x >= -margin && viewportPosition.x <= 1 + margin &&
            viewportPosition.y >= -margin && viewportPosition.y <= 1 + margin;

        return visible;
    }
}
