/// <summary>
/// Object that sinks; its distance relative to the source defaults to zero.
/// </summary>
public interface ISinkable
{
    void Sink(float relativeDistanceFromSource = 0);
}
