/*
 * Pushes a zone's look into global shader state: LUT, water and particle tints, and the
 * light-cookie keyword whenever the component is enabled or edited, plus cookie animation every
 * frame. Enabled instances are kept in a list, and Instance returns the most recently enabled one.
 * Disabling it makes the previous one Instance again, but shader globals are not reapplied at that
 * point. In play mode, Start shows the zone name through CenterTextUI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;

[ExecuteInEditMode]
public class EnvironmentSettings : MonoBehaviour
{
    private static List<EnvironmentSettings> instances = new List<EnvironmentSettings>();
    public static EnvironmentSettings Instance
    {
        get { return instances.Count > 0 ? instances[instances.Count - 1] : null; }
    }

    [SerializeField]
    private Texture LUT;

    [SerializeField]
    private Color waterTint;

    [SerializeField]
    private Color particleTint;

    public PostProcessingProfile postProcessingProfile;
    public Zooid headPrefab;

    [SerializeField]
    private string zoneName;

    const float cookieAnimationSpeed = 10;
    const float cookieScale = 64;

    [SerializeField]
    Texture2D[] cookies;

    [Range(0, 1)]
    [SerializeField]
    float chanceToUseCustomBlueprint = 0.2f;

    /// <summary>
    /// Starts at -1 because frame indices from Time.time are never negative, so the first Update
    /// always binds both cookie textures.
    /// </summary>
    int lastCookieFrame = -1;

    private void Start()
    {
        if (!string.IsNullOrEmpty(zoneName) && Application.isPlaying && CenterTextUI.instance != null)
            CenterTextUI.instance.ShowText(zoneName);
    }

    private void OnEnable()
    {
        ApplySettings();
        instances.Add(this);
    }

    private void OnDisable()
    {
        instances.Remove(this);
    }

    void OnValidate()
    {
        ApplySettings();
    }

    private void Update()
    {
        if (cookies.Length > 0)
        {
            float time = Time.time;
            float cookieAnimationTime = time * cookieAnimationSpeed;
            // Worked example: at 1.23 s and speed 10, the animation time is 12.3, giving frame 12
            // and fade 0.3; with 4 cookies, A is cookies[0] and B is cookies[1].
            int cookieAnimationFrame = (int)(time * cookieAnimationSpeed);
            float cookieAnimationFade = cookieAnimationTime - cookieAnimationFrame;

            // Textures are rebound only when the integer frame advances, while the fade vector
            // below is set every frame.
            if (cookieAnimationFrame != lastCookieFrame)
            {
                Shader.SetGlobalTexture("_LightingCookieA", cookies[cookieAnimationFrame % cookies.Length]);
                Shader.SetGlobalTexture("_LightingCookieB", cookies[(cookieAnimationFrame + 1) % cookies.Length]);
                lastCookieFrame = cookieAnimationFrame;
            }

            Shader.SetGlobalVector("_LightingCookieParameters", new Vector4
            {
                x = 1.0f / cookieScale,
                y = 1.0f / cookieScale,
                z = cookieAnimationFade,
            });
        }
    }

    private void ApplySettings()
    {
        Shader.SetGlobalTexture("_EnvironmentLUT", LUT);
        Shader.SetGlobalColor("_WaterTint", waterTint);
        Shader.SetGlobalColor("_ParticleTint", particleTint);

        // The keyword is enabled only when at least one cookie texture is assigned.
        if (cookies != null && cookies.Length > 0)
            Shader.EnableKeyword("USE_LIGHT_COOKIE_ON");
        else
            Shader.DisableKeyword("USE_LIGHT_COOKIE_ON");
    }
}
