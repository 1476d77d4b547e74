/*
 * Queues popup messages with icons and slides a side panel in and out to show them one at a time.
 * ShowPopup only enqueues. Update starts a coroutine when items are waiting and none is running,
 * and the coroutine clears its handle at the end so the next popup can start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SidePopup : MonoBehaviour {
	private static SidePopup instance;

	private Coroutine currentCoroutine;

	[SerializeField] Image icon;
	private Text description;
	private RectTransform tRect;

	private struct PopupData {
		public string text;
		public Sprite image;
	}

	private const float frameDuration = 0.02f;

	[SerializeField] private AnimationCurve animation;

	[SerializeField] private float duration = 3;

	private Queue<PopupData> pendingPopups = new Queue<PopupData>();

	private void Start() {
		if (instance == null) {
			instance = this;
		}
		description = GetComponentInChildren<Text>();
		tRect = GetComponent<RectTransform>();
		// Starts hidden, shifted left by the panel's own width.
		tRect.anchoredPosition = new Vector2(-tRect.rect.width, tRect.anchoredPosition.y);
	}

	private void OnDisable() {
		UpdatePosition(0);

		if (currentCoroutine != null) {
			StopCoroutine(currentCoroutine);
			currentCoroutine = null;
		}
	}

	public static void ShowPopup(string text, Sprite image) {
		instance.pendingPopups.Enqueue(new PopupData() { text = text, image = image });
	}

	private void Update() {
		if (pendingPopups.Count > 0 && currentCoroutine == null) {
			currentCoroutine = StartCoroutine(ProcessPopup());
		}
	}

	IEnumerator ProcessPopup() {
		PopupData currentData = pendingPopups.Dequeue();

		icon.sprite = currentData.image;
		description.text = currentData.text;

		float progress = 0;

		while (progress < 1) {
			yield return new WaitForEndOfFrame();
			// Progress moves 0.02 per frame, so each slide takes about 50 frames whatever the
			// frame rate. The pause between the slides is measured in real seconds.
			progress += frameDuration;
			UpdatePosition(progress);
		}

		yield return new WaitForSecondsRealtime(duration);

		while (progress > 0) {
			yield return new WaitForEndOfFrame();
			progress -= frameDuration;
			UpdatePosition(progress);
		}

		currentCoroutine = null;
	}

	void UpdatePosition(float progress) {
		// At curve value 0 the panel sits a full width off to the left, and at 1 it is fully
		// shown.
		tRect.anchoredPosition = new Vector2((1 - animation.Evaluate(progress)) * -tRect.rect.width, tRect.anchoredPosition.y);
	}
}
