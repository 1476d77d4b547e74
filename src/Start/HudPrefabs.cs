using UnityEngine;
using UnityEngine.UI;

// The gameplay HUD's prefabs: the skill slot that SkillUIManager adds once per key binding. Made before any
// scene exists, so it is a prefab.
public static class HudPrefabs
{
    private static readonly Vector2 slotSize = new Vector2(80f, 80f);

    public static SkillUIElement skillSlot;

    public static void Register()
    {
        skillSlot = CreateSkillSlot();
    }

    // Background (tinted by state), the skill's icon, a filled cooldown overlay and the key label. A click
    // uses the skill (or rebinds it in build mode): a persistent call, as the scene file would hold.
    private static SkillUIElement CreateSkillSlot()
    {
        GameObject slotObject = StartUI.CreateRect("Skill Slot", null, Vector2.zero, slotSize);
        Button button = StartUI.AddButton(slotObject);
        Image background = (Image)button.targetGraphic;
        SkillUIElement slot = slotObject.AddComponent<SkillUIElement>();
        button.onClick.AddPersistentCall(slot, "OnClick", false);

        Image icon = StartUI.AddImage(StartUI.CreateRect("Icon", slotObject.transform, Vector2.zero, new Vector2(60f, 60f)));
        icon.raycastTarget = false;
        Image cooldown = StartUI.AddImage(StartUI.CreateRect("Cooldown", slotObject.transform, Vector2.zero, slotSize));
        cooldown.type = Image.Type.Filled;
        cooldown.fillAmount = 0f;
        cooldown.color = new Color(0f, 0f, 0f, 0.6f);
        cooldown.raycastTarget = false;
        StartUI.CreateText("Key", slotObject.transform, string.Empty, new Vector2(0f, -55f), new Vector2(80f, 30f));

        Wire.Set(slot, "backgroundImage", background);
        Wire.Set(slot, "skillImage", icon);
        Wire.Set(slot, "cooldownImage", cooldown);
        Wire.Set(slot, "skillNeutral", new Color(0.5f, 0.5f, 0.5f));
        Wire.Set(slot, "skillNeutralSprite", StartUI.blankSprite);
        Wire.Set(slot, "skillAvailable", Color.white);
        Wire.Set(slot, "skillAvailableSprite", StartUI.blankSprite);
        Wire.Set(slot, "skillOutOfEnergy", new Color(0.8f, 0.3f, 0.3f));
        Wire.Set(slot, "skillOutOfEnergySprite", StartUI.blankSprite);
        return slot;
    }
}
