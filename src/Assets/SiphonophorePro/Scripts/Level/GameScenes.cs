/*
 * Scene layout asset: environments hold level variants, each an ordered list of area scenes, plus
 * the persistent gameplay scenes. SceneField stores a scene reference and a string, and converts
 * implicitly to that string.
 */
using UnityEngine;

public class GameScenes : ScriptableObject
{
    [System.Serializable]
    public class Environment
    {
        public Level[] levels;
    }

    [System.Serializable]
    public class Level
    {
        public SceneField[] areas;
    }

    public Environment[] environments;

    public SceneField[] gameplayScenes;
}

[System.Serializable]
public class SceneField
{
    [SerializeField]
    private Object m_SceneAsset;

    /// <summary>
    /// GameSceneManager treats this string as a scene path: it passes it to GetSceneByPath and
    /// LoadScene and compares it with paths from SceneUtility.
    /// </summary>
    [SerializeField]
    private string m_SceneName = string.Empty;

    public string SceneName
    {
        get { return m_SceneName; }
    }

    // Makes it work with the existing Unity methods (LoadLevel/LoadScene)
    public static implicit operator string(SceneField sceneField)
    {
        return sceneField.SceneName;
    }

    public override string ToString()
    {
        return m_SceneName;
    }
}
