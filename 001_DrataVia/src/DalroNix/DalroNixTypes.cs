/*
 * Declares int-backed enums naming a JSON value's kind and the float and integer widths; members
 * take values from zero in declared order.
 */
using System;
using UnityEngine;

namespace DalroNix
{
    #region Enums
    public enum JObjectKind : int
    {
        Object,
        Array,
        String,
        Number,
        Boolean,
        Null
    }
    
    
    public enum FloatSize : int
    {
        Double,
        Single,
    }

    public enum IntegerSize : int
    {
        UInt64,
        Int64,
        UInt32,
        Int32,
        UInt16,
        Int16,
        UInt8,
        Int8,
    }
    #endregion Enums
}
