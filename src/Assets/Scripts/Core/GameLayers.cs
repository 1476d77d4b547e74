/// <summary>
/// Unity layer indices, each paired with its bit mask, which is 1 shifted left by the index; for
/// example ZooidLayer 15 gives 1 &lt;&lt; 15 = 32768. The combined masks OR several layers
/// together: environment is spike plus default; solids add zooid, destructible container, food and
/// projectile; sinkable is solids plus decoration; growth blockers are solids without food. The
/// indices only mean something if they match the layers configured in the Unity project.
/// </summary>
public static class GameLayers
{
    public const int IgnoreRaycastLayer = 2;
    public const int IgnoreRaycastLayerMask = 1 << IgnoreRaycastLayer;
    public const int ZooidLayer = 15;
    public const int ZooidLayerMask = 1 << ZooidLayer;
    public const int FoodLayer = 11;
    public const int FoodLayerMask = 1 << FoodLayer;
    public const int CloudLayer = 12;
    public const int CloudLayerMask = 1 << CloudLayer;
    public const int DefaultLayer = 0;
    public const int DefaultLayerMask = 1 << DefaultLayer;
    public const int SpikeLayer = 17;
    public const int SpikeLayerMask = 1 << SpikeLayer;
    public const int DecorationLayer = 8;
    public const int DecorationLayerMask = 1 << DecorationLayer;
    public const int ProjectileLayer = 9;
    public const int ProjectileLayerMask = 1 << ProjectileLayer;
    public const int DestructibleContainerLayer = 10;
    public const int DestructibleContainerLayerMask = 1 << DestructibleContainerLayer;

    public const int EnvironmentLayerMask = SpikeLayerMask | DefaultLayerMask;
    public const int SolidsLayerMask = ZooidLayerMask | SpikeLayerMask | DefaultLayerMask | DestructibleContainerLayerMask | FoodLayerMask | ProjectileLayerMask;
    public const int SinkableLayerMask = ZooidLayerMask | SpikeLayerMask | DefaultLayerMask | DestructibleContainerLayerMask | FoodLayerMask | ProjectileLayerMask | DecorationLayerMask;
    public const int GrowthBlockerLayerMask = ZooidLayerMask | SpikeLayerMask | DefaultLayerMask | DestructibleContainerLayerMask | ProjectileLayerMask;
}
