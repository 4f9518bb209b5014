/*
 * Node value kinds: none, string, integer, float, object or asset.
 */
using UnityEngine;


public enum EParamListNodeType
{
    NONE,
    STRING,
    INTEGER,
    FLOAT,
    OBJECT,
    ASSET,
}
