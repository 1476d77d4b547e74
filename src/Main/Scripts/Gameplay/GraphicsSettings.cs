/*
 * Applies the stored effect settings to the camera's post-processing behaviour, in edit mode as
 * well as play mode. Awake looks up the behaviour and builds the profile once. After that, the
 * profile is rebuilt when EffectSettings raises its change event or when Update finds a different
 * EnvironmentSettings instance. Every frame, Update also sets the user LUT's contribution from the
 * build UI transition state.
 */
using UnityEngine.PostProcessing;
using UnityEngine;

[ExecuteInEditMode]
public class GraphicsSettings : MonoBehaviour
{
    public PostProcessingProfile webGLProfile;
    private EnvironmentSettings environmentSettings;
    
    PostProcessingBehaviour postProcessingBehavior;

    /// <summary>
    /// Runs before OnEnable subscribes, so the first profile build happens here.
    /// environmentSettings is still null at this point, so the behaviour keeps its own profile.
    /// </summary>
    private void Awake()
    {
        postProcessingBehavior = GetComponent<PostProcessingBehaviour>();
        UpdateProfile();
    }

    void OnEnable()
    {
        EffectSettings.onProfileSettingsChanged += UpdateProfile;
    }

    void OnDisable()
    {
        EffectSettings.onProfileSettingsChanged -= UpdateProfile;
    }

    private void Update()
    {
        // Only update profile per environment profile change, as it needs to account for changes to the environment profile
        if(EnvironmentSettings.Instance != environmentSettings)
        {
            // Caching the instance means a switch to another EnvironmentSettings, or to none,
            // triggers one rebuild rather than one per frame. With none, the last profile stays in
            // place.
            environmentSettings = EnvironmentSettings.Instance;
            UpdateProfile();
        }

        // Always update LUT contribution since it can be overriden by build mode
        UpdateLUTContribution();
    }

    private void UpdateProfile()
    {
        // Take environment profile then filter out disabled effects
        if (environmentSettings != null)
        {
            PostProcessingProfile environmentProfile = environmentSettings.postProcessingProfile;
            if (environmentProfile != null)
            {
                postProcessingBehavior.profile = environmentProfile;
            }
        }

        // The toggles below are written onto this profile object itself, so they change whichever
        // profile the environment supplied.
        PostProcessingProfile profile = postProcessingBehavior.profile;
        bool enabled = false;

        // Each assignment sets one effect and ORs its result in, so the behaviour stays enabled
        // while any effect is on and is switched off only when all five are off.
        enabled |= profile.bloom.enabled = EffectSettings.BloomEffectOption == EffectSettings.EffectOption.On;
        enabled |= profile.eyeAdaptation.enabled = EffectSettings.EyeAdaptationEffectOption == EffectSettings.EffectOption.On;
        // Post exposure is part of color grading, so a nonzero brightness keeps color grading on
        // even when its own option is Off.
        bool useColorGrading = EffectSettings.ColorGradingEffectOption == EffectSettings.EffectOption.On || !Mathf.Approximately(EffectSettings.Brightness, 0);
        enabled |= profile.colorGrading.enabled = useColorGrading;
        enabled |= profile.userLut.enabled = EffectSettings.LUTEffectOption == EffectSettings.EffectOption.On;
        enabled |= profile.vignette.enabled = EffectSettings.VignetteEffectOption == EffectSettings.EffectOption.On;
        postProcessingBehavior.enabled = enabled;

        var postExposureSetting = profile.colorGrading.settings;
        // Brightness 0.2 gives a post exposure of 1.0. The settings are copied out, edited and
        // assigned back so the model receives the change.
        postExposureSetting.basic.postExposure = EffectSettings.Brightness * 5;
        profile.colorGrading.settings = postExposureSetting;
    }

    private void UpdateLUTContribution()
    {
        PostProcessingProfile profile = postProcessingBehavior.profile;
        if(profile != null)
        {
            var userLutSetting = profile.userLut.settings;
            // A transition state of 0.25 gives a contribution of 0.75; at 1 the user LUT has no
            // effect.
            userLutSetting.contribution = 1 - BuildUITransition.transitionState;
            profile.userLut.settings = userLutSetting;
        }
            
    }
}
