using UnityEngine;

// The pooled effects that zooids, food and the siphonophore create, and the renderer that joins two zooids.
// Made before any scene exists, so they are prefabs. The particle systems are blank: only their duration
// matters (a SimpleEffect returns to its pool after it, a FollowingEffect once its particles are over).
public static class EffectAssets
{
    public static FollowingEffect rippleEffect;
    public static SimpleEffect zooidDamagedEffect;
    public static SimpleEffect zooidExplodeEffect;
    public static SimpleEffect foodEatenEffect;
    public static GraphicsConnector zooidConnector;

    public static void Register()
    {
        rippleEffect = CreateFollowingEffect("Ripple Effect", 1f);
        zooidDamagedEffect = CreateSimpleEffect("Zooid Damaged Effect", 0.5f);
        zooidExplodeEffect = CreateSimpleEffect("Zooid Explode Effect", 1f);
        // A zooid killed outright bursts, and its burst pops the corpses round it in a quarter second: a killed
        // head's colony, dead already, bursts zooid by zooid into food.
        DeadZooidSweeper sweeper = zooidExplodeEffect.gameObject.AddComponent<DeadZooidSweeper>();
        sweeper.range = 1.5f;
        sweeper.speed = 4f;
        foodEatenEffect = CreateSimpleEffect("Food Eaten Effect", 0.5f);
        zooidConnector = CreateConnector("Zooid Connector");
    }

    // Plays once for its duration wherever SimpleEffect.Create puts it (only where the camera sees, as in the game).
    public static SimpleEffect CreateSimpleEffect(string name, float duration)
    {
        GameObject effectObject = new GameObject(name);
        ParticleSystem particles = effectObject.AddComponent<ParticleSystem>();
        particles.duration = duration;
        SimpleEffect effect = effectObject.AddComponent<SimpleEffect>();
        Wire.Set(effect, "particleSystem", particles);
        effect.duration = duration;
        return effect;
    }

    // Follows its target; its particles play on enable and it goes back to the pool once they are over and it
    // has been removed (or its target is gone).
    public static FollowingEffect CreateFollowingEffect(string name, float duration)
    {
        GameObject effectObject = new GameObject(name);
        ParticleSystem particles = effectObject.AddComponent<ParticleSystem>();
        particles.duration = duration;
        FollowingEffect effect = effectObject.AddComponent<FollowingEffect>();
        Wire.Set(effect, "particleSystem", particles);
        return effect;
    }

    // ZooidGraphics colours the root SpriteRenderer with the zooid's connection colour.
    public static GraphicsConnector CreateConnector(string name)
    {
        GameObject connectorObject = new GameObject(name);
        connectorObject.AddComponent<SpriteRenderer>().sprite = StartUI.blankSprite;
        return connectorObject.AddComponent<GraphicsConnector>();
    }
}
