/*
 * Pooled UI image marking a zooid that is waiting to regrow, with a fixed tooltip at its own
 * position. Create is called on the prefab and returns a pool instance with its sprite set, and
 * Remove hands it back. image and rect are fetched in Awake and then set by the controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZooidRegrowUIElement : Poolable, ITooltipProvider
{
	private void Awake()
	{
		this.image = base.GetComponent<Image>();
		this.rect = base.GetComponent<RectTransform>();
	}

	public ZooidRegrowUIElement Create(Vector3 pos, Sprite spr)
	{
		ZooidRegrowUIElement zooidRegrowUIElement = this.GetInstanceFromPool(pos) as ZooidRegrowUIElement;
		zooidRegrowUIElement.image.sprite = spr;
		return zooidRegrowUIElement;
	}

	public void UpdatePos(Vector3 pos, Quaternion rot)
	{
		base.transform.position = pos;
		base.transform.rotation = rot;
	}

	public void Remove()
	{
		this.Deinstantiate();
	}

	public string GetTooltipText()
	{
		return "This zooid was destroyed and it will use nutrition to regrow automatically";
	}

	public Vector2 GetTooltipPosition()
	{
		return base.transform.position;
	}

	public Image image;

	public RectTransform rect;
}
