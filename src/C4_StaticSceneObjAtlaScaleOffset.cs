/*
 * Component holding an object's scale and offset inside an atlas, marked with the ReadOnly
 * attribute.
 */
using UnityEngine;

public class C4_StaticSceneObjAtlaScaleOffset : MonoBehaviour
{
[ReadOnly]
public Vector2 scaleInAtla, offsetInAtla;
}
