/*
 * Base for zooid add-on behaviours; each enable caches the sibling Zooid and its colony.
 */
using UnityEngine;

public abstract class ZooidComponent : MonoBehaviour {
    public Zooid Zooid { get; private set; }

    protected Siphonophore siphonophore;

    protected virtual void OnEnable() {
        Zooid = GetComponent<Zooid>();

        siphonophore = Zooid.Siphonophore;
    }
}
