/*
 * Takes over CameraFollow while growing, framing a fixed 5 × 5 view centred on the follow view
 * plus a drag offset. A left-button drag on empty space pans the offset, but only when the pointer
 * is not over UI and the build manager is not building. Past one view width or height, the offset
 * is eased back rather than hard-stopped. The follow speed multiplier ramps from 1 down to 0.1
 * over half a second after enabling and is reset to 1 on disable.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GrowingCameraManager : MonoBehaviour {

  private Vector2 viewDimensions = new Vector2(5f, 5f);
  private Vector2 viewOffset = Vector2.zero;
  private Vector2 previousPointerPosition;

  private BuildUIManager growManager;
  private CameraFollow cameraFollow;
  private float enableTime;
  private bool draggingView;
  private AnimationCurve easeInCurve;

  private void Awake() {
    // Linear from 1 at 0 s to 0.1 at 0.5 s and held at 0.1 afterwards; at 0.25 s it gives 0.55.
    easeInCurve = AnimationCurve.Linear(0f, 1f, 0.5f, 0.1f);
    easeInCurve.postWrapMode = WrapMode.Clamp;
    growManager = GetComponent<BuildUIManager>();
  }

  private void OnEnable() {
    cameraFollow = CameraFollow.Instance;
    if(!cameraFollow)
      return;
    cameraFollow.useCustomView = true;
    cameraFollow.customView = GetViewRect();
    cameraFollow.viewChangeTimeMultiplier = easeInCurve.Evaluate(0);
    enableTime = Time.unscaledTime;
  }

  private void OnDisable() {
    if(!cameraFollow)
      return;
    cameraFollow.useCustomView = false;
    cameraFollow.viewChangeTimeMultiplier = 1f;
    draggingView = false;
  }

  private void Update() {
    if(!cameraFollow)
      return;
    cameraFollow.viewChangeTimeMultiplier = easeInCurve.Evaluate(Time.unscaledTime - enableTime);
    Rect view = cameraFollow.view;

    if(Input.GetMouseButtonDown(0) && !growManager.Building && !EventSystem.current.IsPointerOverGameObject())
      draggingView = true;
    if(Input.GetMouseButtonUp(0))
      draggingView = false;
    // Recording the pointer on press gives the first drag frame a zero delta instead of a jump.
    if(Input.GetMouseButtonDown(0))
      previousPointerPosition = GetPointerPosition();

    if(draggingView && !growManager.Building) {
      Vector2 pointerPosition = GetPointerPosition();
      // Pointer coordinates lie in −0.5 to 0.5, and the subtraction makes the view move opposite
      // to the pointer. The (1 + magnitude) factor speeds up fast drags: a 0.1 delta becomes 0.5
      // and then 0.75.
      Vector2 movement = (previousPointerPosition - pointerPosition) * 5;
      movement *= (1 + movement.magnitude);

      viewOffset += movement;

      Vector2 newOffset = viewOffset;

      newOffset.x = Mathf.Clamp(viewOffset.x, -view.width, view.width);
      newOffset.y = Mathf.Clamp(viewOffset.y, -view.height, view.height);

      Vector2 discrepancy = newOffset - viewOffset;
      // Only 10 × deltaTime of the overshoot is removed each frame, about a sixth at 60 fps, so
      // over-dragging springs back smoothly.
      viewOffset = viewOffset + discrepancy * Time.unscaledDeltaTime * 10;

      previousPointerPosition = pointerPosition;
    }

    cameraFollow.customView = GetViewRect();
  }

  private Rect GetViewRect() {
    Rect view = cameraFollow.view;
    return new Rect{ size = viewDimensions, center = view.center + viewOffset };
  }

  private Vector2 GetPointerPosition() {
    Vector2 pointerPosition = Camera.main.ScreenToViewportPoint(Input.mousePosition);
    pointerPosition = new Vector2(Mathf.Clamp01(pointerPosition.x), Mathf.Clamp01(pointerPosition.y));
    // Centring on zero lets GetViewRect add the offset directly to the view's centre.
    pointerPosition -= Vector2.one / 2;
    return pointerPosition;
  }
}
