/*
 * Holds a serialised field layout as lists of oriented-box and circle areas. Each area carries an
 * id, position, usage and shape type, and exposes a 2D collision shape that is built on first
 * access and then cached. m_AllPoints is not serialised and starts empty.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using CMath;


public class CBS_FieldData : CScriptableObject
{
    public List<CBS_FieldAreaData_OBB> m_area_OBB = new List<CBS_FieldAreaData_OBB>();
    public List<CBS_FieldAreaData_Circle> m_area_Circle = new List<CBS_FieldAreaData_Circle>();

    [NonSerialized]
    public CGridVector[] m_AllPoints = new CGridVector[0];

    public override List<UnityEngine.Object> getSubObject()
    {
        return null;
    }
}

public abstract class CBS_FieldAreaData
{
    public string Id;
    public int AreaId;
    public CGridVector Position;
    public EAreaUsage AreaUsage;
    public EAreaType AreaType;
    public enum EAreaType
    {
        OBB, CIRCLE
    }
    public enum EAreaUsage
    {
        FIELD, BLOCK, GAME
    }
    public abstract CCollision2D collision { get; }
}

[Serializable]
public class CBS_FieldAreaData_OBB : CBS_FieldAreaData
{
    public CGridVector Size = new CGridVector(4, 4);
    public CRotation Rotation;

    CCollision2D_OBB coll;
    public override CCollision2D collision
    {
        get
        {
            // Size holds full extents and is halved; the y half-extent is passed first. The cached
            // shape does not pick up later changes to Position, Size or Rotation.
            if (coll == null)
            {
                coll = new CCollision2D_OBB(Size.y / 2f, Size.x / 2f, Position, Rotation);
            }
            return coll;
        }
    }

    public CBS_FieldAreaData_OBB Clone() {
        CBS_FieldAreaData_OBB temp = new CBS_FieldAreaData_OBB();
        return temp;
    }
}

[Serializable]
public class CBS_FieldAreaData_Circle : CBS_FieldAreaData
{
    public CGridUnit radius = new CGridUnit(1f);

    CCollision2D_Circle coll;
    public override CCollision2D collision
    {
        get
        {
            // Built once from Position and radius; later changes to either are not reflected.
            if (coll == null)
            {
                coll = new CCollision2D_Circle(Position, radius);
            }
            return coll;
        }
    }
}
