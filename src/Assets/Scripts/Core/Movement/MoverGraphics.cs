/*
 * Each frame while visible, writes shader animation properties into the zooid's material property
 * block through ZooidGraphics.ApplyPropertyBlock, using the state that Mover publishes. The last
 * force ratio fades to zero within 0.2 s of the last Move and is smoothed together with the force
 * direction. Amplitudes come from that smoothed force and from how closely it aligns with
 * transform.right; frequencies come from the movement stat. The visibility callbacks turn the
 * component on and off, so Update runs only while a renderer is visible.
 */
using System;
using UnityEngine;

/// <summary>
/// Drives the movement animation of the zooid's material through shader properties.
/// </summary>
public class MoverGraphics : MonoBehaviour {
    /// <summary>
    /// Property IDs are looked up once and shared by all instances.
    /// </summary>
    private static readonly int propertyAnimTimeOffset = Shader.PropertyToID("_AnimTimeOffset");
    private static readonly int propertyAnimWaveAmplitude = Shader.PropertyToID("_AnimWave_Amplitude");
    private static readonly int propertyAnimWaveFrequency = Shader.PropertyToID("_AnimWave_Frequency");
    private static readonly int propertyAnimPulseFrequency = Shader.PropertyToID("_AnimPulse_Frequency");
    private static readonly int propertyAnimPulseAmplitude = Shader.PropertyToID("_AnimPulse_Amplitude");


    public bool canWave;

    public float pulseFrequencyPerMovementStat = 1f;
    public float pulseAmplitudePerMovementForce = -0.5f;
    public float waveFrequencyPerMovementStat = 1f;
    public float waveAmplitudePerMovementForce = -0.5f;

    private ZooidGraphics zooidGraphics;
    private Mover mover;
    private Rigidbody2D rig;
    private float visualForceRatio;
    private float visualForceRatioChangeVelocity;
    private Vector2 visualForceDirection;
    private Vector2 visualForceDirectionChangeVelocity;
    private float timeOffset;

    /// <summary>
    /// Created once in Awake so that Update reuses one delegate instead of creating a new one each
    /// frame.
    /// </summary>
    private Action<MaterialPropertyBlock> updateGraphicsAction;

    private void Awake() {
        this.zooidGraphics = GetComponent<ZooidGraphics>();
        this.mover = GetComponent<Mover>();
        // A random 0–10 offset keeps zooids from animating in sync.
        this.timeOffset = UnityEngine.Random.value * 10;
        this.rig = GetComponent<Rigidbody2D>();
        this.updateGraphicsAction = UpdateGraphics;
    }

    private void OnBecameVisible() {
        this.enabled = true;
    }

    private void OnBecameInvisible() {
        this.enabled = false;
    }


    private void Update() {
        this.zooidGraphics.ApplyPropertyBlock(this.updateGraphicsAction);
    }

    private void UpdateGraphics(MaterialPropertyBlock propertyBlock) {
        // Animation
        propertyBlock.SetFloat(propertyAnimTimeOffset, this.timeOffset);

        float forceRatio = Mathf.Clamp01(this.mover.LastMovementForceRatio);
        // Fades over 0.2 s; e.g. 0.1 s after the last Move, t is 0.5 and the value is half. With
        // LastMovementTime at float.MinValue it is 0.
        float forceForInterpolation = Mathf.Lerp(forceRatio, 0, (Time.time - this.mover.LastMovementTime) * 5);
        this.visualForceRatio = Mathf.SmoothStep(this.visualForceRatio, forceForInterpolation, Time.deltaTime * 20);
        this.visualForceDirection = Vector2.SmoothDamp(this.visualForceDirection, mover.LastForceDirection, ref this.visualForceDirectionChangeVelocity, 0.3f, float.MaxValue, Time.deltaTime);

        float scaleSide = 1;

        // Force along right gives dotRight 1, which halves the pulse scale and removes the wave;
        // force along up gives 0, which leaves both at full.
        float dotRight = Mathf.Abs(Vector2.Dot(this.visualForceDirection, this.transform.right));
        float dotForward = 1 - dotRight;

        scaleSide -= dotRight * 0.5f;

        if(this.canWave) {
            propertyBlock.SetFloat(propertyAnimWaveAmplitude, this.waveAmplitudePerMovementForce * this.visualForceRatio * dotForward);
            // MovementForce / BaseMovementForce recovers the movement stat value, floored at 0.
            propertyBlock.SetFloat(propertyAnimWaveFrequency, this.waveFrequencyPerMovementStat * (this.mover.MovementForce / Mover.BaseMovementForce));
        }

        propertyBlock.SetFloat(propertyAnimPulseFrequency, this.pulseFrequencyPerMovementStat * (this.mover.MovementForce / Mover.BaseMovementForce));
        propertyBlock.SetFloat(propertyAnimPulseAmplitude, this.pulseAmplitudePerMovementForce * this.visualForceRatio * scaleSide);
    }
}
