/*
 * Abstract ScriptableObject base whose subclasses must list their sub-objects.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class CScriptableObject : ScriptableObject {
    public abstract List<UnityEngine.Object> getSubObject();
}
