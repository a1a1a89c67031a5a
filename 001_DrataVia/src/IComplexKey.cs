/*
 * Pairs two values into one key; the comparer treats two pairs as equal when both parts match by
 * default equality.
 */
using System.Collections.Generic;

public class ComplexKey<TKey, TVal>
{
    public TKey key;
    public TVal val;

    public ComplexKey(TKey _type, TVal _id)
    {
        key = _type;
        val = _id;
    }

    public override string ToString()
    {
        return val + " " + key.ToString();
    }

}



public class ComplexKeyComparer<TType, TID> : IEqualityComparer<ComplexKey<TType, TID> >
{
    public bool Equals(ComplexKey<TType, TID> x, ComplexKey<TType, TID> y)
    {
        return EqualityComparer<TID>.Default.Equals(x.val, y.val) && EqualityComparer<TType>.Default.Equals(x.key, y.key);
    }

    public int GetHashCode(ComplexKey<TType, TID> obj)
    {
        // XOR of both hashes, so pairs that compare equal also hash alike.
        return obj.val.GetHashCode() ^ obj.key.GetHashCode();
    }
}
