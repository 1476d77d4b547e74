/*
 * Turns identifiers and key codes into readable display text.
 */
using UnityEngine;

public class StringBeautifier {
    public static string SpaceCapitalLetters(string text) {
        // Walks backward so each insertion only shifts characters already handled. Index 0 is
        // skipped, so there is no leading space; for example, GrowthToggle becomes Growth Toggle.
        for (int i = text.Length - 1; i > 0; i--) {
            if (char.IsUpper(text[i])) {
                text = text.Insert(i, " ");
            }
        }
        return text;
    }

    public static string BeautifyKeyCode(KeyCode targetKey, bool allowLongNames = false) {
        string keyName = "-";
        // Digit keys become their digit, so Alpha3 gives 3. Mouse buttons are numbered from 1, so
        // Mouse0 gives M1, or Mouse 1 with long names. Other keys use the enum name.
        if (targetKey >= KeyCode.Alpha0 && targetKey <= KeyCode.Alpha9) {
            keyName = ((int)targetKey - (int)KeyCode.Alpha0).ToString();
        } else if (targetKey >= KeyCode.Mouse0 && targetKey <= KeyCode.Mouse6) {
            int offset = (int)targetKey - (int)KeyCode.Mouse0 + 1;
            keyName = allowLongNames ? $"Mouse {offset}" : $"M{offset}";
        } else if (targetKey == KeyCode.Mouse1) {
            keyName = "M2";
        } else {
            keyName = targetKey.ToString();
        }
        return keyName;
    }
}
