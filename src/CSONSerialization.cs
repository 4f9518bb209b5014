/*
 * Defines two field attributes: one carries a serialization name, which ToString returns, and one
 * marks a field to be skipped.
 */
using System;



[AttributeUsage(AttributeTargets.Field)]
public class CSONSerialization : System.Attribute {
    public readonly string serialname;

    public CSONSerialization(string name) {
        serialname = name;
    }

    public override string ToString() {
        return serialname;
    }
}
[AttributeUsage(AttributeTargets.Field)]
public class IgnoreInCSONSerialization : System.Attribute {
    public IgnoreInCSONSerialization() {
    }
}
