/*
 * A serializable pair whose equality ignores order, so (a, b) equals (b, a). The hash XORs both
 * element hashes, which is symmetric, so swapped pairs also hash alike and act as the same
 * dictionary key.
 */
using System;

[Serializable]
public class UnorderedPair<T> {
    public T First;
    public T Second;

    public UnorderedPair() { }

    public UnorderedPair(T first, T second) {
        this.First = first;
        this.Second = second;
    }

    public override bool Equals(object obj) {
        if (ReferenceEquals(this, obj)) {
            return true;
        }

        if (!(obj is UnorderedPair<T> otherPair)) {
            return false;
        }
        return First.Equals(otherPair.First) && Second.Equals(otherPair.Second)
                || First.Equals(otherPair.Second) && Second.Equals(otherPair.First);
    }

    public override int GetHashCode() {
        return First.GetHashCode() ^ Second.GetHashCode();
    }
}
