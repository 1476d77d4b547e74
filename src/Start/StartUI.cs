using UnityEngine;
using UnityEngine.UI;

// Builders for the start content's UI objects. The canvas maps one unit to one screen pixel, (0, 0) at the
// bottom left; art is blank and every label is a Text.
public static class StartUI
{
    public static readonly Sprite blankSprite = new Sprite();

    public static GameObject CreateRect(string name, Transform parent, Vector2 position, Vector2 size)
    {
        GameObject rectObject = new GameObject(name, typeof(RectTransform));
        RectTransform rectTransform = (RectTransform)rectObject.transform;
        if (parent != null)
        {
            rectTransform.SetParent(parent, false);
        }
        rectTransform.anchoredPosition = position;
        rectTransform.sizeDelta = size;
        return rectObject;
    }

    public static Text AddText(GameObject textObject, string label)
    {
        Text text = textObject.AddComponent<Text>();
        text.text = label;
        text.fontSize = 24;
        text.alignment = TextAnchor.MiddleCenter;
        text.raycastTarget = false;
        return text;
    }

    public static Text CreateText(string name, Transform parent, string label, Vector2 position, Vector2 size)
    {
        return AddText(CreateRect(name, parent, position, size), label);
    }

    public static Image AddImage(GameObject imageObject)
    {
        Image image = imageObject.AddComponent<Image>();
        image.sprite = blankSprite;
        return image;
    }

    // A Button tinting a blank Image on the same object.
    public static Button AddButton(GameObject buttonObject)
    {
        Image image = AddImage(buttonObject);
        Button button = buttonObject.AddComponent<Button>();
        button.targetGraphic = image;
        return button;
    }

    public static Button CreateButton(string name, Transform parent, string label, Vector2 position, Vector2 size)
    {
        GameObject buttonObject = CreateRect(name, parent, position, size);
        Button button = AddButton(buttonObject);
        CreateText("Text", buttonObject.transform, label, Vector2.zero, size);
        return button;
    }

    // A screen-space canvas over the whole 1920×1080 screen, (0, 0) at the bottom left.
    public static GameObject CreateCanvas(string name)
    {
        GameObject canvasObject = CreateRect(name, null, Vector2.zero, new Vector2(1920f, 1080f));
        ((RectTransform)canvasObject.transform).pivot = Vector2.zero;
        canvasObject.AddComponent<Canvas>();
        canvasObject.AddComponent<CanvasScaler>();
        return canvasObject;
    }

    // A gameplay canvas: its ScaleControlUI keeps the CanvasScaler at the Graphics options' Gameplay UI Scale.
    public static GameObject CreateScaledCanvas(string name)
    {
        GameObject canvasObject = CreateCanvas(name);
        canvasObject.AddComponent<ScaleControlUI>();
        return canvasObject;
    }
}
