/*
 * Base for id-indexed row tables stored as assets. Subclasses supply the lookup and Load, and
 * AllRows is not serialized.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ProtoBuf;

using CMath;

public abstract class IB_Database<T> : CScriptableObject
{
	public abstract T this[string id] { get; }

	[NonSerialized]
	public List<T> AllRows = new List<T>();

	public List<TextAsset> m_Data;

	public abstract void Load();


	public override List<UnityEngine.Object> getSubObject() {
		return null;
	}
}
