/*
 * Decides whether something may spawn at a world position and which way it should face. GetPass
 * evaluates one of five patterns (Perlin noise, spirals, marble stripes, Voronoi edges or Voronoi
 * centres) to get a value and an angle. It then adds a fixed offset and a per-position random
 * turn. The position passes when the value lies inside passRange, and noiseValue reports where in
 * that range it fell. Random2 hashes positions, so results repeat for the same position and
 * settings.
 */
using Random = UnityEngine.Random;
using System;
using UnityEngine;

[Serializable]
public class SpawnerFunction {
    public enum SpawnerFunctionType {
        PerlinNoise,
        Spiral,
        Marble,
        VoronoiEdge,
        VoronoiCentre
    }

    [SerializeField]
    private SpawnerFunctionType spawnerFunctionType = SpawnerFunctionType.PerlinNoise;
    [SerializeField, FloatMinMaxSlider(0, 1, false)]
    public FloatMinMax passRange;
    [Range(-180, 180), SerializeField]
    private float rotationOffset;

    [Header("Spiral"), SerializeField]
    private float spiralSize;
    [Range(0, 1), SerializeField]
    private float spiralAngle;

    [Header("Voronoi"), SerializeField]
    private float voronoiScale;
    [Range(0, 180), SerializeField]
    private float rotationRandomize = 180;

    [Header("Perlin Noise"), Range(0, 1), SerializeField]
    public float noiseFrequency = 1;

    [Header("Marble"), Range(0,0.2f), SerializeField]
    private float marbleScale = 0.1f;
    [SerializeField]
    private float xFactor = 1;
    [SerializeField]
    private float yFactor = 1;
    [SerializeField]
    private float turbulence = 1;


    public bool GetPass(Vector2 position, out float angle, out float noiseValue) {
        float f = 1;
        float x = position.x;
        float y = position.y;
        angle = 0;

        switch (spawnerFunctionType) {
            case SpawnerFunctionType.PerlinNoise: {

                    // Apply a different rotation for easier control
                    f = Mathf.PerlinNoise(x * noiseFrequency, y * noiseFrequency);
                    // Example: a noise value of 0.5 gives 270 degrees.
                    angle = f * 360f + 90;
                    break;

                }
            case SpawnerFunctionType.Spiral: {

                    // The plane is folded into mirrored tiles of spiralSize, with every other
                    // column shifted half a tile in y. Example: size 10 and x = 12 give
                    // PingPong(17, 10) = 3, so x becomes -2.
                    float halfPeriod = spiralSize * 0.5f;
                    float n = Mathf.Round(x / spiralSize);
                    if (n % 2 == 0) {
                        y -= spiralSize / 2;
                    }
                    x = (Mathf.PingPong(x + halfPeriod, spiralSize) - halfPeriod);
                    y = (Mathf.PingPong(y + halfPeriod, spiralSize) - halfPeriod);

                    float s = spiralAngle;
                    float turnFraction = Mathf.Log(s);
                    turnFraction = .5f / s;
                    float r = x * x + y * y;
                    float phi = Mathf.Atan2(y, x) / Mathf.PI;
                    // phi is the polar angle in half turns (-1 to 1). Adding the log of the
                    // squared radius divided by 0.5 / spiralAngle winds it into a logarithmic
                    // spiral. Taking the remainder by 2 and halving keeps f between -1 and 1.
                    f = (phi + Mathf.Log(r) / turnFraction) % 2 * .5f;
                    angle = Math2D.Angle(new Vector2(x, y)) + 90f;
                }
                break;

            case SpawnerFunctionType.Marble: {
                    float noise = 0;
                    float scale = 16;
                    float unScale = scale;
                    x *= marbleScale;
                    y *= marbleScale;

                    // Five octaves at scales 16, 8, 4, 2 and 1, each weighted by its scale. The
                    // weights total 31, so dividing by 16 leaves the sum roughly between 0 and 2.
                    while (unScale >= 1) {
                        float roughnessAmount = Mathf.PerlinNoise(x / unScale, y / unScale);
                        noise += roughnessAmount * unScale;
                        unScale /= 2;
                    }

                    noise = noise / scale;
                    // A linear ramp along (xFactor, yFactor), bent by the noise; taking the
                    // absolute sine turns it into repeating stripes.
                    float t = x * xFactor + y * yFactor + noise * turbulence;
                    float sin = Mathf.Sin(t);
                    f = Mathf.Abs(sin);
                    angle = Math2D.Angle(new Vector2(xFactor, yFactor)) + 90f;
                    if (sin < 0) {
                        angle += 180;
                    }
                }
                break;

                
            case SpawnerFunctionType.VoronoiEdge:
            case SpawnerFunctionType.VoronoiCentre: {
                    Voronoi(x, y, out f, out angle, spawnerFunctionType == SpawnerFunctionType.VoronoiCentre);
                }
                break;

            default:
                break;
        }

        angle += rotationOffset;
        // Random2 depends only on position, so this turn is repeatable. With rotationRandomize 180
        // and a hash of 0.25, it adds -90 degrees.
        angle += Mathf.Lerp(-rotationRandomize, rotationRandomize, Random2(position).x);

        noiseValue = passRange.InverseLerp(f);
        return passRange.Includes(f);
    }

    /// <summary>
    /// Cells are voronoiScale wide, and each cell holds one feature point placed by hashing its
    /// cell coordinates.
    /// </summary>
    private void Voronoi(float x, float y, out float value, out float angle, bool doOnlyDistanceFromCellCentre) {
        // Calculate cell region and sample pos

        float regionX = Mathf.Floor(x / voronoiScale);
        float offsetX = Mathf.Repeat(x / voronoiScale, 1);

        float regionY = Mathf.Floor(y / voronoiScale);
        float offsetY = Mathf.Repeat(y / voronoiScale, 1);
        
        Vector2 cellPos = new Vector2(regionX, regionY);
        Vector2 samplePos = new Vector2(offsetX, offsetY);

        // Determine which cell the point is in
        Vector2 cell = Vector2.zero;
        Vector2 difference = Vector2.zero;

        float rotation = 0;

        // 8 exceeds any squared distance to a point in the 3x3 neighbourhood (at most 2 per axis),
        // so the first candidate always replaces it.
        float minDist = 8;  // Minimum distance
        for (int yOffset = -1; yOffset <= 1; yOffset++) {
            for (int xOffset = -1; xOffset <= 1; xOffset++) {
                Vector2 cell2 = new Vector2(xOffset, yOffset);
                Vector2 p = cell2 + Random2(cellPos + cell2) - samplePos;
                float dist = Vector2.Dot(p, p);
                if (dist < minDist) {
                    minDist = dist;
                    difference = p;
                    cell = cell2;
                    rotation = Math2D.Angle(p) - 90;
                }
            }
        }
        // In centre mode, f is 1 at a feature point and falls with the squared distance from it.
        minDist = 1 - minDist;

        if (doOnlyDistanceFromCellCentre) {
            value = minDist;
            angle = rotation;
            return;
        }

        // Then distance to colour border
        float minRimDist = 8;
        float rimRotation = 0;

        // The nearest border can lie against a point two cells away, hence the 5x5 search around
        // the nearest cell.
        for (int yOffset = -2; yOffset <= 2; yOffset++) {
            for (int xOffset = -2; xOffset <= 2; xOffset++) {
                if (xOffset == 0 && yOffset == 0) {
                    continue;
                }

                Vector2 cell2 = cell + new Vector2(xOffset, yOffset);
                Vector2 p = cell2 + Random2(cellPos + cell2) - samplePos;

                // Positions are relative to the sample, so this is the distance from the sample to
                // the perpendicular bisector between the nearest point and p.
                float r = Vector2.Dot(0.5f * (difference + p), (p - difference).normalized);
                if (r < minRimDist) {
                    rimRotation = Math2D.Angle(p - difference) + 90;
                    minRimDist = r;
                }
            }
        }

        minRimDist = 1 - minRimDist;
        value = minRimDist;
        // Near a border (value close to 1) the angle follows the centre direction; deep inside a
        // cell it follows the border's direction.
        angle = Mathf.LerpAngle(rimRotation, rotation, value);
    }

    /// <summary>
    /// Maps a position to two values in [0, 1).
    /// </summary>
    private Vector2 Random2(Vector2 p) {
        // dot with vector (127.1,311.7) looks best, otherwise there are white blocks
        float x = Vector2.Dot(p, new Vector2(127.1f, 311.7f));
        // This outputs a floating point flickering rate of +/-3 units, too small to notice the tangible difference
        x = Mathf.Sin(x);
        x = Mathf.Repeat(x * 43758.5453123f, 1);

        float y = Vector2.Dot(p, new Vector2(269.5f, 183.3f));
        y = Mathf.Sin(y);
        y = Mathf.Repeat(y * 43758.5453123f, 1);
        return new Vector2(x, y);
    }
}
