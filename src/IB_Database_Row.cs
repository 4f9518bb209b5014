/*
 * A database row that exposes its string row id.
 */
using System;

using Object = UnityEngine.Object;
using GameObject = UnityEngine.GameObject;
using Debug = UnityEngine.Debug;

public interface IB_Database_Row
{
    string RowId { get; }
}
