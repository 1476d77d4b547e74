/*
 * Shows a prompt that waits for one key press and passes the chosen KeyCode to a callback.
 * DoRebind activates the object, stores the callback and fills in the prompt text. Update then
 * runs each frame while the object is active. The cancel key closes the prompt without calling
 * back, and any other key press reports the first pressed key. Awake makes the first instance the
 * shared one and then hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class RebindUI : MonoBehaviour
{
	public static RebindUI instance;

	private Text text;

	private bool rebinding;
	private KeyCode cancelKey = KeyCode.Escape;
	private KeyCode binding;
	private System.Action<KeyCode> onSuccess;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		text = GetComponentInChildren<Text>();

		// Hiding is done by deactivating the object, so the group's alpha is set to fully visible
		// once here and left that way.
		GetComponent<CanvasGroup>().alpha = 1;

		gameObject.SetActive(false);
	}

	private void Update()
	{
		if (Input.GetKeyDown(cancelKey))
		{
			gameObject.SetActive(false);
			Input.ResetInputAxes();
			return;
		}

		// Only update every time a key is actually pressed (checked by anyKeyDown)
		if (!Input.anyKeyDown)
		{
			return;
		}

		// Scans every KeyCode value and keeps the first one pressed this frame. If none matches,
		// binding keeps the current key that DoRebind stored.
		foreach (KeyCode code in System.Enum.GetValues(typeof(KeyCode)))
		{
			if (Input.GetKeyDown(code))
			{
				binding = code;
				break;
			}
		}

		//Kill inputs to prevent the selection of stuff on active keypress
		Input.ResetInputAxes();
		onSuccess(binding);
		gameObject.SetActive(false);
	}

	public void DoRebind(System.Action<KeyCode> onSuccess, KeyCode currentBinding, string keyAction = null)
	{
		gameObject.SetActive(true);
		binding = currentBinding;

		var actionText = string.Empty;
		if (!string.IsNullOrEmpty(keyAction))
		{
			actionText = " for " + keyAction;
		}

		text.text =
			string.Format("Press new key to bind{2}\n<<color=orange>{1}</color>> to cancel\n\nCurrent key is <<color=orange>{0}</color>>",
			currentBinding, cancelKey, actionText);
		this.onSuccess = onSuccess;
	}
}
