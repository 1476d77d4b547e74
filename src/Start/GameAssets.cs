using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;

// The project's ScriptableObject assets under Resources, and the assets that scenes point at.
public static class GameAssets
{
    public static PostProcessingProfile mainMenuProfile;
    public static AudioClip uiSampleClip;
    public static GameParameters gameParameters;

    public static void Register()
    {
        mainMenuProfile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        mainMenuProfile.name = "MainMenuProfile";

        uiSampleClip = new AudioClip();
        uiSampleClip.name = "UI Sample";
        uiSampleClip.length = 0.5f;

        gameParameters = CreateGameParameters();
        Resources.Register("GameParameters", gameParameters);
        Resources.Register("GameScenes", CreateGameScenes());
    }

    private static GameParameters CreateGameParameters()
    {
        GameParameters parameters = ScriptableObject.CreateInstance<GameParameters>();
        parameters.name = "GameParameters";
        parameters.audioMixer = CreateAudioMixer();
        parameters.versionStampShort = "v1.0";
        parameters.versionStamp = "Siphonophore v1.0";

        // A zooid costs 35% of its base cost more for each zooid of its kind that the colony has grown.
        parameters.zooidCostIncreaseForEachZooidSeparately = true;
        parameters.zooidCostMinZooidCountBeforeRising = 0;
        parameters.zooidCostIncreasePerZooid = 0.35f;

        // Below 1 unit a second the water drag on a colony is a quarter as strong, so it glides to rest.
        parameters.deformableDragVelocityThreshold = 1f;
        parameters.deformableDragUnderVelocityThresholdMultiplier = 0.25f;

        // A zooid that eats swells by a quarter and shrinks back within a quarter second.
        parameters.foodConsumeScaleCurve = new AnimationCurve(new Keyframe(0f, 1.25f), new Keyframe(0.25f, 1f));

        // A tutorial spot's text swells a little past full size as it fades in, then settles (TutorialSpot scales
        // the spot, its trigger included, so the curve never shrinks it much).
        parameters.tutorialTextScaling = new AnimationCurve(new Keyframe(0f, 0.9f), new Keyframe(0.7f, 1.05f), new Keyframe(1f, 1f));

        AudioClip invalidActionClip = new AudioClip();
        invalidActionClip.name = "Invalid Action";
        invalidActionClip.length = 0.25f;
        parameters.uiSoundInvalidAction = invalidActionClip;

        // The boss lairs' music, looping while the boss lives.
        GameObject musicObject = new GameObject("Boss Battle Music");
        parameters.bossBattleMusic = musicObject.AddComponent<AudioSource>();
        parameters.bossBattleMusic.playOnAwake = false;
        parameters.bossBattleMusic.loop = true;
        parameters.bossBattleMusic.clip = new AudioClip();
        parameters.bossBattleMusic.clip.name = "Boss Battle";
        parameters.bossBattleMusic.clip.length = 90f;

        // The prefabs (food, effects, connector, despawner, build arrow) are set by ZooidAssets, the invisible
        // buffs by SkillAssets.
        return parameters;
    }

    // The exposed volume parameters (in dB) and the groups that OptionsMenuAudioUI looks up by name.
    private static AudioMixer CreateAudioMixer()
    {
        AudioMixer mixer = new AudioMixer();
        mixer.name = "AudioMixer";
        AddGroup(mixer, "Master", "MasterVolume");
        AddGroup(mixer, "Ambience", "AmbienceVolume");
        AddGroup(mixer, "Music", "MusicVolume");
        AddGroup(mixer, "Gameplay FX", "GameplayFXVolume");
        AddGroup(mixer, "Movement", "MovementVolume");
        AddGroup(mixer, "UI", "UIVolume");
        return mixer;
    }

    private static void AddGroup(AudioMixer mixer, string groupName, string volumeParameter)
    {
        AudioMixerGroup group = new AudioMixerGroup();
        group.name = groupName;
        group.audioMixer = mixer;
        mixer.groups.Add(group);
        mixer.parameters[volumeParameter] = 0f;
    }

    // Scene paths are the full build-list paths: GameSceneManager compares them with the build list.
    private static GameScenes CreateGameScenes()
    {
        GameScenes gameScenes = ScriptableObject.CreateInstance<GameScenes>();
        gameScenes.name = "GameScenes";
        gameScenes.environments = new GameScenes.Environment[0];
        gameScenes.gameplayScenes = new SceneField[] { CreateSceneField(MainScene.Path) };
        return gameScenes;
    }

    private static SceneField CreateSceneField(string path)
    {
        SceneField sceneField = new SceneField();
        Wire.Set(sceneField, "m_SceneName", path);
        return sceneField;
    }
}
