/// <summary>
/// GraphicUtils.GetOutlinePulse returns an outline pulse between 0.6 and 1.0 on unscaled time,
/// repeating every 1.6 seconds.
/// </summary>
public static class GraphicUtils
{
    public static float GetOutlinePulse()
    {
        return UnityEngine.Mathf.PingPong(UnityEngine.Time.unscaledTime / 2, 0.4f) + 0.6f;
    }
}
