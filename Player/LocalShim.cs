// LOCAL ONLY (not committed): main's lottery scenes call Add<T>, which main lacks.
using UnityEngine;
public static partial class Scenes
{
    static T Add<T>(GameObject parent, string name) where T : Component { return Part<T>(parent, name); }
}
