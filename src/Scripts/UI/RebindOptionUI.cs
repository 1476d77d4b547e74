/*
 * Makes one row of the key-rebinding list. Initialize stores the key and input manager, fills the
 * name and bound-key texts and hooks the button to RebindUI. A successful rebind goes to
 * InputManager.SetKeyBinding, and while enabled the row refreshes its text through
 * onBindingsChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class RebindOptionUI : MonoBehaviour {
    [SerializeField] Text bindingName;
    [SerializeField] Text currentKeyText;
    [SerializeField] Button bindingButton;

    GameKey gameKey;
    KeyCode currentKey;

    InputManager inputManager;

    public void Initialize(GameKey currentGameKey, InputManager inputManager) {
        gameKey = currentGameKey;

        this.inputManager = inputManager;

        bindingName.text = InputManager.GetGameKeyName(gameKey);

        UpdateCurrentBindingText();

        bindingButton.onClick.AddListener(DoRebinding);
    }

    void OnEnable() {
        // Relies on the inputManager field, so it needs Initialize to have run before the object
        // is enabled.
        inputManager.onBindingsChanged += UpdateCurrentBindingText;
    }

    void OnDisable() {
        inputManager.onBindingsChanged -= UpdateCurrentBindingText;
    }

    void UpdateCurrentBindingText() {
        currentKey = inputManager.GetBoundKey(gameKey);
        currentKeyText.text = string.Format("[ {0} ]", StringBeautifier.BeautifyKeyCode(currentKey, true));
    }

    void DoRebinding() {
        RebindUI.instance.DoRebind(OnSuccessfulBind, currentKey, gameKey.ToString());
    }

    void OnSuccessfulBind(KeyCode newBinding) {
        inputManager.SetKeyBinding(gameKey, newBinding);
    }
}
