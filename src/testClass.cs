/*
 * Sample types for CSON serialization: fields carry short keys through CSONSerialization, and
 * testClass adds strings, ints, a list, an array, nested CSON and an enum to its parent's fields.
 */
using System.Collections.Generic;
using UnityEngine;
using CMath;

public class testClassParent{
    [CSONSerialization("iP")]
    public int intP;
    [CSONSerialization("sP")]
    public string stringP;

    [IgnoreInCSONSerialization]
    public CGridUnit m_length;
    public CGridVector v = new CGridVector(1f, 2f);
}

public class testClass : testClassParent
{
    [CSONSerialization("ss")]
    public string string1;
    [CSONSerialization("ii")]
    public int int1 = 3;

    public List<int> intArr = new List<int>();
    public int[] intArr2 = new int[3];

    public CSON test ;
    public ETEST testEnum;
}
