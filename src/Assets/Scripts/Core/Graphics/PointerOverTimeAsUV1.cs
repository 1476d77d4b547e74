/*
 * Writes a running time value into every vertex's uv1 for the material to read, so the graphic
 * animates while hovered. The clock's rate ramps up toward 1 on pointer enter and back down to 0
 * on exit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A Graphic effect to mimic On_Mouse_Over
/// </summary>
[AddComponentMenu("UI/Effects/Pointer Over Time As UV1",16)]
public class PointerOverTimeAsUV1 : BaseMeshEffect, IPointerEnterHandler, IPointerExitHandler
{
    bool hover;
    float time;
    float timeMultiplier;
    [SerializeField]
    float timeMultiplierChangeSpeed;

    protected override void Awake()
    {
        base.Awake();
        // A random start keeps several elements from animating in sync.
        time = Random.Range(0, 100);
    }

    void Update()
    {
		// The mesh is rebuilt only while the clock is running.
		if(timeMultiplier > 0)
		{
			time += timeMultiplier * Time.unscaledDeltaTime;
            graphic.SetVerticesDirty();
        }
        // Unscaled time keeps the hover effect running during pause; for example, a change speed
        // of 2 reaches full rate in 0.5 s.
        float change = timeMultiplierChangeSpeed * Time.unscaledDeltaTime * (hover ? 1 : -1);
        timeMultiplier = Mathf.Clamp01(timeMultiplier + change);
    }


    public override void ModifyMesh(VertexHelper vh)
    {
        UIVertex v;
        v = new UIVertex();
        for (int i = 0; i < vh.currentVertCount; i++)
        {
            vh.PopulateUIVertex(ref v, i);
            v.uv1 = new Vector2(time, time);
            vh.SetUIVertex(v, i);
        }

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hover = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hover = false;
    }
}
