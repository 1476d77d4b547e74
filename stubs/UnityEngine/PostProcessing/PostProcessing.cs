// Stand-in for Unity's Post Processing Stack (v1): profile and effect settings held as values, nothing rendered.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract class PostProcessingModel
    {
        [SerializeField] private bool m_Enabled;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }
    }

    [Serializable]
    public class BloomModel : PostProcessingModel { }

    [Serializable]
    public class EyeAdaptationModel : PostProcessingModel { }

    [Serializable]
    public class VignetteModel : PostProcessingModel { }

    [Serializable]
    public class ColorGradingModel : PostProcessingModel
    {
        [Serializable]
        public struct BasicSettings
        {
            public float postExposure;
            public float temperature;
            public float saturation;
            public float contrast;
        }

        [Serializable]
        public struct Settings
        {
            public BasicSettings basic;
        }

        [SerializeField] private Settings m_Settings;

        public Settings settings
        {
            get => m_Settings;
            set => m_Settings = value;
        }
    }

    [Serializable]
    public class UserLutModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            public Texture2D lut;
            public float contribution;
        }

        [SerializeField] private Settings m_Settings;

        public Settings settings
        {
            get => m_Settings;
            set => m_Settings = value;
        }
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public BloomModel bloom = new BloomModel();
        public EyeAdaptationModel eyeAdaptation = new EyeAdaptationModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
        public UserLutModel userLut = new UserLutModel();
        public VignetteModel vignette = new VignetteModel();
    }

    /// <summary>
    /// Unlike Unity's component of this name, which draws the profile's enabled effects over its
    /// camera's image, this one only holds the profile and draws nothing.
    /// </summary>
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
