/*
 * Extension methods that convert Farseer and Unity vectors into grid vectors through
 * CGridVector.From.
 */
using Microsoft.Xna.Framework;
using UnityEngine;
using CMath;

public static class VectorExtension
{
    public static CGridVector ToGridVector(this FVector2 v)
    {
        return CGridVector.From(v);
    }

    public static CGridVector ToGridVector(this Vector3 v)
    {
        return CGridVector.From(v);
    }
}
