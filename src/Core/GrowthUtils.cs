/*
 * Static geometry helpers that decide where and whether a new zooid may attach to a siphonophore.
 * Only live Structure or Head zooids accept connections. The gap between two zooids is centre
 * distance minus both collider radii, with each radius scaled by the larger of its lossy x and y
 * scale. UpdateSnap projects the requested position onto each neighbour's allowed connection
 * angles and takes the nearest unblocked candidate that has a connectable zooid. It then rewrites
 * position, rotation and the caller's neighbour list in place. The static buffers are shared by
 * all calls, so their contents last only until the next call.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrowthUtils {
  private const float connectionMargin = 0.2f;
  /// <summary>
  /// OverlapCircleNonAlloc fills at most these 16 slots, and any further hits are not reported.
  /// </summary>
  private static Collider2D[] overlapResults = new Collider2D[16];
  private static List<Vector3> snapPositions = new List<Vector3>();

  /// <summary>
  /// Update the closest connection angle (snapping)
  /// </summary>
  public static void UpdateSnap(ref Vector2 position, ref float rotation, List<Zooid> neighborZooids, Zooid zooid, Siphonophore owner, int rotationBias = 0, List<Zooid> ignoredZooids = null) {
    float radius = CircleColliderRadius(zooid.CircleCollider);
    snapPositions.Clear();
    foreach(Zooid otherZooid in neighborZooids) {
      if(!CanConnectTo(otherZooid) || otherZooid == zooid)
        continue;
      // The direction comes from the neighbour's own connection angles relative to its rotation;
      // the candidate point then sits radius + otherRadius + 0.001 from the neighbour's centre
      // (for example radii 0.5 and 0.3 give 0.801), so the two circles just touch.
      Vector2 normalizedPos = Collider2DClosestPointSnapped(otherZooid, position, otherZooid.CircleCollider);
      float otherRadius = CircleColliderRadius(otherZooid.CircleCollider);
      Vector2 snappedPoint = (Vector2)otherZooid.transform.position + normalizedPos * (radius + otherRadius + 0.001f);
      snapPositions.Add(snappedPoint);
      DebugUtils.DrawCross(snappedPoint, 0.1f);
    }

    // Clearing the caller's list means an early return leaves it empty with position and rotation
    // unchanged, which makes GrowPrefab refuse to grow.
    neighborZooids.Clear();

    // Sort snapped positions by distance from cursor
    Vector2 thisPosition = position;
    // Sorting nearest-first makes the first candidate that passes the checks below the closest
    // valid spot.
    snapPositions.Sort((Vector3 x, Vector3 y) => {
      Vector2 difference = (Vector2)x - thisPosition;
      float distance = difference.sqrMagnitude;
      return distance.CompareTo(((Vector2)y - thisPosition).sqrMagnitude);
    });

    List<Zooid> combinedNeighbours = null;

    for(int i = 0; i < snapPositions.Count; ++i) {
      Vector3 p = snapPositions[i];

      if(IsBlocked(owner, zooid, p, ignoredZooids))
        continue;
      combinedNeighbours = GetConnectableZooidsNearPosition(owner, zooid, p, 0.25f);
      if(combinedNeighbours.Count > 0) {
        position = p;
        break;
      }
    }

    if(combinedNeighbours == null || combinedNeighbours.Count == 0)
      return;

    Vector2 average = Vector2.zero;
    Vector2 snapPosition = combinedNeighbours[0].transform.position;
    float minDistSqr = float.MaxValue;
    foreach(Zooid neighbor in combinedNeighbours) {
      // Zooids already linked to this zooid are skipped, so only new connections are returned and
      // considered for orientation.
      if(zooid.neighbors != null && zooid.neighbors.Contains(neighbor))
        continue;
      average += (Vector2)neighbor.transform.position;
      Vector2 pos = neighbor.transform.position;
      float dist = (position - pos).sqrMagnitude;
      if(dist < minDistSqr) {
        snapPosition = pos;
        minDistSqr = dist;
      }
      neighborZooids.Add(neighbor);
    }
    average = average / neighborZooids.Count;

    // The zooid is turned toward its nearest new neighbour using its own connection angles;
    // rotationBias cycles which connection index is chosen.
    float snapAngle = 180 - Math2D.Angle(snapPosition - position);
    rotation = -AngleSnap(zooid, snapAngle, snapAngle, rotationBias);
  }

  /// <summary>
  /// Uses 75% of the radius so slight overlaps with blockers are tolerated; the returned collider,
  /// or null, serves as the result.
  /// </summary>
  public static Collider2D IsPositionBlocked(Vector2 position, float prefabColliderRadius) {
    return Physics2D.OverlapCircle(position, prefabColliderRadius * 0.75f, GameLayers.GrowthBlockerLayerMask);
  }

  public static bool CanConnectTo(Zooid zooid) {
    return zooid && zooid.IsAlive() 
      && (
      zooid.zooidType == ZooidType.Structure
          || zooid.zooidType == ZooidType.Head
      );
  }

  /// <summary>
  /// Example: radius 0.5 with lossy scale (2, 1) gives 1.
  /// </summary>
  public static float CircleColliderRadius(CircleCollider2D circleCollider) {
    Vector3 scale = circleCollider.transform.lossyScale;
    return circleCollider.radius * Mathf.Max(scale.x, scale.y);
  }

  private static Vector2 Collider2DClosestPointSnapped(Zooid zooid, Vector2 position, Collider2D collider) {
    Vector2 localPos = collider.transform.position;
    float ang = Math2D.Angle(position - localPos);
    float referenceAngle = collider.transform.rotation.eulerAngles.z;
    ang = AngleSnap(zooid, ang, referenceAngle);
    return Math2D.AngleToVector(ang);
  }

  /// <summary>
  /// Compares the angle relative to the reference with each connection angle using the shortest
  /// wrapped difference, and keeps the first strictly nearest. Example: reference 30 and angle 125
  /// give 95; with angles {0, 90, 180, 270} the nearest is 90, so the result is 120. An empty angle
  /// list returns referenceAngle.
  /// </summary>
  private static float AngleSnap(Zooid zooid, float angle, float referenceAngle, int rotationBias = 0) {
    float transformedAngle = angle - referenceAngle;
    float[] snappingConnectionAngles = zooid.info.ConnectionAngles;
    float bestAngle = 0;
    float deltaBestAngle = 360;
    for(int i = 0; i < snappingConnectionAngles.Length; i++) {
      float ang = snappingConnectionAngles[i];
      float localDeltaBestAngle = Mathf.Abs(Mathf.DeltaAngle(transformedAngle, ang));
      if(localDeltaBestAngle < deltaBestAngle) {
        deltaBestAngle = localDeltaBestAngle;
        int newIndex = Math.Mod(i + rotationBias, snappingConnectionAngles.Length);
        bestAngle = snappingConnectionAngles[newIndex];
      }
    }
    float returnAngle = bestAngle + referenceAngle;
    return returnAngle;
  }


  /// <summary>
  /// Returns true at the first live Structure or Head zooid, other than the zooid itself, whose
  /// edge gap from position is below maxGap.
  /// </summary>
  public static bool HasConnectableZooidsNearPosition(Siphonophore siphonophore, Zooid zooid, Vector2 position, float maxGap = .25f) {
    float r = CircleColliderRadius(zooid.CircleCollider);
    foreach(Zooid otherZooid in siphonophore.zooids) {
      bool connection = CanConnectTo(otherZooid) || CanConnectTo(otherZooid);
      if(!connection)
        continue;
      if(zooid == otherZooid)
        continue;
      float r2 = CircleColliderRadius(otherZooid.CircleCollider);
      float gap = (otherZooid.rig.position - position).magnitude;
      if(gap - r2 - r >= maxGap)
        continue;
      return true;
    }
    return false;
  }

  /// <summary>
  /// A connectable zooid (Structure or Head) gets every nearby connectable zooid as a joint. Any
  /// other type gets only the single nearest one. Example: gaps 0.1 and 0.05 yield just the 0.05
  /// zooid for a non-structural zooid, but both for a structural one.
  /// </summary>
  public static List<Zooid> GetConnectableZooidsNearPosition(Siphonophore siphonophore, Zooid zooid, Vector2 position, float maxGap = .25f) {
    List<Zooid> joints = new List<Zooid>();
    bool connectable = CanConnectTo(zooid);
    float minDist = float.MaxValue;
    float r1 = CircleColliderRadius(zooid.CircleCollider);
    foreach(Zooid otherZooid in siphonophore.zooids) {
      bool connection = CanConnectTo(otherZooid);
      if(!connection)
        continue;
      if(zooid == otherZooid)
        continue;
      float r2 = CircleColliderRadius(otherZooid.CircleCollider);
      float gap = (otherZooid.rig.position - position).magnitude - r2 - r1;
      if(gap >= maxGap)
        continue;
      if(connectable) {
        joints.Add(otherZooid);
      } else {
        if(gap < minDist) {
          minDist = gap;
          if(joints.Count > 0)
            joints[0] = otherZooid;
          else
            joints.Add(otherZooid);
        }
      }
    }
    return joints;
  }

  /// <summary>
  /// Reports blocked on any of three checks. The first is any collider in the literal layer mask
  /// within 75% of the radius. The second is another Zooid collider within the full radius that is
  /// not ignored. The third is a body zooid whose circle overlaps this one.
  /// </summary>
  public static bool IsBlocked(Siphonophore siphonophore, Zooid zooid, Vector2 position, List<Zooid> ignoredZooids = null) {
    float r = CircleColliderRadius(zooid.CircleCollider);
    if(Physics2D.OverlapCircle(position, r * 0.75f, 132609)) {
      return true;
    }
    int hits = Physics2D.OverlapCircleNonAlloc(position, r, overlapResults, GameLayers.ZooidLayerMask);
    for(int i = 0; i < hits; ++i) {
      Zooid otherZooid = overlapResults[i].GetComponent<Zooid>();
      if(otherZooid == null)
        continue;
      if(ignoredZooids != null && ignoredZooids.Contains(otherZooid))
        continue;
      if(otherZooid != null && otherZooid != zooid) {
        return true;
      }
    }
    foreach(Zooid otherZooid in siphonophore.zooids) {
      if(zooid == otherZooid)
        continue;
      if(ignoredZooids != null && ignoredZooids.Contains(otherZooid))
        continue;
      float otherRadius = CircleColliderRadius(otherZooid.CircleCollider);
      float gap = (otherZooid.rig.position - position).magnitude;
      if(gap - otherRadius - r < 0)
        return true;
    }
    return false;
  }
}
