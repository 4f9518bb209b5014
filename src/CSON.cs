/*
 * Stores keyed, typed values as a tree: a CSON holds an ordered list of Element entries, and each
 * Element carries a key, a type tag and one payload, which for objects, arrays and grid vectors is
 * itself a nested CSON. Values enter through the typed Set methods and the string or int indexers,
 * or through loaders that build a tree from an XML string or a YamlDotNet node, and protobuf-net
 * can write the tree through the contract attributes. ToCSON and FromCSON walk an object's public
 * fields by reflection, map each field type to an element type and recurse into nested objects,
 * arrays and lists. When the type implements ICSONReadiable, they then let the object's own ToCSON
 * or FromCSON run on the same tree. Key lookups scan the list in order, and reading through an
 * indexer or a typed property can add or retype entries, so reads can change the tree.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using YamlDotNet.RepresentationModel;
using ProtoBuf;
using CMath;

[ProtoBuf.ProtoContractAttribute(Name=@"CSON")]

[System.Serializable]
public class CSON : global::ProtoBuf.IExtensible
{
	/// <summary>
	/// protobuf-net keeps fields it reads but cannot map to this contract here, through the
	/// IExtensible hook below.
	/// </summary>
	private global::ProtoBuf.IExtension extensionObject;
	/// <summary>
	/// One keyed entry. _ElementType decides which payload field is meaningful, and every typed
	/// setter that changes the type first clears all payloads through resetData, so after such a
	/// switch only the new payload holds a value.
	/// </summary>
	[ProtoBuf.ProtoContract(Name=@"Element")]
	[System.Serializable]
	public class Element : global::ProtoBuf.IExtensible
	{

		/// <summary>
		/// Payload mapping used by the properties below: INTEGER and BOOLEAN use _Int, FLOAT and
		/// GRID use _Float, STRING and ASSET use _String, and OBJECT, ARRAY and GRID_VECTOR use
		/// _Object. NONE is the state of a new Element and of an OBJECT set to null.
		/// </summary>
		[ProtoBuf.ProtoContract(Name=@"EElementType")]
		public enum EElementType
		{
			[ProtoBuf.ProtoEnum(Name=@"NONE", Value=0)]
			NONE=0,
			[ProtoBuf.ProtoEnum(Name=@"INTEGER", Value=1)]
			INTEGER=1,
			[ProtoBuf.ProtoEnum(Name=@"FLOAT", Value=2)]
			FLOAT=2,
			[ProtoBuf.ProtoEnum(Name=@"STRING", Value=3)]
			STRING=3,
			[ProtoBuf.ProtoEnum(Name=@"OBJECT", Value=4)]
			OBJECT=4,
			[ProtoBuf.ProtoEnum(Name=@"ASSET", Value=5)]
			ASSET=5,
			[ProtoBuf.ProtoEnum(Name=@"Grid", Value=6)]
			GRID=6,
			[ProtoBuf.ProtoEnum(Name=@"GridVector", Value=7)]
			GRID_VECTOR=7,
			[ProtoBuf.ProtoEnum(Name=@"Boolean", Value=8)]
			BOOLEAN=8,
			[ProtoBuf.ProtoEnum(Name=@"Array", Value=9)]
			ARRAY=9
		}

		/// <summary>
		/// Stays null for entries created by position, such as array items and the padding added by
		/// the int indexer.
		/// </summary>
		[ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Key", DataFormat = ProtoBuf.DataFormat.Default)]
		private  string _Key;

		[ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"ElementType", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
		private  CSON.Element.EElementType _ElementType;

		/// <summary>
		/// Protobuf member numbers need not follow declaration order; the number identifies each
		/// field on the wire, so it must stay fixed for stored data to read back.
		/// </summary>
		[ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"String", DataFormat = ProtoBuf.DataFormat.Default)]
		[System.ComponentModel.DefaultValue("")]
		private  string _String = string.Empty;
		[ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"Int", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
		[System.ComponentModel.DefaultValue(default(int))]
		private  int _Int;

		[ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"Float", DataFormat = ProtoBuf.DataFormat.FixedSize)]
		[System.ComponentModel.DefaultValue(default(float))]
		private  float _Float;
		[ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"Object", DataFormat = ProtoBuf.DataFormat.Default)]

		[System.ComponentModel.DefaultValue(null)]
		private  CSON _Object;
		private global::ProtoBuf.IExtension extensionObject;

		public Element()
		{
		}

		public Element(string key)
		{
			this._Key = key;
		}

		#region EasyGet/EasySet	
		public string Key
		{
			get { return _Key; }
		}

		public CSON.Element.EElementType ElementType
		{
			get { return _ElementType; }
		}
 
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Clears every payload so a type switch cannot leave, for example, an old _Int behind a
		/// new FLOAT tag. Setting the new tag is left to the caller.
		/// </summary>
		private void resetData()
		{
			_Int = 0;
			_Float = 0;
			_String = string.Empty;
			_Object = null;
		}

		/// <summary>
		/// Reads INTEGER directly and FLOAT through Mathf.Round, so FLOAT 2.6 reads as 3; any other
		/// type logs an error and yields 0. The setter retypes the entry to INTEGER and drops any
		/// previous payload.
		/// </summary>
		public int Int {
			get {
				if(_ElementType == EElementType.INTEGER)
					return _Int;
				else if (_ElementType == EElementType.FLOAT)
					return (int)Mathf.Round(_Float);
				Debug.LogError("CSON Type Error");
				return 0;
			}

			set
			{
				if(_ElementType != EElementType.INTEGER)
				{
					resetData();
					_ElementType = EElementType.INTEGER;
				}
			    _Int = value;
			}
		}

		/// <summary>
		/// Reads FLOAT directly and widens INTEGER, so INTEGER 7 reads as 7.0; other types log an
		/// error and yield 0.
		/// </summary>
		public float Float {
			get {
				if(_ElementType == EElementType.FLOAT)
					return _Float;
				else if (_ElementType == EElementType.INTEGER)
					return _Int;
				Debug.LogError("CSON Type Error");
				return 0;
			}
			set
			{
				if(_ElementType != EElementType.FLOAT)
				{
					resetData();
					_ElementType = EElementType.FLOAT;
				}
				_Float = value;
			}
		}

		/// <summary>
		/// Formats INTEGER and FLOAT with ToString under the current culture, so FLOAT 1.5 can read
		/// as "1,5" on some locales; ASSET, BOOLEAN and the other types log an error and yield an
		/// empty string.
		/// </summary>
		public string String {
			get {
				if (_ElementType == EElementType.STRING) {
					return _String;
				} else if (_ElementType == EElementType.INTEGER) {
					return _Int.ToString();
				} else if (_ElementType == EElementType.FLOAT) {
					return _Float.ToString();
				}
				Debug.LogError("CSON Type Error");
			    return string.Empty;
			}
			set
			{
				if(_ElementType != EElementType.STRING)
				{
					resetData();
					_ElementType = EElementType.STRING;
				}
				_String = value;
			}
		}

		/// <summary>
		/// Reading is not passive: on any non-OBJECT entry the getter wipes the payload and
		/// installs a new empty CSON, so an INTEGER 5 read through Object becomes an empty OBJECT
		/// and the 5 is gone. Check ElementType first when the old value matters.
		/// </summary>
		public CSON Object
		{
			get
			{
				if(_ElementType == EElementType.OBJECT)
					return _Object;
				// Re Create 防止乱设置导致没数据
				resetData();
				_ElementType = EElementType.OBJECT;
				_Object = new CSON();
				return _Object;
			}
			// Assigning null ends in NONE rather than an OBJECT without a child, so a later read
			// through the getter creates a fresh child instead of returning null.
			set
			{
				if(_ElementType != EElementType.OBJECT)
				{
					resetData();
					_ElementType = EElementType.OBJECT;
				}

				_Object = value;
				if(_Object == null)
					_ElementType = EElementType.NONE;
			}
		}
	    
		/// <summary>
		/// GRID values live in _Float. The getter also accepts FLOAT and INTEGER, so INTEGER 3
		/// reads as new CGridUnit(3); other types log an error and yield CGridUnit.zero.
		/// </summary>
		public CGridUnit GridUnit
		{
			get
			{
				if (_ElementType == EElementType.GRID)
				{
					return new CGridUnit(_Float);
				}
				else if(_ElementType == EElementType.FLOAT)
				{
					return new CGridUnit(_Float);
				}
				else if (_ElementType == EElementType.INTEGER)
				{
					return new CGridUnit(_Int);
				}
				Debug.LogError("CSON Type Error");
	            return CGridUnit.zero;
			}
			set
			{
				if(_ElementType != EElementType.GRID)
				{
					resetData();
					_ElementType = EElementType.GRID;
				}
			    _Float = value.unit;
			}
		}

		/// <summary>
		/// Stored as a child CSON holding GRID entries under "X" and "Y". A GRID_VECTOR with no
		/// child reads as CGridVector.zero without logging, and a missing X or Y reads as zero
		/// through GetGridUnit.
		/// </summary>
		public CGridVector GridVector
		{
			get
			{
				if (_ElementType == EElementType.GRID_VECTOR)
				{
					if (_Object != null)
					{
						var x = _Object.GetGridUnit("X", CGridUnit.zero);
						var y = _Object.GetGridUnit("Y", CGridUnit.zero);
						return new CGridVector(x, y);
					}
				}
				else {
					Debug.LogError("CSON Type Error");
				}
				return CGridVector.zero;
			}
			set
			{
				if(_ElementType != EElementType.GRID_VECTOR)
				{
					resetData();
					_ElementType = EElementType.GRID_VECTOR;
				}

				// An existing child is reused, so any extra keys in it survive; X and Y are
				// overwritten in place.
				if (_Object == null) {
					_Object = new CSON ();
				}
				_Object.SetGridUnit("X", value.x);
				_Object.SetGridUnit("Y", value.y);
			}
		}

		/// <summary>
		/// Stored in _Int as 1 or 0. The getter treats any positive _Int, such as 2, as true, and
		/// converts no other type: a non-BOOLEAN entry logs an error and yields false.
		/// </summary>
		public bool Boolean
		{
			get
			{
				if(_ElementType == EElementType.BOOLEAN)
					return _Int > 0 ? true : false;
				Debug.LogError("CSON Type Error");
				return false;
			}
			set
			{
				if(_ElementType != EElementType.BOOLEAN)
				{
					resetData();
					_ElementType = EElementType.BOOLEAN;
				}
				_Int = value? 1 : 0;
			}
		}

	    /// <summary>
	    /// Same recreate-on-read rule as Object: a non-ARRAY entry becomes an empty ARRAY when
	    /// read.
	    /// </summary>
	    public CSON Array
	    {
			get
			{
				if(_ElementType == EElementType.ARRAY)
					return _Object;
				// Re Create 防止乱设置导致没数据
				resetData();
				_ElementType = EElementType.ARRAY;
				_Object = new CSON();
				return _Object;
			}
			set
			{
				if(_ElementType != EElementType.ARRAY)
				{
					resetData();
					_ElementType = EElementType.ARRAY;
				}
				// A null value still retypes the entry to ARRAY but leaves the current child in
				// place, and right after a type switch that child is null.
				if (value != null)
				{
					_Object = value;
				}
			}
		}

		/// <summary>
		/// ASSET entries keep an asset id in _String and resolve it through CAssetLoader on every
		/// call; any other type logs an error and yields null.
		/// </summary>
		public T GetAsset<T>() where T : UnityEngine.Object
		{
			if(_ElementType == EElementType.ASSET)
				return CAssetLoader.GetAsset<T>(_String);
			Debug.LogError("CSON Type Error");
			return null;
		}

		public UnityEngine.Object GetAsset(Type type)
		{
			if(_ElementType == EElementType.ASSET)
				return CAssetLoader.GetAsset(_String, type);
			Debug.LogError("CSON Type Error");
			return null;
		}

		public string GetAssetId()
		{
			if(_ElementType == EElementType.ASSET)
				return _String;
			Debug.LogError("CSON Type Error");
			return null;
		}
		/// <summary>
		/// Retypes the entry to ASSET and stores the id; nothing is loaded here.
		/// </summary>
		public void SetAsset(string assetID)
		{
			if(_ElementType != EElementType.ASSET)
			{
				resetData();
				_ElementType = EElementType.ASSET;
			}
			_String = assetID;
		}
		#endregion

		/// <summary>
		/// MemberwiseClone copies the fields shallowly. OBJECT, ARRAY and GRID_VECTOR children are
		/// then cloned again so the copy does not share them with the original.
		/// </summary>
		public Element Clone()
		{
			Element element = this.MemberwiseClone() as Element;
			if(element.ElementType == EElementType.OBJECT)
			{
				// Assigning through the Object and Array setters only swaps the child, because the
				// copy already carries the same tag and no reset happens.
				element.Object = this.Object.Clone();
			}
			else if(element.ElementType == EElementType.ARRAY)
			{
				element.Array = this.Array.Clone();
			}
			else if(element.ElementType == EElementType.GRID_VECTOR && this._Object != null)
			{
				element._Object = this._Object.Clone();
			}
			return element;
		}

		/// <summary>
		/// Renders one entry for debugging. Nested objects and arrays raise the shared static
		/// CSON.indent for the child and restore it afterwards, so each nesting level adds four
		/// spaces to the child's lines.
		/// </summary>
		public override string ToString ()
		{
			switch (ElementType) {
			case EElementType.NONE:
				return "[NONE]";
			case EElementType.STRING:
				return "[STRING] " + _String;
			case EElementType.INTEGER:
				return "[INTEGER] " + _Int;
			case EElementType.FLOAT:
				return "[FLOAT] " + _Float;
			case EElementType.GRID:
				return "[GRID_UNI] " + _Float;
			case EElementType.ASSET:
				return "[ASSET] " + _String;
			case EElementType.GRID_VECTOR:
				// Reads X and Y through the string indexer, which appends either key if the child
				// lacks it.
				return "[GRID_VEC] (" + _Object["X"].GridUnit.unit + ","  + _Object["Y"].GridUnit.unit + ")";
			case EElementType.BOOLEAN:
				// Only an _Int of exactly 1 prints True here, while the Boolean getter accepts any
				// positive value.
				return "[BOOLEAN] " + (_Int == 1);
			case EElementType.OBJECT:
				CSON.indent += 1;
				string str = Object.ToString ();
				CSON.indent -= 1;
				StringBuilder sbIndent = new StringBuilder ();
				for (int i = 0; i < CSON.indent; ++i) {
					sbIndent.Append ("    ");
				}
				string strIndent = sbIndent.ToString ();
				return "[OBJECT] { \n" + str + strIndent + " }";
			case EElementType.ARRAY:
				// Each array item goes on its own line, prefixed by the raised indent; the closing
				// brace gets no indent.
				CSON.indent += 1;
				StringBuilder res = new StringBuilder();
				for (int i = 0; i < _Object.elements.Count; ++i)
				{
					for (int ii = 0; ii < CSON.indent; ++ii)
					{
						res.Append ("    ");
					}
					res.AppendLine(_Object.elements [i].ToString ());
				}
				CSON.indent -= 1;
				return "[Array] { \n" + res.ToString () + " }";
			default:
				return "[NONE]";
			}
		}
	}
    /// <summary>
    /// Order matters: int indexing, array semantics and the first-match rule of key lookups all
    /// depend on list position. protobuf-net writes the list as field 1.
    /// </summary>
    [ProtoBuf.ProtoMember(1, Name = @"elements", DataFormat = global::ProtoBuf.DataFormat.Default)]
    private readonly System.Collections.Generic.List<CSON.Element> _elements = new System.Collections.Generic.List<CSON.Element>();
    public CSON()
	{
	}
	global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
	{
		return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	}
    /// <summary>
    /// Returns the live list, so callers such as the YAML loaders append directly, without the key
    /// checks of the indexers.
    /// </summary>
    public System.Collections.Generic.List<CSON.Element> elements
    {
		get { return _elements; }
	}
	#region easySet

	//===================iterator=========================
	public Element this[string key]
	{
		// Reading a missing key appends a new NONE entry under that key, so even a lookup grows
		// the list; ContainsKey and the Get methods probe without adding.
		get
		{
			int index = IndexOfKey(key);
			if (index >= 0)
			{
				return elements[index];
			}
			else
			{
				Element element = new Element(key);
				elements.Add(element);
				return element;
			}
		}
		// Replaces an existing entry in place, keeping its position, and appends otherwise. The
		// stored Element keeps its own Key, which is not compared with key, so an element carrying
		// another key is stored under that other key.
		set
		{
			int index = IndexOfKey(key);
			if (index >= 0)
			{
				elements.RemoveAt(index);
				elements.Insert(index, value);
			}
			else
			{
				elements.Add(value);
			}
		}
	}

	public int Count
	{
		get
		{
			return elements.Count;
		}
	}

	public Element this[int index]
	{
		// Indexing past the end pads the list with keyless NONE entries up to index: with Count 2,
		// reading [4] adds three entries and returns the last one.
		get
		{
			if (index >= Count)
			{
				for (int i = Count; i <= index; ++i)
				{
					elements.Add (new Element ());
				}
			}
			return elements[index];
		}
		// Pads the same way, then overwrites the slot; the padding entries stay NONE.
		set
		{
			if (index >= Count)
			{
				for (int i = Count; i <= index; ++i)
				{
					elements.Add (new Element ());
				}
			}
			elements[index] = value;
		}
	}

	//=============================set/get value==============================
	private int IndexOfKey(string key)
	{
		// Linear scan that returns the first match, or -1. With duplicate keys, such as those
		// appended by Push or AddCSON, later entries are reached only by position. A null key
		// matches keyless entries.
		for (int i = 0; i < elements.Count; ++i)
		{
			if (elements[i].Key == key)
			{
				return i;
			}
		}
		return -1;
	}

	public bool ContainsKey(string key)
	{
		return IndexOfKey(key) != -1;
	}

	/// <summary>
	/// True only when every given key is present; the loop stops at the first missing one.
	/// </summary>
	public bool ContainsKey(params string[] key)
	{
		bool res = ContainsKey (key [0]);
		for (var i = 1; i < key.Length && res; ++i) {
			res = res && ContainsKey (key [i]);
		}
		return res;
	}
	/// <summary>
	/// Unlike the Int property, accepts only INTEGER, so a FLOAT entry returns defaultValue rather
	/// than a rounded value. None of the Get methods add entries.
	/// </summary>
	public int GetInt(string Key, int defaultValue)
	{
		int index = IndexOfKey(Key);
		if (-1 == index)
		{
			return defaultValue;
		}
		if(elements[index].ElementType == Element.EElementType.INTEGER)
		    return elements[index].Int;
		return defaultValue;
	}
	
	/// <summary>
	/// Accepts both FLOAT and INTEGER, widening the integer.
	/// </summary>
	public float GetFloat(string Key, float defaultValue)
	{
		int index = IndexOfKey(Key);
		if (-1 == index)
		{
			return defaultValue;
		}

		if(elements[index].ElementType == Element.EElementType.FLOAT)
			return elements[index].Float;
		else if(elements[index].ElementType == Element.EElementType.INTEGER)
			return elements[index].Int;
		return defaultValue;
	}

	/// <summary>
	/// Only GRID matches here, although the GridUnit property would also accept FLOAT and INTEGER.
	/// </summary>
	public CGridUnit GetGridUnit(string Key, CGridUnit defaultValue)
	{
		int index = IndexOfKey(Key);
		if (-1 == index)
		{
			return defaultValue;
		}

		if(elements[index].ElementType == Element.EElementType.GRID)
			return elements[index].GridUnit;
	    return defaultValue;
	}

	public CGridVector GetGridVector(string Key, CGridVector defaultValue)
	{
		int index = IndexOfKey(Key);
		if (-1 == index)
		{
			return defaultValue;
		}

		if(elements[index].ElementType == Element.EElementType.GRID_VECTOR)
			return elements[index].GridVector;
		return defaultValue;
	}

	public bool GetBoolean(string Key, bool defaultValue)
	{
		int index = IndexOfKey(Key);
		if (-1 == index)
		{
			return defaultValue;
		}

		if(elements[index].ElementType == Element.EElementType.BOOLEAN)
			return elements[index].Boolean;
		return defaultValue;
	}
	
	public string GetString(string key, string defaultValue)
	{
		int index = IndexOfKey(key);
		if (-1 == index)
		{
			return defaultValue;
		}

		if(elements[index].ElementType == Element.EElementType.STRING)
			return elements[index].String;
		return defaultValue;
	}

	/// <summary>
	/// On a miss or a type mismatch, returns a new CSON that is not attached to this one, so
	/// changes to it are lost; on a match, returns the live child, so changes show up here.
	/// </summary>
	public CSON GetObject(string key)
	{
		int index = IndexOfKey(key);
		if (-1 == index)
		{
			return new CSON();
		}

		if(elements[index].ElementType == Element.EElementType.OBJECT)
		    return elements[index].Object;
		return new CSON();
	}

	/// <summary>
	/// Same rules as GetObject, for ARRAY entries.
	/// </summary>
	public CSON GetArray(string key)
	{
		int index = IndexOfKey(key);
		if (-1 == index)
		{
			return new CSON();
		}

		if(elements[index].ElementType == Element.EElementType.ARRAY)
		    return elements[index].Array;
		return new CSON();
	}
	
	/// <summary>
	/// Returns null for a missing key or a non-ASSET entry; otherwise returns whatever CAssetLoader
	/// yields for the stored id.
	/// </summary>
	public T GetAsset<T>(string key) where T : UnityEngine.Object
	{
		int index = IndexOfKey(key);
		if (-1 == index)
		{
			return null;
		}

		if(elements[index].ElementType == Element.EElementType.ASSET)
			return elements[index].GetAsset<T>();
		return null;
	}

	public UnityEngine.Object GetAsset(string key, Type type)
	{
		int index = IndexOfKey(key);
		if (-1 == index)
		{
			return null;
		}

		if(elements[index].ElementType == Element.EElementType.ASSET)
			return elements[index].GetAsset(type);
		return null;
	}

	/// <summary>
	/// The Set methods go through the string indexer: they append the key when it is missing, and
	/// otherwise retype and overwrite the existing entry at its current position.
	/// </summary>
	public void SetAsset(string key, string AssetID)
	{
		this[key].SetAsset(AssetID);
	}
	public void SetInt(string Key, int Value)
	{
		this[Key].Int = Value;
	}
	
	public void SetFloat(string Key, float Value)
	{
		this[Key].Float = Value;
	}

	public void SetGridUnit(string Key, CGridUnit Value)
	{
		this[Key].GridUnit = Value;
	}

	public void SetGridVector(string Key, CGridVector Value)
	{
		this[Key].GridVector = Value;
	}

	public void SetString(string key, string Value)
	{
		this[key].String = Value;
	}

	public void SetObject(string key, CSON value)
	{
		this[key].Object = value;
	}

	public void SetArray(string key, CSON value)
	{
		this[key].Array = value;
	}

	public void SetBoolean(string key, bool value)
	{
		this[key].Boolean = value;
	}

	// 替换公共的属性
	public void RepaceElement(CSON cson)
	{
		// Merges cson into this tree. Keyed entries pair by key and keyless entries by position.
		// When this tree's entry is OBJECT or ARRAY, the other side's child is merged into it
		// recursively; other paired entries are replaced by clones, and unpaired keyed entries are
		// appended as clones. Entries found only in this tree are kept.
		CSON self = this;
		CSON other = cson;
		for (int i = 0; i < other.Count; ++i)
		{
			if (self.ContainsKey(other[i].Key) || string.IsNullOrEmpty(other[i].Key))
			{
				Element element = null;
				if (string.IsNullOrEmpty(other[i].Key))
				{
					// A keyless entry pairs with this tree's entry at the same index, and the int
					// indexer pads this tree if it is shorter.
					element = self[i];
				}
				else 
				{
					element = self[other[i].Key];
				}

				// The branch follows this tree's entry type. Example: self {hp: INTEGER 1, stats:
				// OBJECT {a: 1, b: 2}} merged with {hp: 5, stats: {b: 3}} gives hp 5 and stats {a:
				// 1, b: 3}.
				if (element.ElementType == Element.EElementType.OBJECT)
				{
					if (string.IsNullOrEmpty(other[i].Key))
					{
						self[i].Object.RepaceElement(other[i].Object.Clone());
					}
					else {
						self[other[i].Key].Object.RepaceElement(other[i].Object.Clone());
					}
				} 
				else if (element.ElementType == Element.EElementType.ARRAY) {
					if (string.IsNullOrEmpty (other [i].Key)) {
						self [i].Array.RepaceElement (other [i].Array.Clone ());
					}
					else
						self [other [i].Key].Array.RepaceElement (other [i].Array.Clone ());
				}
				else {
					// Scalars are replaced by a clone, so later changes to cson do not reach this
					// tree.
					if (string.IsNullOrEmpty (other [i].Key)) {
						self [i] = other [i].Clone ();
					}
					else
						self [other [i].Key] = other [i].Clone ();
				}
			}
			else
			{
				// Keys missing here are appended as clones at the end, through the string indexer
				// setter.
				self[other[i].Key] = other[i].Clone();
			}
		}
	}
	#endregion

	#region common
	/// <summary>
	/// Shared by every CSON and Element ToString call. Nested calls raise it and restore it, so it
	/// is back at its start value once a top-level call completes.
	/// </summary>
	public static int indent = 0;
	
	/// <summary>
	/// An empty tree prints "[NONE]". Otherwise each entry prints as a "key: value" line, prefixed
	/// by four spaces per current indent level; keyless array items print with an empty key.
	/// </summary>
	public override string ToString ()
	{
		// Null || None
		if (Count == 0) {
			return "[NONE]";
		}
		StringBuilder sbIndent = new StringBuilder ();
		for (int i = 0; i < CSON.indent; ++i) {
			sbIndent.Append ("    ");
		}
		string strIndent = sbIndent.ToString ();
		
		string str = string.Empty;
		for (int i = 0; i < Count; ++i) 
		{
			str += strIndent + this [i].Key + ": " + this [i].ToString () + "\n";
		}
		return str;
	}

	/// <summary>
	/// Deep copy: Element.Clone also clones nested OBJECT, ARRAY and GRID_VECTOR children, so the
	/// copy shares no such child with the original.
	/// </summary>
	public CSON Clone()
	{
		CSON cson = new CSON();
		for( int i = 0; i != Count; ++i)
		{
			cson._elements.Add(this[i].Clone());
		}
		return cson;
	}
	
	/// <summary>
	/// Appends the caller's instance as is, without a copy and without checking for an existing
	/// key.
	/// </summary>
	public void Push(Element element)
	{
		_elements.Add(element);
	}
	
	public void Clear()
	{
		_elements.Clear();
	}
	
	/// <summary>
	/// Appends clones of all of cson's entries after the current ones. Keys already present are not
	/// merged, and the first occurrence still wins key lookups.
	/// </summary>
	public void AddCSON(CSON cson)
	{
		cson = cson.Clone ();
		_elements.AddRange(cson._elements);
	}
	#endregion

	#region CSONSerialization
	
	/// <summary>
	/// Reflects over T rather than over obj's runtime type, so fields declared only on a subclass
	/// are left out.
	/// </summary>
	public static CSON ToCSON<T> (object obj)
	{
		Type type = typeof(T);
		return ToCSON (obj, type);
	}

	/// <summary>
	/// Builds a tree with one entry per public field that GetFields returns for type; a null obj
	/// gives an empty CSON. The first matching branch below sets the entry type, so the order of
	/// the checks decides how a field is stored.
	/// </summary>
	public static CSON ToCSON(object obj, Type type)
	{
		CSON cson = new CSON ();

		if (obj == null)
		{
			return cson;
		}

		foreach (FieldInfo field in type.GetFields())
		{
			if( field.GetCustomAttributes(typeof(IgnoreInCSONSerialization), true).Length > 0)
				continue;
			
			// The key is the field name unless a CSONSerialization attribute is present, in which
			// case its ToString result is used. FromCSON applies the same rule, so both directions
			// agree.
			string key = field.Name;
			object[] attrs = field.GetCustomAttributes (typeof(CSONSerialization), true); 
			if (attrs.Length > 0)
			{
				key = attrs[0].ToString();
			}
			object fieldValue = field.GetValue(obj);

			
			// int, string, float, CGridUnit, CGridVector and bool map to the matching element
			// type. A null string field is stored as a STRING entry holding null.
			if (field.FieldType == typeof(int))
			{
				cson.SetInt (key, (int)fieldValue);
			} 
			else if (field.FieldType == typeof(string))
			{
				cson.SetString (key, (string)fieldValue);
			}
			else if (field.FieldType == typeof(float))
			{
				cson.SetFloat (key, (float)fieldValue);
			}
			else if (field.FieldType == typeof(CGridUnit))
			{
				cson.SetGridUnit (key, (CGridUnit)fieldValue);
			}
			else if (field.FieldType == typeof(CGridVector))
			{
				cson.SetGridVector (key, (CGridVector)fieldValue);
			}
			else if (field.FieldType == typeof(bool))
			{
				cson.SetBoolean (key, (bool)fieldValue);
			}
			else if (field.FieldType == typeof(CSON))
			{
				if (fieldValue == null)
					continue;
				cson.SetObject(key, ((CSON)fieldValue).Clone());
			}
			else if (field.FieldType.BaseType == typeof(System.Enum))
			{
				// Enums are stored by name, so FromCSON can read them back only while that name is
				// still defined.
				cson.SetString(key, fieldValue.ToString());
			}
			else if (field.FieldType.BaseType == typeof(System.Array))
			{
				if (fieldValue == null)
					continue;
				// Array and List<T> fields become ARRAY entries through ToCSONArray. A null
				// collection writes no entry, so FromCSON later leaves that field untouched.
				cson.SetArray(key, ToCSONArray(fieldValue as Array));
			}
			else if (fieldValue is System.Collections.IList && field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition().IsAssignableFrom(typeof(List<>)))
			{
				if (fieldValue == null)
					continue;
				cson.SetArray(key, ToCSONArray(fieldValue as System.Collections.IList));
			}
			else if (field.FieldType.BaseType == typeof(System.Object))
			{
				// Any other class deriving directly from System.Object is stored as a nested
				// OBJECT, built from its runtime type. Fields that match no branch, such as other
				// structs, long or double, or classes with a deeper base class, are left out.
				if(fieldValue == null)
					continue;
				cson.SetObject(key, ToCSON(fieldValue, fieldValue.GetType()));
			}
		}

		// Impl
		if (type.GetInterface("ICSONReadiable") != null)
		{
			// Runs after the fields, so the object's own ToCSON can add entries or overwrite those
			// written by reflection. The interface check uses type, not obj's runtime type.
			ICSONReadiable readiable = (ICSONReadiable)obj;
			if(readiable != null)
			{
				readiable.ToCSON (cson);
			}
		}
		return cson;
	}

	/// <summary>
	/// Converts each item by its runtime type, in the same branch order as ToCSON, and places it at
	/// the same index through the padding int indexer. Null items write nothing: [1, null, 3] gives
	/// INTEGER 1, NONE, INTEGER 3, while a trailing null, as in [1, null], leaves Count at 1.
	/// </summary>
	static CSON ToCSONArray (Array arr)
	{
		CSON cson = new CSON ();
		for (int i = 0; i < arr.Length; ++i)
		{
			object fieldValue = arr.GetValue(i);
			if(fieldValue == null)
				continue;

			if (fieldValue.GetType() == typeof(int))
			{
				cson [i].Int = (int)fieldValue;
			} 
			else if (fieldValue.GetType() == typeof(string))
			{
				cson [i].String = (string)fieldValue;
			}
			else if (fieldValue.GetType() == typeof(float))
			{
				cson [i].Float = (float)fieldValue;
			}
			else if (fieldValue.GetType() == typeof(CGridUnit))
			{
				cson [i].GridUnit = (CGridUnit)fieldValue;
			}
			else if (fieldValue.GetType() == typeof(CGridVector))
			{
				cson [i].GridVector = (CGridVector)fieldValue;
			}
			else if (fieldValue.GetType() == typeof(bool))
			{
				cson [i].Boolean = (bool)fieldValue;
			}
			else if (fieldValue.GetType() == typeof(CSON))
			{
				cson [i].Object = ((CSON)fieldValue).Clone();
			}
			else if (fieldValue.GetType ().BaseType == typeof(System.Enum))
			{
				cson [i].String = fieldValue.ToString ();
			}
			else if (fieldValue.GetType ().BaseType == typeof(System.Array))
			{
				if (fieldValue == null)
					continue;
				cson [i].Array = ToCSONArray (fieldValue as Array);
			} 
			else if (fieldValue is System.Collections.IList && fieldValue.GetType().IsGenericType && fieldValue.GetType().GetGenericTypeDefinition().IsAssignableFrom(typeof(List<>)))
			{
				if (fieldValue == null)
					continue;
				cson [i].Array = ToCSONArray (fieldValue as System.Collections.IList);
			}
			else if (fieldValue.GetType().BaseType == typeof(System.Object))
			{
				if(fieldValue == null)
					continue;
				cson[i].Object = ToCSON (fieldValue, fieldValue.GetType());
			}
		}
		return cson;
	}

	/// <summary>
	/// Same conversion for lists; only the way items are fetched differs.
	/// </summary>
	static CSON ToCSONArray (System.Collections.IList arr)
	{
		CSON cson = new CSON ();
		for (int i = 0; i < arr.Count; ++i)
		{
			object fieldValue = arr[i];
			if(fieldValue == null)
				continue;
			
			if (fieldValue.GetType() == typeof(int))
			{
				cson [i].Int = (int)fieldValue;
			} 
			else if (fieldValue.GetType() == typeof(string))
			{
				cson [i].String = (string)fieldValue;
			}
			else if (fieldValue.GetType() == typeof(float))
			{
				cson [i].Float = (float)fieldValue;
			}
			else if (fieldValue.GetType() == typeof(CGridUnit))
			{
				cson [i].GridUnit = (CGridUnit)fieldValue;
			}
			else if (fieldValue.GetType() == typeof(CGridVector))
			{
				cson [i].GridVector = (CGridVector)fieldValue;
			}
			else if (fieldValue.GetType() == typeof(bool))
			{
				cson [i].Boolean = (bool)fieldValue;
			}
			else if (fieldValue.GetType() == typeof(CSON))
			{
				cson [i].Object = ((CSON)fieldValue).Clone();
			}
			else if (fieldValue.GetType ().BaseType == typeof(System.Enum))
			{
				cson [i].String = fieldValue.ToString ();
			}
			else if (fieldValue.GetType ().BaseType == typeof(System.Array))
			{
				if (fieldValue == null)
					continue;
				cson [i].Array = ToCSONArray (fieldValue as Array);
			} 
			else if (fieldValue is System.Collections.IList && fieldValue.GetType().IsGenericType && fieldValue.GetType().GetGenericTypeDefinition().IsAssignableFrom(typeof(List<>)))
			{
				if (fieldValue == null)
					continue;
				cson [i].Array = ToCSONArray (fieldValue as System.Collections.IList);
			}
			else if (fieldValue.GetType().BaseType == typeof(System.Object))
			{
				if(fieldValue == null)
					continue;
				cson[i].Object = ToCSON (fieldValue, fieldValue.GetType());
			}
		}
		return cson;
	}
	


	/// <summary>
	/// Creates the object through its parameterless constructor, then fills only fields whose key
	/// is present, so absent keys keep constructor defaults. A present key of the wrong type is not
	/// skipped: an int field whose entry is FLOAT 2.5 is set to 0, the GetInt default, and a string
	/// field facing an INTEGER entry gets an empty string.
	/// </summary>
	public static object FromCSON(CSON cson, Type type)
	{
		object obj = Activator.CreateInstance (type);
		foreach (FieldInfo field in type.GetFields())
		{
			if( field.GetCustomAttributes(typeof(IgnoreInCSONSerialization), true).Length > 0)
				continue;
			
			string key = field.Name;
			object[] attrs = field.GetCustomAttributes (typeof(CSONSerialization), true); 
			if (attrs.Length > 0)
			{
				key = attrs[0].ToString();
			}

			if(!cson.ContainsKey(key))
			    continue;
			
			if (field.FieldType == typeof(int))
			{
				field.SetValue(obj, cson.GetInt (key, 0));
			}
			else if (field.FieldType == typeof(string))
			{
				field.SetValue(obj, cson.GetString (key, string.Empty));
			}
			else if (field.FieldType == typeof(float))
			{
				field.SetValue(obj, cson.GetFloat (key, 0.0f));
			}
			else if (field.FieldType == typeof(CGridUnit))
			{
				field.SetValue(obj, cson.GetGridUnit (key, CGridUnit.zero));
			}
			else if (field.FieldType == typeof(CGridVector))
			{
				field.SetValue(obj, cson.GetGridVector (key, CGridVector.zero));
			}
			else if (field.FieldType == typeof(bool))
			{
				field.SetValue(obj, cson.GetBoolean (key, false));
			}
			else if (field.FieldType.BaseType == typeof(System.Enum))
			{
				// cson[key] cannot add an entry here, because ContainsKey passed above. The name
				// must be defined in the enum; an unknown name or a non-STRING entry leaves the
				// field at its default.
				Element ele = cson [key];
				if (ele.ElementType == Element.EElementType.STRING)
				{
					string strFieldValue = ele.String;
					if (Enum.IsDefined (field.FieldType, strFieldValue))
					{
						field.SetValue (obj, Enum.Parse (field.FieldType, strFieldValue));
					}
				}
			}
			else if (field.FieldType == typeof(CSON))
			{
				// A non-OBJECT entry yields an empty CSON through GetObject; the clone keeps the
				// field independent of cson.
				field.SetValue(obj, cson.GetObject (key).Clone());
			}
			else if (field.FieldType.BaseType == typeof(System.Array))
			{
				// Array and List<T> fields are rebuilt from ARRAY entries. A non-ARRAY entry
				// yields an empty collection rather than leaving the field as it was.
				field.SetValue(obj, FromCSONArrayToArray (cson.GetArray (key), field.FieldType));
			}
			else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition().IsAssignableFrom(typeof(List<>)))
			{
				field.SetValue(obj, FromCSONArrayToList (cson.GetArray (key), field.FieldType));
			}
			else if (field.FieldType.BaseType == typeof(System.Object))
			{
				// Plain classes are read recursively only when the entry is OBJECT, and the nested
				// type also needs a parameterless constructor.
				Element ele = cson [key];
				if (ele.ElementType == Element.EElementType.OBJECT)
				{
					field.SetValue(obj, FromCSON (ele.Object, field.FieldType));
				}
			}
			else
			{
				// Remaining field types are treated as assets: an ASSET entry is loaded as the
				// field's type, and a null result leaves the field unchanged.
				Element ele = cson [key];
				if (ele.ElementType == Element.EElementType.ASSET)
				{
					UnityEngine.Object value = cson.GetAsset (key, field.FieldType);
					if (value != null)
					{
						field.SetValue (obj, value);
					}
				}
			}
		}

		// Impl
		if (type.GetInterface("ICSONReadiable") != null)
		{
			// Runs last, so the object's FromCSON sees every reflected field already set and can
			// read the same tree for anything reflection skipped.
			ICSONReadiable readiable = (ICSONReadiable)obj;
			if(readiable != null)
			{
				readiable.FromCSON (cson);
			}
		}
		return obj;
	}
	
	/// <summary>
	/// Builds an array of Count items and fills slot i from entry i through the Element properties,
	/// which convert where they can: FLOAT 2.6 becomes 3 in an int[], and a mismatch logs "CSON
	/// Type Error" and stores that getter's fallback, such as 0. Enum and asset entries that cannot
	/// be read leave their slot at the default, so the length equals Count.
	/// </summary>
	static object FromCSONArrayToArray (CSON cson, Type type)
	{
		Type valueType = type.GetElementType ();
		Array arr = Array.CreateInstance (valueType, cson.Count);

		for (int i = 0; i < cson.Count; ++i)
		{
			Element value = cson[i];
			if (valueType == typeof(int))
			{
				arr.SetValue(value.Int, i);
			}
			else if (valueType == typeof(string))
			{
				arr.SetValue(value.String, i);
			}
			else if (valueType == typeof(float))
			{
				arr.SetValue(value.Float, i);
			}
			else if (valueType == typeof(CGridUnit))
			{
				arr.SetValue(value.GridUnit, i);
			}
			else if (valueType == typeof(CGridVector))
			{
				arr.SetValue(value.GridVector, i);
			}
			else if (valueType == typeof(bool))
			{
				arr.SetValue(value.Boolean, i);
			}
			else if (valueType.BaseType == typeof(System.Enum))
			{
				if (value.ElementType == Element.EElementType.STRING)
				{
					string strValue = value.String;
					if (Enum.IsDefined (valueType, strValue))
					{
						arr.SetValue (Enum.Parse (valueType, strValue), i);
					}
				}
			}
			else if (valueType == typeof(CSON))
			{
				arr.SetValue (value.Object.Clone(), i);
			}
			else if (valueType.BaseType == typeof(Array))
			{
				// For jagged arrays, valueType is itself an array type, and the recursive call
				// takes its element type.
				arr.SetValue (FromCSONArrayToArray (value.Array, valueType), i);
			}
			else if (valueType.IsGenericType && valueType.GetGenericTypeDefinition().IsAssignableFrom(typeof(List<>)))
			{
				arr.SetValue (FromCSONArrayToList (value.Array, valueType), i);
			}
			else if (valueType.BaseType == typeof(System.Object))
			{
				Element ele = value;
				if (ele.ElementType == Element.EElementType.OBJECT)
				{
					arr.SetValue (FromCSON (ele.Object, valueType), i);
				}
			}
			else
			{
				Element ele = value;
				if (ele.ElementType == Element.EElementType.ASSET)
				{
					UnityEngine.Object ovalue = ele.GetAsset(valueType);
					if (ovalue != null)
					{
						arr.SetValue (ovalue, i);
					}
				}
			}
		}
		return arr;
	}

	/// <summary>
	/// Same element rules as FromCSONArrayToArray, but fills a list created from type. Entries that
	/// cannot be read, such as an undefined enum name or a non-OBJECT entry for a class, are
	/// skipped rather than left as defaults, so the list can be shorter than cson.
	/// </summary>
	static object FromCSONArrayToList (CSON cson, Type type)
	{
		Type valueType = type.GetGenericArguments ()[0];
		System.Collections.IList il = Activator.CreateInstance (type) as System.Collections.IList;

		for (int i = 0; i < cson.Count; ++i)
		{
			Element value = cson[i];
			if (valueType == typeof(int))
			{
				il.Add(value.Int);
			}
			else if (valueType == typeof(string))
			{
				il.Add(value.String);
			}
			else if (valueType == typeof(float))
			{
				il.Add(value.Float);
			}
			else if (valueType == typeof(CGridUnit))
			{
				il.Add(value.GridUnit);
			}
			else if (valueType == typeof(CGridVector))
			{
				il.Add(value.GridVector);
			}
			else if (valueType == typeof(bool))
			{
				il.Add(value.Boolean);
			}
			else if (valueType.BaseType == typeof(System.Enum))
			{
				if (value.ElementType == Element.EElementType.STRING)
				{
					string strValue = value.String;
					if (Enum.IsDefined (valueType, strValue))
					{
						il.Add (Enum.Parse (valueType, strValue));
					}
				}
			}
			else if (valueType == typeof(CSON))
			{
				il.Add (value.Object.Clone());
			}
			else if (valueType.BaseType == typeof(Array))
			{
				il.Add (FromCSONArrayToArray (value.Array, valueType));
			}
			else if (valueType.IsGenericType && valueType.GetGenericTypeDefinition().IsAssignableFrom(typeof(List<>)))
			{
				il.Add (FromCSONArrayToList (value.Array, valueType));
			}
			else if (valueType.BaseType == typeof(System.Object))
			{
				Element ele = value;
				if (ele.ElementType == Element.EElementType.OBJECT)
				{
					il.Add (FromCSON (ele.Object, valueType));
				}
			}
			else
			{
				Element ele = value;
				if (ele.ElementType == Element.EElementType.ASSET)
				{
					Debug.Log(ele);
					UnityEngine.Object ovalue = ele.GetAsset(valueType);
					if (ovalue != null)
					{
						il.Add (ovalue);
					}
				}
			}
		}
		return il;
	}
	
	/// <summary>
	/// T needs a parameterless constructor, which the Activator.CreateInstance call in FromCSON
	/// also relies on.
	/// </summary>
	public static T FromCSON<T> (CSON cson) where T : new()
	{
		Type type = typeof(T);
		return (T)FromCSON (cson, type);
	}
	
	#endregion

	#region ImportExport
	/// <summary>
	/// Reads only the children of the root element. A child with exactly one attribute is a typed
	/// value whose attribute name picks the type: i, f, g, b, s or a. A child with nested nodes
	/// becomes an object. Anything else is ignored.
	/// </summary>
	public static CSON CreateByXml (string text)
	{
		// Parses the whole text with XmlDocument. A later element with the same name overwrites or
		// retypes the earlier one, so <hp i="1"/><hp f="2"/> ends as a single FLOAT 2.
		XmlDocument xml = new XmlDocument ();
		// With no resolver, external DTDs and entities referenced by the text are not fetched.
		xml.XmlResolver = null;
		xml.LoadXml (text);
		CSON cson = new CSON ();
		XmlNodeList list = xml.DocumentElement.ChildNodes;
		
		for (int i = 0; i < list.Count; ++i)
		{
			XmlNode node = list [i];
			// Text and comment nodes have no attributes and no children, so they fall through both
			// branches. An element with one attribute is read as a value even if it has children.
			if (node.Attributes != null && node.Attributes.Count == 1)
			{
				if (node.Attributes [0].Name == "i")
				{
					int result;
					// Integers parse with the current culture's rules, while the floats below use
					// the invariant culture with thousands separators allowed, so "1,234.5" reads
					// as 1234.5. A value that fails to parse writes no entry.
					if (int.TryParse (node.Attributes [0].Value, out result))
					{
						cson.SetInt (node.Name, result);
					}
				}
				else if (node.Attributes [0].Name == "f")
				{
					float result;
					if (float.TryParse (node.Attributes [0].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
					{
						cson.SetFloat (node.Name, result);
					}
				}
				else if (node.Attributes [0].Name == "g")
				{
					float result;
					if (float.TryParse (node.Attributes [0].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
					{
						cson.SetGridUnit (node.Name, new CGridUnit (result));
					}
				}
				else if (node.Attributes [0].Name == "b")
				{
					bool result;
					if (bool.TryParse (node.Attributes [0].Value, out result))
					{
						cson.SetBoolean (node.Name, result);
					}
					else
					{
						// Unlike the numeric cases, an unparsable boolean still writes false.
						cson.SetBoolean (node.Name, false);
					}
				}
				else if (node.Attributes [0].Name == "s")
				{
					cson.SetString (node.Name, node.Attributes [0].Value);
				}
				else if (node.Attributes [0].Name == "a")
				{
					cson.SetAsset (node.Name, node.Attributes [0].Value);
				}
			}
			else if (node.ChildNodes.Count > 0)
			{
				// OuterXml is parsed again, so this element becomes the root and its children
				// become keys of the nested object. An element holding only text, such as
				// <name>abc</name>, becomes an empty OBJECT because its text child is not read.
				cson.SetObject (node.Name, CreateByXml (node.OuterXml));
			}
		}
		return cson;
	}

	#endregion

	#region YML
	/// <summary>
	/// Returns null unless node is exactly a YamlMappingNode. Scalars become typed entries, nested
	/// mappings become OBJECT entries and sequences become ARRAY entries; other node kinds are
	/// ignored.
	/// </summary>
	public static CSON LoadCSONByYaml(YamlNode node)
	{
		if (node.GetType() == typeof(YamlMappingNode))
		{
			CSON cson = new CSON();
			YamlMappingNode map = (YamlMappingNode)node;
			foreach (var entry in map)
			{
				// Mapping keys must be scalar nodes; the cast fails on any other kind.
				string key = ((YamlScalarNode)entry.Key).Value;
				if (entry.Value.GetType() == typeof(YamlScalarNode))
				{
					// Scalars are appended directly, bypassing the key check of the indexer, while
					// the two branches below go through it.
					cson.elements.Add (LoadCSONElementByYaml(key, entry.Value));
				} 
				else if (entry.Value.GetType() == typeof(YamlMappingNode))
				{
					// The nested call cannot return null here, because the node type was checked
					// first.
					cson[key].Object = LoadCSONByYaml (entry.Value);
				}
				else if (entry.Value.GetType()  == typeof(YamlSequenceNode))
				{
					cson[key].Array = LoadCSONArrayByYaml (entry.Value);
				}
			}
			return cson;
		}
		return null;
    }

	public static CSON LoadCSONArrayByYaml(YamlNode node)
	{
		if (node.GetType() == typeof(YamlSequenceNode))
		{
			CSON cson = new CSON();
			YamlSequenceNode seq = (YamlSequenceNode)node;
			foreach (var element in seq)
			{
				// Sequence items are keyless and appended in order. Items of other node kinds are
				// dropped without leaving a gap, so positions can differ from the source sequence.
				string key = null;
				if (element.GetType() == typeof(YamlScalarNode))
				{
					cson.elements.Add (LoadCSONElementByYaml(key, element));
				} 
				else if (element.GetType() == typeof(YamlMappingNode))
				{
					CSON.Element ele = new Element ();
					ele.Object = LoadCSONByYaml (element);
					cson.elements.Add (ele);
				}
				else if (element.GetType()  == typeof(YamlSequenceNode))
				{
					CSON.Element ele = new Element ();
					ele.Array = LoadCSONArrayByYaml (element);
					cson.elements.Add (ele);
				}
			}
			return cson;
		}
		return null;
	}

	/// <summary>
	/// A tag forces the type and falls back to STRING when the text does not parse; an untagged
	/// scalar has its type inferred. The quoting style is not consulted, so a quoted "3" still
	/// becomes INTEGER 3.
	/// </summary>
	public static CSON.Element LoadCSONElementByYaml(string key, YamlNode node)
	{
		CSON.Element ele = new Element(key);

		if (node.GetType() == typeof(YamlScalarNode))
		{
			YamlScalarNode scalar = (YamlScalarNode)node;
			string value = scalar.Value;

			if (!string.IsNullOrEmpty (scalar.Tag))
			{
				int i = 0;
				float f = 0.0f;
				bool b = false;
				switch (scalar.Tag)
				{
				case "!i":
					if (int.TryParse(value, out i))
						ele.Int = i;
					else
					{
						ele.String = value;
					}
					break;
				case "!f":
					if (float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out f))
						ele.Float = f;
					else
					{
						ele.String = value;
					}
					break;
				case "!s":
					ele.String = value;
					break;
				case "!g":
					if (float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out f))
						ele.GridUnit = new CGridUnit(f);
					else
					{
						ele.String = value;
					}
					break;
				case "!b":
					if (bool.TryParse(value, out b))
						ele.Boolean = b;
					else
					{
						ele.String = value;
					}
					break;
				case "!a":
					ele.SetAsset(value);
					break;
				// Unknown tags keep the text as STRING and log the tag.
				default:
					ele.String = value;
					Debug.Log(scalar.Tag);
					break;
				} 
			}
			else
			{
				// Inference tries int, then float, then bool: "3" gives INTEGER, "3.5" gives
				// FLOAT, "1,000" gives FLOAT 1000 through AllowThousands, "true" gives BOOLEAN,
				// and anything else gives STRING.
				int i = 0;
				float f = 0.0f;
				bool b = false;
				if (int.TryParse(value, out i))
					ele.Int = i;
				else if (float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out f))
					ele.Float = f;
				else if (bool.TryParse(value, out b))
					ele.Boolean = b;
				else
					ele.String = value;
			}
		} 
		else
		{
			// Non-scalar nodes are stored as their ToString text.
			ele.String = node.ToString ();
		}
		
		return ele;
	}
	#endregion
}
