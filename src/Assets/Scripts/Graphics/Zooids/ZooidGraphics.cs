/*
 * Drives a zooid's sprite look through per-renderer MaterialPropertyBlocks: grow-in and pulse
 * scale, outline highlight, dissolve on damage or death, damage and heal flashes, and fading while
 * the siphonophore sinks. Each frame Update resets the tint to white, lets each effect adjust it,
 * and pushes the block only when some effect reports a change. It also keeps GraphicsConnector
 * backgrounds to the neighbouring zooids and rebuilds them when the structure changes. Visibility
 * toggles enabled, so leaving the screen unsubscribes events and despawns connectors, and coming
 * back rebuilds them and restarts the grow-in.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZooidGraphics : MonoBehaviour {

	private Transform graphics;
	private SpriteRenderer[] spriteRenderers;
	/// <summary>
	/// The sortingOrder each renderer had at Awake; UpdateConnectionBackgrounds adds an index-based
	/// offset to it.
	/// </summary>
	private int[] spriteRendererLayerOffsets;
	private MaterialPropertyBlock propertyBlock;

	private Zooid zooid;
	private Vector3 originalGraphicsScale;

	private Color targetColor = Color.white;
	private float targetColorBrightness = 1f;
	private Color highlightColor;
	private float highlightLerpDuration = 0.2f;
	private float highlightTargetState;
	private float highlightAmount;
	private bool highlightDarkMode;
	private bool highlightPulse;
	private const float timeToGrow = 0.2f;
	/// <summary>
	/// A constant 1, so scale is unaffected until AnimateScale installs another curve.
	/// </summary>
	private AnimationCurve scaleAnimationCurve = AnimationCurve.Linear(0, 1, 1, 1);
	private float scaleAnimationStartTime;
	private AnimationCurve zooidAddedAnimationCurve;
	private float birthTime;
	private float timeToDecompose = 0.2f;
	private float previousScaleAmount;
	private float scaleAmount;
	public bool allowScalingGraphics = true;
	private bool scaleChanged;
	private bool decompose;
	private bool siphoLocked;
	private float deathTime;
	private float decayAmount;
	private const float damagedAnimationDuration = 1f;
	private float damagedTime = float.NegativeInfinity;
	private const float healedAnimationDuration = 1f;
	private float healedTime = float.NegativeInfinity;
	private Inventory inventory;

	/// <summary>
	/// Maps each connector this zooid owns to the neighbour it links to.
	/// </summary>
	private Dictionary<GraphicsConnector, Zooid> connectionBackgrounds = new Dictionary<GraphicsConnector, Zooid>();

	public SpriteRenderer[] SpriteRenderers {
		get {
			return spriteRenderers;
		}
	}

	private void Awake () {
		graphics = transform.Find("Graphics");
		originalGraphicsScale = graphics.localScale;
		// Requires a child named "Graphics"; the renderers and its scale are cached once here.
		spriteRenderers = graphics.GetComponentsInChildren<SpriteRenderer>();
		spriteRendererLayerOffsets = new int[spriteRenderers.Length];

		for (int i = 0; i < spriteRenderers.Length; i++) {
			spriteRendererLayerOffsets[i] = spriteRenderers[i].sortingOrder;
		}

		propertyBlock = new MaterialPropertyBlock();

		zooid = GetComponent<Zooid>();

		Random.Range(0, 20);

		// The darkened state is read only once, at Awake.
		if (zooid.Siphonophore != null) {
			siphoLocked = zooid.Siphonophore.zooidsDarkened;
		}

		zooidAddedAnimationCurve = AnimationCurve.Linear(0, 1.333f, 0.3f, 0.9f);
		// A delayed start makes the evaluation time negative; this makes that time wrap ping-pong
		// instead of clamping.
		zooidAddedAnimationCurve.preWrapMode = WrapMode.PingPong;
	}

	private void OnEnable () {
		zooid.onDecomposed += Decompose;
		zooid.onDamaged += PingDamaged;
		zooid.onHealed += PingHealed;
		zooid.onFoodConsumed += FoodConsumed;
		targetColor = Color.white;
		// Restarts the grow-in each time the component is enabled, including when the zooid
		// becomes visible again.
		birthTime = Time.unscaledTime;
		UpdateGraphics();
		zooid.onDeath += RemoveConnectionBackgrounds;
		if (zooid.Siphonophore) {
			zooid.Siphonophore.onStructureChanged += UpdateConnectionBackgrounds;
			inventory = zooid.Siphonophore.GetInventory();
			if (inventory) {
				inventory.onZooidAdded += UnlockZooidPop;
			}
		}
		UpdateConnectionBackgrounds();
	}
	private void OnDisable () {
		zooid.onDecomposed -= Decompose;
		zooid.onDamaged -= PingDamaged;
		zooid.onHealed -= PingHealed;
		zooid.onFoodConsumed -= FoodConsumed;
		zooid.onDeath -= RemoveConnectionBackgrounds;
		if (zooid.Siphonophore) {
			zooid.Siphonophore.onStructureChanged -= UpdateConnectionBackgrounds;
		}
		if (inventory) {
			inventory.onZooidAdded -= UnlockZooidPop;
		}
		// Disabling despawns all connectors; OnEnable calls UpdateConnectionBackgrounds to build
		// them again.
		RemoveConnectionBackgrounds();
	}
	private void OnBecameVisible () {
		enabled = true;
	}
	private void OnBecameInvisible () {
		enabled = false;
	}

	private void UnlockZooidPop (Zooid addedZooid) {
		float distance = (zooid.rig.position - zooid.Siphonophore.Position).magnitude;
		// The delay grows with the square root of distance, e.g. 4 units gives 0.6 s and 9 units
		// gives 0.9 s, so the pop ripples outward.
		float timeOffset = Mathf.Sqrt(distance) * 0.3f;
		AnimateScale(zooidAddedAnimationCurve, timeOffset);
		PingHealed(timeOffset);
	}

	private void Update () {
		highlightDarkMode = zooid.Siphonophore != MainSiphonophore.Instance;
		bool updateGraphics = false;
		UpdateConnectionBackgroundPositions();
		// The tint is reset here; damage, heal and sinking each blend onto the previous result in
		// this order, so sinking fades the final colour.
		targetColor = Color.white;
		updateGraphics |= UpdateScale();
		updateGraphics |= UpdateHighlight();
		updateGraphics |= UpdateDecay();
		updateGraphics |= UpdateDamaged();
		updateGraphics |= UpdateHealed();
		updateGraphics |= UpdateSinking();
		if (updateGraphics) {
			UpdateGraphics();
		}
	}

	private bool UpdateScale () {
		previousScaleAmount = scaleAmount;
		float time = Time.unscaledTime - birthTime;
		// The 0.1 offset keeps the first frame from scaling to zero; full size is reached after
		// 0.18 s.
		float transition = Mathf.Clamp01(time / timeToGrow + 0.1f); // in case time = 0
		scaleAmount = transition;
		if (allowScalingGraphics) {
			// Shrinks with decay cubed, from 1 at no decay to 0.5 at full decay.
			float decayScale = (2f - decayAmount * decayAmount * decayAmount) / 2f;
			float animateProgress = Time.time - scaleAnimationStartTime;
			float animateScale = scaleAnimationCurve.Evaluate(animateProgress);
			scaleAmount *= animateScale * decayScale;
		}
		scaleChanged = previousScaleAmount != scaleAmount;
		return scaleChanged;
	}

	private bool UpdateHighlight () {
		bool changed = false;
		float previousAmount = highlightAmount;
		// A zooid not on the main siphonophore follows the build UI transition directly; with the
		// multiplication below the amount becomes that state squared.
		if (highlightDarkMode) {
			highlightTargetState = BuildUITransition.transitionState;
			highlightAmount = highlightTargetState;
		}
		else {
			// Moves at 1/0.2 per second, so a full on or off change takes 0.2 s.
			highlightAmount = Mathf.MoveTowards(highlightAmount, highlightTargetState, Time.unscaledDeltaTime / highlightLerpDuration);
			highlightAmount = Mathf.Clamp01(highlightAmount);
			if (highlightPulse) {
				float outlinePulse = GraphicUtils.GetOutlinePulse();
				highlightAmount = outlinePulse * highlightTargetState;
			}
		}
		// Scales any highlight by the build UI transition state, so the outline shows only as that
		// state rises above 0.
		highlightAmount *= BuildUITransition.transitionState;
		changed = highlightAmount != previousAmount;
		return changed;
	}

	public void AnimateScale (AnimationCurve curve, float timeOffset = 0) {
		scaleAnimationCurve = curve;
		scaleAnimationStartTime = Time.time + timeOffset;
	}

	/// <summary>
	/// Highlight runs first because it resets the colour to white.
	/// </summary>
	public void HighlightWithColor (Color colorOverride, bool pulse = false) {
		Highlight(pulse);
		highlightColor = colorOverride;
	}

	public void Highlight (bool pulse = false) {
		highlightTargetState = 1f;
		highlightPulse = pulse;
		highlightColor = Color.white;
	}

	public void Unhighlight () {
		highlightTargetState = 0f;
		highlightPulse = false;
	}

	public void UpdateConnectionBackgrounds () {
		// Existing connectors are reused in list order for the new neighbour set; those left over
		// are despawned.
		List<GraphicsConnector> disabledConnections = new List<GraphicsConnector>(connectionBackgrounds.Keys);
		int newConnections = 0;
		List<Zooid> neighbors = zooid.neighbors;
		for (int i = 0; i < neighbors.Count; i++) {
			Zooid neighbor = neighbors[i];
			// Only the lower-index zooid of a pair builds the connector, so each link is drawn
			// once.
			if (zooid.Index >= neighbor.Index) {
				continue;
			}
			GraphicsConnector connection = null;
			if (newConnections < disabledConnections.Count) {
				connection = disabledConnections[newConnections];
				connectionBackgrounds[connection] = neighbor;
				connection.Initialize(zooid.transform, neighbor.transform, zooid.info.ConnectionOffset, neighbor.info.ConnectionOffset);
			}
			else {
				// A zooid's own connector prefab is used as is; the default prefab is tinted with
				// the zooid's connection colour.
				bool hasConnector = zooid.info.ZooidConnector != null;
				GraphicsConnector prefab = hasConnector ? zooid.info.ZooidConnector : GameParameters.Instance.defaultZooidConnectionRendererPrefab;
				connection = prefab.Create(zooid.transform, neighbor.transform, zooid.info.ConnectionOffset, neighbor.info.ConnectionOffset);
				if (!hasConnector) {
					connection.GetComponent<SpriteRenderer>().color = zooid.info.ConnectionColor;
				}
				connectionBackgrounds.Add(connection, neighbor);
			}

			connection.transform.SetParent(transform); // so we can toggle off mesh renderers
			connection.UpdatePositions();
			newConnections++;
		}

		for (int i = disabledConnections.Count - 1; i >= newConnections; i--) {
			GraphicsConnector connection = disabledConnections[i];
			connectionBackgrounds.Remove(connection);
			connection.Despawn();
		}

		if (zooid.Alive) {
			for (int i = 0; i < spriteRenderers.Length; i++) {
				// Offsets by five orders per index, so higher-index zooids draw on top, keeping
				// each renderer's relative order.
				spriteRenderers[i].sortingOrder = spriteRendererLayerOffsets[i] + zooid.Index * 5;
			}
		}
	}

	private void RemoveConnectionBackgrounds () {
		foreach (KeyValuePair<GraphicsConnector, Zooid> kvp in connectionBackgrounds) {
			kvp.Key.Despawn();
		}
		connectionBackgrounds.Clear();
	}

	private void UpdateConnectionBackgroundPositions () {
		foreach (KeyValuePair<GraphicsConnector, Zooid> kvp in connectionBackgrounds) {
			if (kvp.Value != null) {
				kvp.Key.UpdatePositions();
			}
		}
	}

	private void Decompose () {
		decompose = true;
		deathTime = Time.time;
	}

	private bool UpdateDecay () {
		// The cap is 0.4 while alive and 0.5 when dead; e.g. alive at 5 of 10 health the target is
		// 0.2.
		float initialDecayAmount = zooid.Alive ? 0.4f : 0.5f;
		float targetDecayAmount = Mathf.Lerp(initialDecayAmount, 0f, zooid.Health / (float)zooid.MaxHealth);
		// Compared before the step, so the frame that reaches the target still reports a change.
		bool changed = decayAmount != targetDecayAmount;
		// While alive the rate is 10 per second; when dead it is 0.125 per second, so decay creeps
		// slowly.
		float decayRate = zooid.Alive ? 2f / highlightLerpDuration : (1f - initialDecayAmount) / 4f;

		decayAmount = Mathf.MoveTowards(decayAmount, targetDecayAmount, decayRate * Time.unscaledDeltaTime);

		if (decompose) {
			// After decomposing starts, decay rises to at least elapsed/0.2, reaching full
			// dissolve in 0.2 s, and a change is reported every frame.
			decayAmount = Mathf.Max(decayAmount, (Time.time - deathTime) / timeToDecompose);
			decayAmount = Mathf.Clamp01(decayAmount);
			return true;
		}
		return changed;
	}

	private void PingDamaged () {
		if (!zooid.Alive) {
			return;
		}
		damagedTime = Time.time;
		GameParameters.Instance.zooidDamagedEffect.Create(transform.position, 1f);
	}

	/// <summary>
	/// damagedTime starts at negative infinity, so no flash shows until PingDamaged runs.
	/// </summary>
	private bool UpdateDamaged () {
		float time = (Time.time - damagedTime) / damagedAnimationDuration;

		if (time <= 1f) {
			// Cubing holds the damage colour longer, e.g. halfway through only 0.125 of the way
			// back.
			time *= time * time;
			targetColor = Color.Lerp(GameParameters.Instance.ZooidDamagedColor, targetColor, time);
			targetColorBrightness = Mathf.Lerp(2f, 1f, time);
			return true;
		}
		return false;
	}

	private void PingHealed () {
		PingHealed(0f);
	}

	private void PingHealed (float delay) {
		healedTime = Time.time + delay;
	}

	private void FoodConsumed () {
		AnimateScale(GameParameters.Instance.foodConsumeScaleCurve);
	}

	private bool UpdateHealed () {
		float time = (Time.time - healedTime) / healedAnimationDuration;

		// The lower bound skips the flash until a delayed heal time has passed.
		if (time >= 0f && time <= 1f) {
			targetColor = Color.Lerp(GameParameters.Instance.ZooidHealedColor, targetColor, time);
			targetColorBrightness = Mathf.Lerp(2f, 1f, time);
			return true;
		}
		return false;
	}

	private bool UpdateSinking () {
		if (zooid.Siphonophore == null) {
			return false;
		}
		float sinkProgress = zooid.Siphonophore.SinkProgress;
		if (sinkProgress > 0f) {
			targetColor = Color.Lerp(targetColor, Color.clear, sinkProgress);
			// Connectors are removed every frame while sinking.
			RemoveConnectionBackgrounds();
			return true;
		}
		return false;
	}

	private void UpdateGraphics () {
		for (int i = 0; i < spriteRenderers.Length; i++) {
			SpriteRenderer spriteRenderer = spriteRenderers[i];

			// Reads the current block first so properties set through ApplyPropertyBlock persist
			// unless overwritten here.
			spriteRenderer.GetPropertyBlock(propertyBlock);
			propertyBlock.SetFloat("_DissolveAmount", decayAmount);
			propertyBlock.SetFloat("_OutlineStrength", highlightAmount);
			if (highlightAmount > 0f) {
				propertyBlock.SetColor("_OutlineColor", highlightColor);
				if (highlightDarkMode) {
					targetColor = Color.Lerp(Color.white, Color.black, highlightAmount);
					propertyBlock.SetColor("_OutlineColor", Color.red);
					propertyBlock.SetFloat("_OutlineSize", 0.075f);
				}
			}
			// Overrides every other tint, including the dark-mode colour.
			if (siphoLocked) {
				targetColor = new Color(0.2f, 0.2f, 0.2f); // hackery in the name of game design
			}
			propertyBlock.SetColor("_Color", targetColor);
			propertyBlock.SetFloat("_ColorBrightness", targetColorBrightness);
			propertyBlock.SetVector("_ObjectScale", spriteRenderer.transform.lossyScale);

			// apply sprite pivot offset
			Sprite sprite = spriteRenderer.sprite;
			// Converts the pixel pivot to an offset from the sprite centre, e.g. a centred pivot
			// gives (0,0) and a bottom-left one gives (−0.5,−0.5).
			Vector2 spritePivotOffset = new Vector2(
				sprite.pivot.x / sprite.rect.width - 0.5f,
				sprite.pivot.y / sprite.rect.height - 0.5f
			);
			propertyBlock.SetVector("_SpritePivotOffset", spritePivotOffset);

			spriteRenderer.SetPropertyBlock(propertyBlock);
		}

		// Scale is written only on frames where UpdateScale saw a change.
		if (scaleChanged) {
			graphics.localScale = originalGraphicsScale * scaleAmount;
		}
	}

	/// <summary>
	/// Lets other code add shader properties to every renderer's block; UpdateGraphics keeps them
	/// unless it sets the same names.
	/// </summary>
	public void ApplyPropertyBlock (System.Action<MaterialPropertyBlock> setPropertyBlockAction) {
		for (int i = 0; i < spriteRenderers.Length; i++) {
			SpriteRenderer spriteRenderer = spriteRenderers[i];

			spriteRenderer.GetPropertyBlock(propertyBlock);
			setPropertyBlockAction.Invoke(propertyBlock);
			spriteRenderer.SetPropertyBlock(propertyBlock);
		}
	}
}
