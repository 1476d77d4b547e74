using UnityEngine;

/// <summary>
/// Named only by BossBone's RequireComponent; growth itself is done by Growth.
/// </summary>
public class GrowthManager : MonoBehaviour {
}
