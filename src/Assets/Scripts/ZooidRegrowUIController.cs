/*
 * Shows a ghost image for each zooid the main siphonophore's growth will regrow, rebuilding the
 * set on start and on every structure change. Each LateUpdate places every ghost at its position
 * and rotation relative to the siphonophore, scales it to the canvas and fades it with
 * BuildUITransition.transitionState. growthInfo and activeUIs are parallel lists read by the same
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZooidRegrowUIController : MonoBehaviour
{
	private void Start()
	{
		this.canvas = base.GetComponentInParent<Canvas>();
		MainSiphonophore.Instance.onStructureChanged += this.RegenerateUngrownZooidUI;
		this.RegenerateUngrownZooidUI();
	}

	private void LateUpdate()
	{
		// Updates stop once the build UI stays hidden, but the first hidden frame still runs, so
		// the ghosts reach zero alpha and stop taking raycasts.
		bool visible = BuildUITransition.transitionState > 0f;
		if (!visible && !this.previouslyVisible)
		{
			this.previouslyVisible = visible;
			return;
		}
		this.previouslyVisible = visible;
		if (MainSiphonophore.Instance != null)
		{
			for (int i = 0; i < this.growthInfo.Count; i++)
			{
				this.UpdateGrowthGhost(this.activeUIs[i], this.growthInfo[i]);
			}
			return;
		}
		this.RemoveGhosts();
	}

	private void RegenerateUngrownZooidUI()
	{
		this.growthInfo = MainSiphonophore.Instance.growth.GetAllZooidsToBeRegrown();
		this.RemoveGhosts();
		// RemoveGhosts only returns elements to the pool, so the list is cleared here before it is
		// refilled.
		this.activeUIs.Clear();
		for (int i = 0; i < this.growthInfo.Count; i++)
		{
			ZooidRegrowUIElement zooidRegrowUIElement = this.prefab.Create(this.growthInfo[i].pos, this.growthInfo[i].prefab.info.UIImage);
			zooidRegrowUIElement.transform.SetParent(base.transform, false);
			this.UpdateGrowthGhost(zooidRegrowUIElement, this.growthInfo[i]);
			this.activeUIs.Add(zooidRegrowUIElement);
		}
	}

	private void RemoveGhosts()
	{
		foreach (ZooidRegrowUIElement zooidRegrowUIElement in this.activeUIs)
		{
			zooidRegrowUIElement.Remove();
		}
	}

	private void UpdateGrowthGhost(ZooidRegrowUIElement target, Growth.ZooidGrowthInfo info)
	{
		Siphonophore mainSiphonophore = MainSiphonophore.Instance;
		float transition = BuildUITransition.transitionState;
		// info.pos is treated as local to the siphonophore, converted to world space and then to
		// screen space.
		target.transform.position = Camera.main.WorldToScreenPoint(mainSiphonophore.transform.TransformPoint(info.pos));
		target.transform.rotation = Math2D.AngleToRotation(mainSiphonophore.Rotation + info.rotation);
		target.rect.localScale = UIHelper.GetWorldSpaceScale(this.canvas);
		target.rect.sizeDelta = Vector2.one * Camera.main.pixelHeight;
		Color color = target.image.color;
		// Alpha is half the transition, so at full transition a ghost is 0.5 opaque; below 0.1 it
		// stops receiving raycasts.
		color.a = transition / 2f;
		target.image.color = color;
		if (transition < 0.1f)
		{
			target.image.raycastTarget = false;
			return;
		}
		target.image.raycastTarget = true;
	}

	public ZooidRegrowUIElement prefab;

	private List<Growth.ZooidGrowthInfo> growthInfo;

	private List<ZooidRegrowUIElement> activeUIs = new List<ZooidRegrowUIElement>();

	private Canvas canvas;

	private bool previouslyVisible;
}
