/*
 * A pooled screen-space button follows one zooid of a siphonophore during building and lets the
 * player drag, rotate or ungrow that zooid together with its dependents (the zooids
 * GetDisconnectedNodes returns from the head with this zooid left out). Initialize collects the
 * dependents. OnBeginDrag cuts the zooid from its other neighbours, OnDrag, scrolling and
 * LateUpdate run PerformDrag to snap and preview, and OnEndDrag commits through CompleteDrag or
 * undoes everything with RestoreDrag. BuildUIManager.ActiveUIElement lets one element act at a
 * time, and DeactivateUIElement cancels a drag when focus moves elsewhere. Every highlight is
 * recorded in highlitZooids so all of them can be cleared together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ZooidButtonUI : Poolable, IPointerClickHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler, IPointerEnterHandler, IPointerExitHandler, ITooltipProvider, IActivatableUIElement
{
	/// <summary>
	/// The head can't be dragged or ungrown, so the drag handlers and Ungrow return early when this
	/// is true.
	/// </summary>
	private bool ZooidIsHead
	{
		get
		{
			return this.zooid.Siphonophore.Head == this.zooid;
		}
	}

	/// <summary>
	/// True when no element holds focus or this button does, so a drag on another button blocks
	/// clicks, drags and scrolls here.
	/// </summary>
	private bool CanPerformUIActions
	{
		get
		{
			return BuildUIManager.ActiveUIElement == null || BuildUIManager.ActiveUIElement == this;
		}
	}

	private bool UngrowKeyHeld
	{
		get
		{
			return InputManager.GetKey(GameKey.GrowthUngrow);
		}
	}

	private void Awake()
	{
		this.rectTransform = (base.transform as RectTransform);
	}

	/// <summary>
	/// Runs every frame: it places the button over the zooid, eases visibility, animates rotation
	/// while dragging, and otherwise reapplies hover highlights. Camera.main is cached on first
	/// use.
	/// </summary>
	private void LateUpdate()
	{
		if (this.cam == null)
		{
			this.cam = Camera.main;
		}
		if (this.zooid == null)
		{
			return;
		}
		Vector3 position = this.cam.WorldToScreenPoint(this.zooid.transform.position);
		position.z = 0f;
		base.transform.position = position;
		this.rectTransform.sizeDelta = Vector2.one * Camera.main.pixelHeight;
		base.transform.localScale = this.zooidSize * UIHelper.GetWorldSpaceScale(this.manager.Canvas) * 2f;
		// Outside building the target is 1 within highlightDistance world units of the mouse and
		// 0.9 beyond it. With the default 2, a mouse 1.5 units away gives 1. While building the
		// target stays 0.
		float targetVisibility = 0f;
		if (!this.manager.Building)
		{
			Vector2 mouseWorldPosition = this.cam.ScreenToWorldPoint(Input.mousePosition);
			float magnitude = ((Vector2)this.zooid.transform.position - mouseWorldPosition).magnitude;
			targetVisibility = ((magnitude < this.highlightDistance) ? 1f : 0.9f);
		}
		// Unscaled delta time makes the easing independent of Time.timeScale.
		this.visible = Mathf.SmoothDamp(this.visible, targetVisibility, ref this.colorChangeVelocity, 0.1f, float.PositiveInfinity, Time.unscaledDeltaTime);
		if (this.dragging)
		{
			// R raises the rotation bias as scrolling up does, then snaps again from the last
			// snapped position.
			if (Input.GetKeyDown(KeyCode.R))
			{
				this.rotationBias++;
				this.PerformDrag(this.snappedDragPosition);
			}
			// The preview is snapped again only while the animated angle still changes, because
			// the blocked checks depend on where the rotation has put the dependents.
			float previousAnimatedRotation = this.animatedRotation;
			this.animatedRotation = Mathf.SmoothDampAngle(this.animatedRotation, this.targetRotation, ref this.rotationVelocity, 0.1f, float.PositiveInfinity, Time.unscaledDeltaTime);
			if (!Mathf.Approximately(this.animatedRotation, previousAnimatedRotation))
			{
				this.PerformDrag(this.snappedDragPosition);
			}
			this.Rotate(this.animatedRotation);
			return;
		}
		if (this.highlight)
		{
			// Holding the ungrow key previews an ungrow by marking this zooid and every dependent
			// red.
			if (this.UngrowKeyHeld)
			{
				this.UnhighlightZooids();
				foreach (Zooid childZooid in this.childZooids)
				{
					childZooid.Graphics.HighlightWithColor(Color.red, true);
					this.highlitZooids.Add(childZooid);
				}
				this.zooid.Graphics.HighlightWithColor(Color.red, true);
				this.highlitZooids.Add(this.zooid);
				return;
			}
			// Highlights are cleared and reapplied each frame, so the preview follows the ungrow
			// key as it is pressed or released.
			this.UnhighlightZooids();
			foreach (Zooid childZooid in this.childZooids)
			{
				childZooid.Graphics.Highlight(false);
				this.highlitZooids.Add(childZooid);
			}
			this.zooid.Graphics.Highlight(true);
			this.highlitZooids.Add(this.zooid);
		}
	}

	/// <summary>
	/// Called on the prefab. It takes a pooled instance, binds it and returns that instance, which
	/// is released through Despawn.
	/// </summary>
	public ZooidButtonUI Create(Zooid zooid, BuildUIManager manager)
	{
		ZooidButtonUI zooidButtonUI = this.GetInstanceFromPool(Vector3.zero) as ZooidButtonUI;
		zooidButtonUI.Initialize(zooid, manager);
		return zooidButtonUI;
	}

	/// <summary>
	/// Binds the button to a zooid and rebuilds childZooids, the group that moves, rotates and
	/// ungrows with it. The list is cleared first because a pooled instance keeps its contents from
	/// earlier use.
	/// </summary>
	private void Initialize(Zooid zooid, BuildUIManager manager)
	{
		this.zooid = zooid;
		this.siphonophore = zooid.Siphonophore;
		this.manager = manager;
		this.growth = this.siphonophore.GetComponent<Growth>();
		base.transform.SetParent(manager.transform, false);
		this.childZooids.Clear();
		this.siphonophore.connections.GetDisconnectedNodes(this.siphonophore.Head, this.childZooids, zooid);
		this.highlight = false;
		// The collider radius sets the button's scale in LateUpdate.
		this.zooidSize = zooid.CircleCollider.radius;
	}

	public void Despawn()
	{
		base.transform.SetParent(null);
		this.Deinstantiate();
	}

	/// <summary>
	/// Returns the z Euler angle in degrees, in the range 0 to 360.
	/// </summary>
	private float GetZooidRotation(Zooid zooid)
	{
		return zooid.transform.rotation.eulerAngles.z;
	}

	/// <summary>
	/// Clicks are ignored while dragging. Otherwise a right click, or any click with the ungrow key
	/// held, ungrows the group.
	/// </summary>
	public void OnPointerClick(PointerEventData data)
	{
		if (!this.CanPerformUIActions)
		{
			return;
		}
		if (this.dragging)
		{
			return;
		}
		if (this.UngrowKeyHeld || data.button == PointerEventData.InputButton.Right)
		{
			this.Ungrow();
		}
	}

	/// <summary>
	/// Only sets the flag; LateUpdate applies the hover highlights.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!this.manager.Building)
		{
			this.highlight = true;
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		this.UnhighlightZooids();
		this.highlight = false;
	}

	/// <summary>
	/// Starts a drag with the left button only. It records the original position and rotation, then
	/// removes the connections to neighbours that are not dependents and stores them so RestoreDrag
	/// can add exactly those back. The collider is disabled so the moving zooid is absent from
	/// Physics2D queries until the drag ends.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
		{
			return;
		}
		if (!this.CanPerformUIActions)
		{
			return;
		}
		if (this.ZooidIsHead)
		{
			return;
		}
		this.originalPosition = this.zooid.transform.position;
		this.originalRotation = this.GetZooidRotation(this.zooid);
		this.targetRotation = this.originalRotation;
		this.animatedRotation = this.originalRotation;
		this.dragging = true;
		// Camera following stays suspended until the drag ends or is cancelled.
		CameraFollow.Instance.suspend = true;
		Graph connections = this.siphonophore.connections;
		this.originalConnections.Clear();
		// The loop runs from the end so it stays valid even if RemoveConnection also removes
		// entries from zooid.neighbors.
		for (int i = this.zooid.neighbors.Count - 1; i >= 0; i--)
		{
			Zooid neighbor = this.zooid.neighbors[i];
			if (!this.childZooids.Contains(neighbor))
			{
				connections.RemoveConnection(this.zooid, neighbor);
				this.originalConnections.Add(neighbor);
				neighbor.Graphics.UpdateConnectionBackgrounds();
			}
		}
		this.highlight = true;
		this.zooid.Graphics.UpdateConnectionBackgrounds();
		this.zooid.CircleCollider.enabled = false;
		// Taking focus makes CanPerformUIActions false on every other element until the drag ends.
		BuildUIManager.ChangeActiveUIElement(this);
	}

	public void BecomeActiveUIElement()
	{
	}

	/// <summary>
	/// Cancels a drag in progress when focus is taken away. The group is restored, and focus is
	/// cleared only if this button still holds it.
	/// </summary>
	public void DeactivateUIElement()
	{
		if (this.dragging)
		{
			this.RestoreDrag();
			this.dragging = false;
			CameraFollow.Instance.suspend = false;
			this.UnhighlightZooids();
			this.zooid.Graphics.UpdateConnectionBackgrounds();
			this.zooid.CircleCollider.enabled = true;
			if (BuildUIManager.ActiveUIElement == this)
			{
				BuildUIManager.ChangeActiveUIElement(null);
			}
		}
	}

	/// <summary>
	/// If the commit fails the group goes back to where it started. In every case the drag flag,
	/// camera, highlights, collider and focus are reset.
	/// </summary>
	public void OnEndDrag(PointerEventData eventData)
	{
		if (!this.CanPerformUIActions)
		{
			return;
		}
		if (this.ZooidIsHead)
		{
			return;
		}
		if (!this.dragging)
		{
			return;
		}
		// CompleteDrag returns false only when no connectable zooid lies near the drop point.
		if (!this.CompleteDrag(this.snappedDragPosition))
		{
			this.RestoreDrag();
		}
		this.dragging = false;
		CameraFollow.Instance.suspend = false;
		this.UnhighlightZooids();
		this.zooid.Graphics.UpdateConnectionBackgrounds();
		this.zooid.CircleCollider.enabled = true;
		BuildUIManager.ChangeActiveUIElement(null);
	}

	/// <summary>
	/// Commits a drop. It moves and rotates the group, collects connectable zooids within 0.25
	/// units (leaving out dependents) and snaps again. If no dependent is blocked, it rewires the
	/// graph so the zooid connects to those zooids plus any dependents it already touched. It
	/// returns false when nothing is in range; when a dependent is blocked it restores the group
	/// itself and returns true.
	/// </summary>
	private bool CompleteDrag(Vector2 position)
	{
		this.DragTo(position);
		this.Rotate(this.targetRotation);
		List<Zooid> connectableZooidsNearPosition = GrowthUtils.GetConnectableZooidsNearPosition(this.siphonophore, this.zooid, position, 0.25f);
		foreach (Zooid childZooid in this.childZooids)
		{
			connectableZooidsNearPosition.Remove(childZooid);
		}
		if (connectableZooidsNearPosition.Count <= 0)
		{
			return false;
		}
		// Dependents that were direct neighbours are remembered so that they can be reconnected
		// after RemoveNode below.
		List<Zooid> neighboringChildZooids = new List<Zooid>();
		foreach (Zooid childZooid in this.childZooids)
		{
			if (this.zooid.neighbors.Contains(childZooid))
			{
				neighboringChildZooids.Add(childZooid);
			}
		}
		GrowthUtils.UpdateSnap(ref position, ref this.targetRotation, connectableZooidsNearPosition, this.zooid, this.siphonophore, this.rotationBias, null);
		bool blocked = false;
		foreach (Zooid childZooid in this.childZooids)
		{
			blocked = GrowthUtils.IsBlocked(this.siphonophore, childZooid, childZooid.transform.position, this.childZooids);
			if (blocked)
			{
				break;
			}
		}
		if (connectableZooidsNearPosition.Count == 0 || blocked)
		{
			this.RestoreDrag();
			return true;
		}
		foreach (Zooid neighboringChildZooid in neighboringChildZooids)
		{
			if (!connectableZooidsNearPosition.Contains(neighboringChildZooid))
			{
				connectableZooidsNearPosition.Add(neighboringChildZooid);
			}
		}
		// The zooid and then its dependents, in childZooids order, are moved to the end of the
		// siphonophore's zooid list.
		this.siphonophore.ResetDeformable();
		this.siphonophore.zooids.Remove(this.zooid);
		foreach (Zooid childZooid in this.childZooids)
		{
			this.siphonophore.zooids.Remove(childZooid);
		}
		this.siphonophore.zooids.Add(this.zooid);
		foreach (Zooid childZooid in this.childZooids)
		{
			this.siphonophore.zooids.Add(childZooid);
		}
		Graph connections = this.siphonophore.connections;
		// Connections are rebuilt from scratch: after RemoveNode, one connection is added to each
		// snap target and to each previously adjacent dependent.
		connections.RemoveNode(this.zooid);
		foreach (Zooid zooidB in connectableZooidsNearPosition)
		{
			connections.AddConnection(this.zooid, zooidB);
		}
		this.growth.UpdateBlueprint();
		this.siphonophore.UpdateStructureData();
		return true;
	}

	/// <summary>
	/// Dependents are ungrown before the zooid itself, and the blueprint is updated once at the
	/// end.
	/// </summary>
	private void Ungrow()
	{
		if (this.ZooidIsHead)
		{
			return;
		}
		foreach (Zooid zooid in this.childZooids)
		{
			zooid.Ungrow();
		}
		this.zooid.Ungrow();
		this.growth.UpdateBlueprint();
	}

	/// <summary>
	/// Moves the group back and turns it to the original angle. Rotate measures from the zooid's
	/// current angle, so the dependents swing back by the same delta around the restored pivot. The
	/// connections removed in OnBeginDrag are then added back.
	/// </summary>
	private void RestoreDrag()
	{
		this.DragTo(this.originalPosition);
		this.Rotate(this.originalRotation);
		Graph connections = this.siphonophore.connections;
		foreach (Zooid zooid in this.originalConnections)
		{
			connections.AddConnection(this.zooid, zooid);
			zooid.Graphics.UpdateConnectionBackgrounds();
		}
	}

	/// <summary>
	/// Converts the pointer to world space and previews the drop; nothing is committed until
	/// OnEndDrag.
	/// </summary>
	public void OnDrag(PointerEventData eventData)
	{
		if (!this.CanPerformUIActions)
		{
			return;
		}
		if (this.ZooidIsHead)
		{
			return;
		}
		if (!this.dragging)
		{
			return;
		}
		Vector3 position = this.cam.ScreenToWorldPoint(eventData.position);
		this.PerformDrag(position);
	}

	/// <summary>
	/// Widens the search radius in 15 equal steps up to startingOverlapRadius and stops at the
	/// first step that finds a connectable zooid not in except, so the closest candidates are
	/// chosen. With 0.5 the radii run about 0.033, 0.067, and so on up to 0.5. The list stays empty
	/// if all 15 steps find nothing.
	/// </summary>
	private static void FindNeighbors(Vector2 growthPosition, Zooid zooid, float startingOverlapRadius, List<Zooid> neighborZooids, List<Zooid> except)
	{
		neighborZooids.Clear();
		int attempt = 0;
		// The increment follows the comparison, so attempt is 1 on the first pass and 15 on the
		// last.
		while (neighborZooids.Count == 0 && attempt++ < 15)
		{
			float radius = startingOverlapRadius * attempt / 15f;
			neighborZooids.AddRange(GrowthUtils.GetConnectableZooidsNearPosition(zooid.Siphonophore, zooid, growthPosition, radius));
			foreach (Zooid excludedZooid in except)
			{
				neighborZooids.Remove(excludedZooid);
			}
		}
	}

	/// <summary>
	/// Preview step: it finds nearby attach targets, snaps position and rotation with the current
	/// bias, marks blocked dependents red and moves the group there. It then highlights either the
	/// targets and the zooid, or, when none were found, every other connectable zooid as a possible
	/// destination. The snapped values are stored so that rotation changes and CompleteDrag start
	/// from the same point.
	/// </summary>
	private void PerformDrag(Vector2 position)
	{
		this.UnhighlightZooids();
		List<Zooid> neighbors = new List<Zooid>();
		ZooidButtonUI.FindNeighbors(position, this.zooid, 0.5f, neighbors, this.childZooids);
		// The snapped angle only becomes the target; LateUpdate eases animatedRotation toward it
		// and applies it with Rotate.
		float snappedRotation = this.targetRotation;
		GrowthUtils.UpdateSnap(ref position, ref snappedRotation, neighbors, this.zooid, this.siphonophore, this.rotationBias, this.childZooids);
		foreach (Zooid childZooid in this.childZooids)
		{
			if (GrowthUtils.IsBlocked(this.siphonophore, childZooid, childZooid.transform.position, this.childZooids))
			{
				childZooid.Graphics.HighlightWithColor(Color.red, false);
				this.highlitZooids.Add(childZooid);
			}
		}
		this.DragTo(position);
		this.snappedDragPosition = position;
		this.targetRotation = snappedRotation;
		if (neighbors.Count > 0)
		{
			this.targetRotation = snappedRotation;
			foreach (Zooid neighbor in neighbors)
			{
				neighbor.Graphics.Highlight(false);
				this.highlitZooids.Add(neighbor);
			}
			this.zooid.Graphics.Highlight(false);
			this.highlitZooids.Add(this.zooid);
			return;
		}
		foreach (Zooid otherZooid in this.siphonophore.zooids)
		{
			if (GrowthUtils.CanConnectTo(otherZooid))
			{
				if (!(otherZooid == this.zooid))
				{
					if (!this.childZooids.Contains(otherZooid))
					{
						otherZooid.Graphics.Highlight(true);
						this.highlitZooids.Add(otherZooid);
					}
				}
			}
		}
	}

	/// <summary>
	/// Scrolling up raises rotationBias and any other scroll lowers it, then the preview is snapped
	/// again from the last snapped position.
	/// </summary>
	public void OnScroll(PointerEventData eventData)
	{
		if (!this.CanPerformUIActions)
		{
			return;
		}
		if (!this.dragging)
		{
			return;
		}
		if (eventData.scrollDelta.y > 0f)
		{
			this.rotationBias++;
		}
		else
		{
			this.rotationBias--;
		}
		this.PerformDrag(this.snappedDragPosition);
	}

	/// <summary>
	/// Moves the zooid and every dependent by the same offset, keeping the zooid's z, so the group
	/// keeps its shape. SyncTransforms passes the new transforms to Physics2D so queries that
	/// follow see them.
	/// </summary>
	private void DragTo(Vector3 position)
	{
		Vector3 zooidPosition = this.zooid.transform.position;
		Vector3 targetPosition = position;
		targetPosition.z = zooidPosition.z;
		Vector3 translation = targetPosition - zooidPosition;
		foreach (Zooid zooid in this.childZooids)
		{
			zooid.transform.position += translation;
		}
		this.zooid.transform.position += translation;
		Physics2D.SyncTransforms();
	}

	/// <summary>
	/// Sets the zooid to the given angle and swings each dependent around the zooid's position by
	/// the shortest signed difference. Going from 350 to 10 degrees, DeltaAngle gives +20, not
	/// -340.
	/// </summary>
	private void Rotate(float angle)
	{
		float zooidRotation = this.GetZooidRotation(this.zooid);
		Vector3 position = this.zooid.transform.position;
		this.zooid.transform.rotation = Math2D.AngleToRotation(angle);
		foreach (Zooid zooid in this.childZooids)
		{
			float rotationDelta = Mathf.DeltaAngle(zooidRotation, angle);
			zooid.transform.RotateAround(position, Vector3.forward, rotationDelta);
		}
		Physics2D.SyncTransforms();
	}

	/// <summary>
	/// Each highlight this class applies is recorded in highlitZooids, so this clears them all.
	/// </summary>
	private void UnhighlightZooids()
	{
		foreach (Zooid zooid in this.highlitZooids)
		{
			zooid.Graphics.Unhighlight();
		}
		this.highlitZooids.Clear();
	}

	/// <summary>
	/// The refund shown is the sum of UngrowthNutrition over the zooid and its dependents: a zooid
	/// worth 3 with two dependents worth 2 each shows 7. The head gets no drag or ungrow hint.
	/// </summary>
	public string GetTooltipText()
	{
		int ungrowthNutrition = this.zooid.UngrowthNutrition;
		foreach (Zooid zooid in this.childZooids)
		{
			ungrowthNutrition += zooid.UngrowthNutrition;
		}
		string text = ZooidDescriptionFormatter.GetStatusDescription(this.zooid);
		if (!this.ZooidIsHead)
		{
			text = string.Concat(new string[]
			{
				text,
				"\n<color=orange>Drag</color> to Reposition\n\n<color=orange>Shift + LMB</color> or <color=orange>RMB</color> to <color=red>Ungrow</color> for <color=#ADFF2F>",
				ungrowthNutrition.ToString(),
				" Nutrition</color>"
			});
		}
		return text;
	}

	/// <summary>
	/// While dragging, the tooltip is sent to float.MaxValue on both axes so it is out of view.
	/// Otherwise it sits diagonally beside the zooid, offset by the collider radius.
	/// </summary>
	public Vector2 GetTooltipPosition()
	{
		Vector2 besideZooid = (Vector2)this.rectTransform.position + Vector2.one * this.zooid.CircleCollider.radius;
		Vector2 offscreen = Vector2.one * float.MaxValue;
		return this.dragging ? offscreen : besideZooid;
	}

	private RectTransform rectTransform;

	private Zooid zooid;

	private BuildUIManager manager;

	private Growth growth;

	private Siphonophore siphonophore;

	private Camera cam;

	/// <summary>
	/// Eased toward 0, 0.9 or 1 in LateUpdate.
	/// </summary>
	private float visible;

	[SerializeField]
	private float highlightDistance = 2f;

	/// <summary>
	/// Set on hover or at the start of a drag; LateUpdate reapplies the hover highlights while it
	/// is true.
	/// </summary>
	private bool highlight;

	private float colorChangeVelocity;

	private bool dragging;

	private Vector3 originalPosition;

	/// <summary>
	/// Last position the snap produced, reused when only the rotation changes.
	/// </summary>
	private Vector3 snappedDragPosition;

	private float originalRotation;

	private float animatedRotation;

	/// <summary>
	/// Snapped angle; animatedRotation eases toward it and is what Rotate applies while dragging.
	/// </summary>
	private float targetRotation;

	/// <summary>
	/// Passed to UpdateSnap and changed by scrolling and R; it is never reset between drags.
	/// </summary>
	private int rotationBias;

	/// <summary>
	/// Neighbours cut off in OnBeginDrag, reconnected by RestoreDrag.
	/// </summary>
	private List<Zooid> originalConnections = new List<Zooid>();

	private List<Zooid> childZooids = new List<Zooid>();

	private List<Zooid> highlitZooids = new List<Zooid>();

	private float zooidSize;

	private float rotationVelocity;
}
