/*
 * Creates one SkillUIElement for each skill binding of the main siphonophore's PlayerControls, as
 * children of this transform. Start throws if there is no main siphonophore, then subscribes to
 * binding changes. Each change only adds slots until their count matches the bindings; existing
 * slots are never removed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Initializes the skill UI layout, spawning individual skillUIs per skill slot.
/// </summary>
public class SkillUIManager : MonoBehaviour
{
    [SerializeField] SkillUIElement skillUI;

    private PlayerControls targetControls;
    private int skillSlotCount;
    // Start is called before the first frame update
    void Start()
    {
        Siphonophore sipho = MainSiphonophore.Instance;
        if (sipho == null)
            throw new System.Exception("Main Siphonophore missing for skill UI.");
        targetControls = sipho.GetComponent<PlayerControls>();
        targetControls.onBindingsChanged += RegenerateUI;
        RegenerateUI();
    }

    private void OnDestroy()
    {
        if (targetControls != null)
            targetControls.onBindingsChanged -= RegenerateUI;
    }

    void RegenerateUI()
    {
        if (targetControls == null)
            return;

        while (skillSlotCount < targetControls.GetCurrentSkillBindings().Count)
        {
            AddSkillSlot();
        }
    }

    void AddSkillSlot()
    {
        var newInstance = Instantiate(skillUI);
        newInstance.transform.SetParent(transform, false);
        // The running count becomes the slot's binding index, so slots map to bindings 0, 1, 2 in
        // the order they are created.
        newInstance.Initialize(skillSlotCount, targetControls);
        skillSlotCount += 1;
    }
}
