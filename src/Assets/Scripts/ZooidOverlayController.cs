/*
 * Keeps one overlay per zooid of the main siphonophore. On start and on every structure change,
 * all existing overlays are removed and a new one is created at each zooid's screen position,
 * parented under this object and refreshed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZooidOverlayController : MonoBehaviour
{
	private void Start()
	{
		MainSiphonophore.Instance.onStructureChanged += this.RegenerateOverlays;
		this.RegenerateOverlays();
	}

	private void RegenerateOverlays()
	{
		foreach (ZooidUIOverlay overlay in this.overlays)
		{
			overlay.Remove();
		}
		this.overlays.Clear();
		foreach (Zooid zooid in MainSiphonophore.Instance.zooids)
		{
			ZooidUIOverlay overlay = this.overlayPrefab.Create(Camera.main.WorldToScreenPoint(zooid.transform.position), zooid);
			overlay.transform.SetParent(base.transform, false);
			overlay.UpdateZooidOverlay();
			this.overlays.Add(overlay);
		}
	}

	public ZooidUIOverlay overlayPrefab;

	private List<ZooidUIOverlay> overlays = new List<ZooidUIOverlay>();
}
