/*
 * Audio options submenu: one slider per mixer group, each showing volume as a percentage, applying
 * it to an exposed AudioMixer parameter and saving it in PlayerPrefs. Moving a slider plays this
 * object's AudioSource through that group as a preview.
 */
using UnityEngine;
using UnityEngine.Audio;

public class OptionsMenuAudioUI : MenuUI
{
    private AudioSource audioSource;
    private AudioMixer audioMixer;

    protected override void Initialize()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.mute = true;
        audioMixer = GameParameters.Instance.audioMixer;

        CreateLabel("Audio Options", 1.5f);
        CreateFlexibleSpace();

        CreateLabel("Volume");
        CreateVolumeSlider("Master", "MasterVolume", "Master");
        CreateVolumeSlider("  Ambience", "AmbienceVolume", "Ambience");
        CreateVolumeSlider("  Music", "MusicVolume", "Music");
        CreateVolumeSlider("  Gameplay Effects", "GameplayFXVolume", "Gameplay FX");
        CreateVolumeSlider("    Movement", "MovementVolume", "Movement");
        CreateVolumeSlider("  UI", "UIVolume", "UI");

        CreateFlexibleSpace(2f);

        CreateButton("Back", HideCurrent);
        audioSource.mute = false;
    }

    private void CreateVolumeSlider(string label, string parameter, string mixerGroupName)
    {
        float decibels = 0f;
        audioMixer.GetFloat(parameter, out decibels);

        // Takes the first group whose path matches the name; an empty result throws on the index.
        AudioMixerGroup group = audioMixer.FindMatchingGroups(mixerGroupName)[0];

        // A value saved in PlayerPrefs wins over the mixer's current value and is pushed back into
        // the mixer at once.
        decibels = PlayerPrefs.GetFloat(parameter, decibels);
        audioMixer.SetFloat(parameter, decibels);

        CreateSlider(label, "{0:P0}", 0f, 1f, VolumeDbToPercent(decibels), delegate (float x)
        {
            float newVolumeInDecibels = VolumePercentToDb(x);
            audioMixer.SetFloat(parameter, newVolumeInDecibels);
            audioSource.outputAudioMixerGroup = group; // Targets different volume groups
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
            PlayerPrefs.SetFloat(parameter, newVolumeInDecibels);
            PlayerPrefs.Save();
        }
        );
    }

    /// <summary>
    /// Inverse of VolumePercentToDb: 0 dB gives 0.99 and -80 dB gives 0.
    /// </summary>
    private float VolumeDbToPercent(float d)
    {
        float percent = Mathf.Pow(10f, d / 40f) - 0.01f;
        return percent;
    }

    /// <summary>
    /// The 0.01 offset keeps the logarithm finite at 0: 0% maps to -80 dB, 50% to about -11.7 dB,
    /// and 100% to about 0.17 dB.
    /// </summary>
    private float VolumePercentToDb(float p)
    {
        float decibels = Mathf.Log10(p + 0.01f) * 40;
        return decibels;
    }
}
