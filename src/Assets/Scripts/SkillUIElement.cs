/*
 * Drives one skill slot in the UI, tied by index to a PlayerControls key binding. Initialize must
 * run first. It builds a hidden drag ghost image, finds the SkillManager on the player and
 * subscribes to binding changes so the slot re-reads its skill and key. Every frame the background
 * colour, sprite and cooldown fill reflect the skill's cooldown and resources. Hovering highlights
 * the zooids that provide the skill. In build mode, dragging onto another slot swaps the two slots
 * and a click starts a rebind; outside build mode a click activates the skill. The slot also
 * supplies tooltip text and position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// GameObject containing Unity UI layout elements.
/// </summary>
public class SkillUIElement : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, ITooltipProvider, IPointerEnterHandler, IPointerExitHandler
{
    Text skillText;
    [SerializeField] Image backgroundImage;
    [SerializeField] Image skillImage;
    [SerializeField] Image cooldownImage;

    [SerializeField] PlayerControls player;
    [SerializeField] SkillManager skillManager;

    private KeyCode targetKey;
    private Skill targetSkill;

    private int index;
    private Image dragGhost;
    private RectTransform rectTransform;

    [SerializeField] Color skillNeutral;
    [SerializeField] Sprite skillNeutralSprite;
    [SerializeField] Color skillAvailable;
    [SerializeField] Sprite skillAvailableSprite;
    [SerializeField] Color skillOutOfEnergy;
    [SerializeField] Sprite skillOutOfEnergySprite;

    public void Initialize(int index, PlayerControls controls)
    {
        skillText = GetComponentInChildren<Text>(true);

        GameObject ghost = new GameObject("SkillUIGhost", typeof(RectTransform));
        ghost.SetActive(false);
        ghost.transform.SetParent(transform.parent.parent, false);

        dragGhost = ghost.AddComponent<Image>();
        // Because raycasting is off, the ghost never appears in eventData.hovered, so OnEndDrag
        // only finds the slots under the pointer.
        dragGhost.raycastTarget = false;
        dragGhost.preserveAspect = true;
        dragGhost.transform.rotation = skillImage.transform.rotation;
        ghost.GetComponent<RectTransform>().sizeDelta = Vector2.one * 50;

        targetKey = controls.GetSkillBindingAt(index).binding;

        this.index = index;
        player = controls;
        skillManager = player.GetComponent<SkillManager>();
        player.onBindingsChanged += RegenerateUI;

        rectTransform = GetComponent<RectTransform>();

        RegenerateUI();
    }

    private void Update()
    {
        UpdateCooldown();
    }

    /// <summary>
    /// The fill is the remaining share of the cooldown. For example, a progress of 0.3 gives a fill
    /// of 0.7, which shrinks to 0 as the cooldown ends.
    /// </summary>
    void UpdateCooldown()
    {
        Color col = skillNeutral;
        float cooldownAmount = 0;
        Sprite targetSprite = skillNeutralSprite;

        if (targetSkill != null)
        {
            float cooldownProgress = skillManager.GetCooldownProgress(targetSkill);
            bool skillOnCooldown = cooldownProgress < 1f;
            if (skillOnCooldown)
            {
                col = skillNeutral;
                targetSprite = skillNeutralSprite;
                cooldownAmount = 1 - cooldownProgress;
            }
            else
            {
                col = skillAvailable;
                targetSprite = skillAvailableSprite;
                cooldownAmount = 0;
            }

            // The out-of-resources colour and sprite take precedence over both cooldown states,
            // but the cooldown fill is kept.
            if (!skillManager.HasResourcesToUseSkill(targetSkill))
            {
                col = skillOutOfEnergy;
                targetSprite = skillOutOfEnergySprite;
            }
        }

        cooldownImage.fillAmount = cooldownAmount;
        backgroundImage.color = col;
        backgroundImage.sprite = targetSprite;
    }
    void RegenerateUI()
    {
        PlayerControls.SkillKeyBinding binding = player.GetSkillBindingAt(index);
        targetSkill = binding.targetSkill;
        targetKey = binding.binding;

        if (targetSkill == null)
        {
            skillImage.sprite = null;
            // A fully transparent colour hides the image of an empty slot.
            skillImage.color = new Color(0, 0, 0, 0);
        }
        else
        {
            skillImage.sprite = targetSkill.icon;
            skillImage.color = Color.white;
        }

        skillText.text = StringBeautifier.BeautifyKeyCode(targetKey, false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (targetSkill != null)
        {
            SkillGroup group = skillManager.GetSkillGroup(targetSkill);
            foreach (var zooid in group.GetAllZooids())
                zooid.Graphics.HighlightWithColor(Color.cyan, true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        UnhighlightSkillZooids();
    }
    public void UnhighlightSkillZooids()
    {
        if (targetSkill != null)
        {
            SkillGroup group = skillManager.GetSkillGroup(targetSkill);
            foreach (var zooid in group.GetAllZooids())
                zooid.Graphics.Unhighlight();
        }
    }

    public KeyCode GetBoundKey()
    {
        return targetKey;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // A drag only starts in build mode and only from a slot that holds a skill.
        if (targetSkill == null || !BuildUITransition.InBuildMode)
            return;

        dragGhost.gameObject.SetActive(true);
        dragGhost.sprite = targetSkill.icon;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!BuildUITransition.InBuildMode)
            return;

        dragGhost.transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (targetSkill == null || !BuildUITransition.InBuildMode)
        {
            dragGhost.gameObject.SetActive(false);
            return;
        }

        List<GameObject> hoveredObjects = eventData.hovered;

        // Every hovered slot other than this one triggers a swap with this slot's index.
        foreach (GameObject go in hoveredObjects)
        {
            SkillUIElement uiElement = go.GetComponent<SkillUIElement>();
            if (uiElement != null && uiElement != this)
            {
                player.SwapSkillSlots(this.index, uiElement.index);
                uiElement.UnhighlightSkillZooids();
                UnhighlightSkillZooids();
            }
        }

        dragGhost.gameObject.SetActive(false);
    }

    public void OnClick()
    {
        if (BuildUITransition.InBuildMode)
        {
            // In build mode a click rebinds this slot's key through RebindUI, passing the current
            // key, and never activates the skill.
            RebindUI.instance.DoRebind((KeyCode newKey) => player.RebindSkillSlot(this.index, newKey), targetKey, null);
        }
        else if (targetSkill != null)
            skillManager.ActivateSkill(targetSkill);
    }

    #region Tooltip Provider

    public string GetTooltipText()
    {
        return targetSkill != null ? targetSkill.GetDescription() : string.Empty;
    }

    public Vector2 GetTooltipPosition()
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        // GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
        // bottom-right, so the tooltip is placed 10 units left and below the top-right corner.
        return corners[2] - Vector3.one * 10;
    }

    #endregion
}
