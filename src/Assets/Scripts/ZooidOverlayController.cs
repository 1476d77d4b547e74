using System.Collections.Generic;
using UnityEngine;

public class ZooidOverlayController : MonoBehaviour
{
	public ZooidOverlayController()
	{
	}

	private void Start()
	{
		MainSiphonophore.Instance.onStructureChanged += this.RegenerateOverlays;
		this.RegenerateOverlays();
	}

	private void RegenerateOverlays()
	{
		foreach (ZooidUIOverlay zooidUIOverlay in this.overlays)
		{
			zooidUIOverlay.Remove();
		}
		this.overlays.Clear();
		foreach (Zooid zooid in MainSiphonophore.Instance.zooids)
		{
			ZooidUIOverlay zooidUIOverlay2 = this.overlayPrefab.Create(Camera.main.WorldToScreenPoint(zooid.transform.position), zooid);
			zooidUIOverlay2.transform.SetParent(base.transform, false);
			zooidUIOverlay2.UpdateZooidOverlay();
			this.overlays.Add(zooidUIOverlay2);
		}
	}

	public ZooidUIOverlay overlayPrefab;

	private List<ZooidUIOverlay> overlays = new List<ZooidUIOverlay>();
}
