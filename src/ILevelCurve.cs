/*
 * Values stored and read per level as objects, with a precalculation step.
 */
using System;

public interface ILevelCurve
{
    int NO_LEVEL { get; }

    void SetValue(object value, int level);

    object GetValue(int level);

    Type GetValueType();

    void Precalc();
}
