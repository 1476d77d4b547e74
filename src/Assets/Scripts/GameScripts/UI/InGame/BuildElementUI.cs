/*
 * Places one kind of zooid onto a siphonophore from a sidebar button. Initialize builds a hidden
 * ghost image on the canvas, with direction arrows when the prefab has a Mover.
 * BuildUIManager.ChangeActiveUIElement then shows or hides the ghost through BecomeActiveUIElement
 * and DeactivateUIElement. While this element is the manager's active one, Update reads clicks and
 * keys, moves the ghost to the mouse, searches for nearby zooids of the same siphonophore and
 * snaps position and rotation through GrowthUtils. neighborZooids, growthPosition and
 * growthRotation carry that result to TryBuilding, which grows the zooid through Growth on a click
 * or on drag release.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuildElementUI : MonoBehaviour, ITooltipProvider, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerClickHandler, IActivatableUIElement {

    /// <summary>
    /// Set once in Initialize. It supplies the sprite, cost, growth prefab and tooltip, and
    /// BuildUIManager matches its info ID when picking an element from a grown zooid.
    /// </summary>
    public Zooid ZooidPrefab { get; private set; }
    // UI 
    private RectTransform rectTransform;
    private Canvas canvas;
    private Sprite dragSprite;
    private Image ghostImage;

    public Image outline;
    private AudioSource audio;

    public Image partDisplay;
    public GameKey hotkey;
    /// <summary>
    /// Assigned by BuildUIManager so that the elements of one zooid type form a ring in which the
    /// last element points back to the first; type hotkeys walk this ring.
    /// </summary>
    public BuildElementUI nextElement;
    public Text costText;

    // Siphonophore
    private Siphonophore siphonophore;
    private Growth growth;

    // NEW Zooid stuff 
    public List<Zooid> neighborZooids = new List<Zooid>();
    /// <summary>
    /// Reused buffer for OverlapCircleNonAlloc, so at most 16 colliders come back per query.
    /// </summary>
    private Collider2D[] overlapColliders = new Collider2D[16];

    Vector2 growthPosition;
    float growthRotation;

    /// <summary>
    /// The displayed angle, eased toward growthRotation; the second field is SmoothDampAngle's
    /// velocity state.
    /// </summary>
    float growthRotationAnimation, growthRotationAnimationVelocity;
    /// <summary>
    /// Counts R presses since BeginBuilding and is handed to GrowthUtils.UpdateSnap.
    /// </summary>
    int rotationBias = 0;

    /// <summary>
    /// Radius of the prefab's circle collider, used as the base step of the widening neighbor
    /// search.
    /// </summary>
    float overlapRadius;

    private void Awake() {
        audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Must run before the first Update, since Update reads the siphonophore and the ghost;
    /// BuildUIManager calls it right after instantiating the element.
    /// </summary>
    public void Initialize(Zooid zooidPrefab, Siphonophore siphonophore, Canvas canvas) {
        this.ZooidPrefab = zooidPrefab;
        this.siphonophore = siphonophore;

        dragSprite = zooidPrefab.info.UIImage;
        partDisplay.sprite = dragSprite;

        // The ghost is parented to the canvas rather than to this button so it can follow the
        // mouse anywhere. raycastTarget is off so it never intercepts pointer events.
        var ghost = new GameObject("BuildUIGhost", typeof(RectTransform));
        ghost.transform.SetParent(canvas.transform);
        ghostImage = ghost.AddComponent<Image>();
        var rt = ghostImage.rectTransform;
        rt.anchorMax = Vector2.zero;
        rt.anchorMin = Vector2.zero;
        ghostImage.preserveAspect = true;
        ghostImage.raycastTarget = false;
        ghostImage.sprite = dragSprite;
        ghostImage.gameObject.SetActive(false);

        costText.text = siphonophore.GetZooidFullCost(zooidPrefab).ToString();
        rectTransform = this.transform as RectTransform;
        this.canvas = canvas;
        growth = siphonophore.GetComponent<Growth>();

        Mover m = zooidPrefab.GetComponent<Mover>();
        if (m != null)
            SetupMoverArrows(ghost, m);

        overlapRadius = GrowthUtils.CircleColliderRadius(zooidPrefab.CircleCollider);
    }

    /// <summary>
    /// Arrows sit around the ghost at two thirds of the screen height (720 for a 1080 pixel screen)
    /// and are parented to it, so they turn with it. Below 0.2 omnidirectionality there is only a
    /// right arrow, or up and down arrows for sideways movers. From 0.2 to 0.5 there is a full
    /// right arrow plus up, down and left arrows scaled to that value, so 0.3 gives 30% size. At
    /// 0.5 and above all four arrows are 0.75 size.
    /// </summary>
    void SetupMoverArrows(GameObject ghost, Mover mover) {

        float arrowPadding = Camera.main.pixelHeight / 1.5f;
        Transform ghostT = ghost.transform;

        if (mover.omnidirectionality < 0.2f) {
            if (mover.movesSideways) {
                CreateUIArrow(ghostT.position + Vector3.up * arrowPadding, 90, ghostT);
                CreateUIArrow(ghostT.position + Vector3.down * arrowPadding, -90, ghostT);
            } else {
                CreateUIArrow(ghostT.position + Vector3.right * arrowPadding, 0, ghostT);
            }
        } else if (mover.omnidirectionality < 0.5f) {
            CreateUIArrow(ghostT.position + Vector3.right * arrowPadding, 0, ghostT);
            CreateUIArrow(ghostT.position + Vector3.up * arrowPadding, 90, ghostT, scale: mover.omnidirectionality);
            CreateUIArrow(ghostT.position + Vector3.down * arrowPadding, -90, ghostT, scale: mover.omnidirectionality);
            CreateUIArrow(ghostT.position + Vector3.left * arrowPadding, 180, ghostT, scale: mover.omnidirectionality);
        } else {
            CreateUIArrow(ghostT.position + Vector3.right * arrowPadding, 0, ghostT, scale: 0.75f);
            CreateUIArrow(ghostT.position + Vector3.up * arrowPadding, 90, ghostT, scale: 0.75f);
            CreateUIArrow(ghostT.position + Vector3.down * arrowPadding, -90, ghostT, scale: 0.75f);
            CreateUIArrow(ghostT.position + Vector3.left * arrowPadding, 180, ghostT, scale: 0.75f);
        }
    }

    GameObject CreateUIArrow(Vector2 pos, float rot, Transform parent, float scale = 1) {
        GameObject arrow = Instantiate(GameParameters.Instance.UIArrow, pos, Quaternion.Euler(0, 0, rot));
        arrow.transform.SetParent(parent, true);
        arrow.transform.localScale = Vector3.one * scale;
        return arrow;
    }

    /// <summary>
    /// Called from BuildUIManager.UpdateCosts. Unaffordable zooids get a faded red tint, and the
    /// cost is read from the siphonophore again rather than cached.
    /// </summary>
    public void UpdateAvailabilityStatus() {
        if (CanGrow()) {
            partDisplay.color = Color.white;
        } else {
            partDisplay.color = new Color(1f, 0.35f, 0.35f, 0.5f);
        }

        costText.text = siphonophore.GetZooidFullCost(ZooidPrefab).ToString();
    }

    public bool CanGrow() {
        return siphonophore.HasNutrition(siphonophore.GetZooidFullCost(ZooidPrefab));
    }

    /// <summary>
    /// Resets the rotation count so each new pick starts from a bias of zero.
    /// </summary>
    private void BeginBuilding() {
        if (ZooidPrefab.info.GrowthPickupSound != null) {
            PlaySoundEffect(ZooidPrefab.info.GrowthPickupSound);
        }
        ghostImage.gameObject.SetActive(true);
        rotationBias = 0;
    }

    /// <summary>
    /// Hides the ghost and clears neighbor highlights whenever this button is disabled.
    /// </summary>
    public void OnDisable() {
        RemoveGhostImage();
    }

    /// <summary>
    /// Input is handled before the ghost moves, so a click builds with the position and neighbors
    /// from the previous frame, which is where the ghost is drawn.
    /// </summary>
    public void Update() {
        HandleInput();
        UpdateGhostImage();
        UpdateOutline();
    }

    /// <summary>
    /// Runs inside ChangeActiveUIElement, which stores this element as active either way. When the
    /// zooid is unaffordable, the invalid-action sound plays at a fixed pitch and the ghost stays
    /// hidden.
    /// </summary>
    public void BecomeActiveUIElement() {
        if (!CanGrow()) { // Some zooids can't be "picked up" - in this case play a funny sound
            PlaySoundEffect(GameParameters.Instance.uiSoundInvalidAction, 0);
            return;
        }
        BeginBuilding();
    }

    

    private void HandleInput() {
        if (BuildUIManager.ActiveUIElement == this) {

            // Done in the Update to assure no lag between pressing the mouse button and the part appearing
            if (Input.GetMouseButtonDown(0)) {
                TryBuilding();

                // If we can't grow a zooid of this type anymore,
                // finish the growth sequence automatically.
                // This is the max amount of responsiveness.
                if (!CanGrow())
                    BuildUIManager.ChangeActiveUIElement(null);
            }
            // ResetInputAxes clears this frame's button and key states, so scripts that read Input
            // later in the frame see no Escape or right-click.
            if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape)) {
                Input.ResetInputAxes();
                BuildUIManager.ChangeActiveUIElement(null);
            }

            if (Input.GetKeyDown(KeyCode.R)) {
                rotationBias++;
            }
        }
    }

    private void UpdateGhostImage() {
        if (BuildUIManager.ActiveUIElement == this)
            DragGhostImage(Input.mousePosition, rotationBias);
    }

    /// <summary>
    /// The outline pulses on every affordable button while nothing is selected, stays solid on the
    /// selected one and is hidden otherwise.
    /// </summary>
    private void UpdateOutline() {
        if (CanGrow()) {
            if (BuildUIManager.ActiveUIElement == null) {
                var t = GraphicUtils.GetOutlinePulse();
                outline.color = Color.Lerp(Color.clear, Color.white, t);
            } else if (BuildUIManager.ActiveUIElement == this) {
                outline.color = Color.white;
            } else {
                outline.color = Color.clear;
            }
        } else {
            outline.color = Color.clear;
        }
    }

    /// <summary>
    /// Returns early when the zooid is unaffordable, so the ghost and neighbor list keep their last
    /// state.
    /// </summary>
    private void DragGhostImage(Vector3 mousePos, int rotationBias) {
        if (!CanGrow())
            return;
        var cam = Camera.main;
        // ScreenToWorldPoint uses the screen point's z as the distance in front of the camera;
        // only x and y are kept in growthPosition.
        mousePos.z = siphonophore.transform.position.z + 1;
        ghostImage.transform.position = mousePos;
        // The ghost is a square as wide as the screen is high, then scaled to the canvas's
        // world-space scale.
        ghostImage.rectTransform.sizeDelta = new Vector2(Camera.main.pixelHeight, Camera.main.pixelHeight);
        ghostImage.rectTransform.localScale = UIHelper.GetWorldSpaceScale(canvas);
        ghostImage.color = new Color(1, 1, 1, 1f);

        growthPosition = Camera.main.ScreenToWorldPoint(mousePos);

        // If no own zooid is found even at the widest search, the ghost stays at the raw mouse
        // position and growthRotation keeps its previous value.
        FindNeighbors(growthPosition, overlapRadius, neighborZooids);

        if (neighborZooids.Count > 0) {

            GrowthUtils.UpdateSnap(ref growthPosition, ref growthRotation, neighborZooids, ZooidPrefab, siphonophore, rotationBias, null);

            if (neighborZooids.Count > 0) {
                ghostImage.color = Color.white;
            }
        }

        ghostImage.transform.position = Camera.main.WorldToScreenPoint(growthPosition);

        // Unscaled time keeps the easing running whatever Time.timeScale is. SmoothDampAngle takes
        // the short way round, so going from 350° to 10° turns 20° rather than 340°.
        growthRotationAnimation = Mathf.SmoothDampAngle(growthRotationAnimation, growthRotation, ref growthRotationAnimationVelocity, 0.1f, float.MaxValue, Time.unscaledDeltaTime);
        ghostImage.transform.rotation = Math2D.AngleToRotation(growthRotationAnimation);




    }

    /// <summary>
    /// Searches up to 15 widening circles and stops at the first one that contains any zooid of
    /// this siphonophore. Attempt k (1 to 15) uses radius start × k × 0.15; with a collider radius
    /// of 2 that gives 0.3, 0.6 and so on up to 4.5.
    /// </summary>
    void FindNeighbors(Vector2 growthPosition, float startingOverlapRadius, List<Zooid> neighborZooids) {
        neighborZooids.Clear();
        int overlapAttempts = 0;

        // For each attempt grow the range with N %
        while (neighborZooids.Count == 0 && overlapAttempts++ < 15) {
            var overlapRadius = startingOverlapRadius * overlapAttempts * 0.15f; // (don't need to grow this far out past 15)

            int overlaps = Physics2D.OverlapCircleNonAlloc(growthPosition, overlapRadius, overlapColliders, GameLayers.ZooidLayerMask);
            for (int i = 0; i < overlaps; i++) {
                Collider2D other = overlapColliders[i];
                Zooid zooid;
                // An alternative would be to store zooids in a dictionary or hash set, and look them up by gameObject id.
                zooid = other.GetComponent<Zooid>();

                // If the collider isn't one of ours, ignore it
                if (!zooid) {
                    continue;
                }

                // If the zooid isn't another one of our own, ignore it
                if (zooid.Siphonophore != siphonophore) {
                    continue;
                }

                neighborZooids.Add(zooid);
            }
        }
    }

    /// <summary>
    /// Used on drag release: builds at the last ghost position, then clears the selection, which
    /// hides the ghost.
    /// </summary>
    private void EndBuilding() {
        TryBuilding();
        BuildUIManager.ChangeActiveUIElement(null);
    }

    /// <summary>
    /// Does nothing without neighbors, so a click away from the siphonophore places nothing and,
    /// while still affordable, keeps the element selected.
    /// </summary>
    private void TryBuilding() {
        if (neighborZooids.Count > 0) {
            growth.GrowZooid(ZooidPrefab, neighborZooids, growthPosition, growthRotation, true);

            if (ZooidPrefab.info.GrowthPlaceSound != null) {
                PlaySoundEffect(ZooidPrefab.info.GrowthPlaceSound);
            }
        }
    }

    public void DeactivateUIElement() {
        RemoveGhostImage();
    }

    /// <summary>
    /// Unhighlights only the zooids from the latest search; destroyed ones fail Unity's null check
    /// and are skipped.
    /// </summary>
    private void RemoveGhostImage() {
        if (ghostImage != null) {
            ghostImage.gameObject.SetActive(false);
        }

        foreach (var zooid in neighborZooids) {
            if (!zooid)
                continue;
            var gfx = zooid.GetComponent<ZooidGraphics>();
            if (gfx)
                gfx.Unhighlight();
        }
    }    

    /// <summary>
    /// The ghost lives under the canvas, not under this object, so it has to be destroyed
    /// explicitly.
    /// </summary>
    private void OnDestroy() {
        if (ghostImage != null)
            Destroy(ghostImage.gameObject);
    }

    /// <summary>
    /// A left-button drag starts building only when nothing else is selected.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
        if (BuildUIManager.ActiveUIElement != null) {
            return;
        }
        if (eventData.button == PointerEventData.InputButton.Left)
            BuildUIManager.ChangeActiveUIElement(this);

    }

    /// <summary>
    /// Finishes whichever build element is active, which may not be this one.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData) {
        var activeElement = BuildUIManager.ActiveUIElement as BuildElementUI;
        if (activeElement != null) {
            activeElement.EndBuilding();
        }

    }

    /// <summary>
    /// Empty, but the EventSystem delivers begin and end drag events only to objects that also
    /// implement IDragHandler.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left)
            BuildUIManager.ChangeActiveUIElement(this);
    }

    string ITooltipProvider.GetTooltipText() {
        return ZooidDescriptionFormatter.GetDescription(ZooidPrefab);
    }

    /// <summary>
    /// GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so v[3] is the
    /// bottom-right corner. Subtracting (15, -15) places the tooltip 15 units left of that corner
    /// and 15 units above it.
    /// </summary>
    public Vector2 GetTooltipPosition() {

        Vector3[] v = new Vector3[4];
        rectTransform.GetWorldCorners(v);
        return (Vector2)v[3] - new Vector2(1, -1) * 15;
    }

    /// <summary>
    /// Stop cuts off whatever this source is playing. The pitch is then randomized within
    /// ±pitchRange, which is 0.7 to 1.3 by default.
    /// </summary>
    private void PlaySoundEffect(AudioClip sound, float pitchRange = 0.3f) {
        audio.Stop();
        audio.pitch = 1 + Random.Range(-pitchRange, pitchRange);
        audio.PlayOneShot(sound);
    }
}
