/*
 * Shows a zooid's UI image at that zooid's screen position, moved again every LateUpdate while a
 * zooid is bound. Create binds a zooid to a pooled instance, UpdateZooidOverlay refreshes the
 * sprite and status text, and Remove unbinds before pooling.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZooidUIOverlay : Poolable, ITooltipProvider
{
	private void Awake()
	{
		this.image = base.GetComponent<Image>();
	}

	private void LateUpdate()
	{
		if (this.zooid == null)
		{
			return;
		}
		this.UpdatePos();
	}

	public ZooidUIOverlay Create(Vector3 screenPos, Zooid zooid)
	{
		ZooidUIOverlay zooidUIOverlay = this.GetInstanceFromPool(screenPos) as ZooidUIOverlay;
		zooidUIOverlay.zooid = zooid;
		return zooidUIOverlay;
	}

	public void UpdateZooidOverlay()
	{
		if (this.zooid == null)
		{
			return;
		}
		this.UpdatePos();
		this.image.sprite = this.zooid.info.UIImage;
		this.status = ZooidDescriptionFormatter.GetStatusDescription(this.zooid);
	}

	private void UpdatePos()
	{
		base.transform.position = Camera.main.WorldToScreenPoint(this.zooid.transform.position);
	}

	public void Remove()
	{
		// Cleared first so that LateUpdate stops following the zooid once this is pooled.
		this.zooid = null;
		this.Deinstantiate();
	}

	public string GetTooltipText()
	{
		// Status is set only in UpdateZooidOverlay, so the tooltip gets fresh text rather than a
		// stale or null one.
		this.UpdateZooidOverlay();
		return this.status;
	}

	public Vector2 GetTooltipPosition()
	{
		return base.transform.position;
	}

	public Image image;

	private Zooid zooid;

	private string status;
}
