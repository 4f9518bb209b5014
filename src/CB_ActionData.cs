/*
 * Defines the protobuf- and YAML-mapped record for one action: a descriptor with id, unit classes,
 * rarity and icon asset, a baked channel flag, SP, action type, category and a CSON parameter
 * block. The icon sprite and the runtime CB_Action are built on demand and cached. Bake derives
 * the channel flag from the parameters' "Buff" entries. FromCSON and ToCSON copy a subset of
 * fields between the record and a CSON tree.
 */
using System;
using System.ComponentModel;
using IxriTro.Discription.Standard;
using ProtoBuf;
using UnityEngine;
using YamlDotNet.Serialization;

[Serializable]
[ProtoContract(Name = "ActionDescriptor")]
public class CB_ActionDescriptor : IExtensible {
  public CB_ActionDescriptor() => m_unitClass = new string[0];

  [YamlMember(Alias = "ID")]
  [ProtoMember(1, IsRequired = true, Name = "id")]
  [DefaultValue("")]
  public string m_id { get; set; }

  [ProtoMember(2, IsRequired = false, Name = "unitClass")]
  [YamlMember(Alias = "UnitClass")]
  public string[] m_unitClass { get; set; }

  [ProtoMember(3, IsRequired = false, Name = "rarity")]
  [YamlMember(Alias = "Rarity")]
  public int m_rarity { get; set; }

  [ProtoMember(4, IsRequired = false, Name = "iconAssetId")]
  [YamlMember(Alias = "IconAssetId")]
  [DefaultValue("")]
  public string m_iconAssetId { get; set; }

  public Sprite m_icon {
    // The sprite is fetched once and cached in _icon; if the loader yields null, the lookup runs
    // again on the next access.
    get {
      if (_icon == null)
        _icon = CAssetLoader.GetAsset<Sprite>(m_iconAssetId);

      return _icon;
    }
  }

  public string m_name => CLocalizationManager.GetString("Card", m_id, "Name");

  public string m_desc => CLocalizationManager.GetString("Card", m_id, "Desc").Trim();

  /// <summary>
  /// Shallow copy: the clone shares the m_unitClass array, the cached sprite and the extension
  /// object with the original.
  /// </summary>
  public CB_ActionDescriptor Clone() => MemberwiseClone() as CB_ActionDescriptor;

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
      Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

  private Sprite _icon;
  private IExtension extensionObject;
}

[Serializable]
[ProtoContract(Name = "ActionData_BakedData")]
public class CB_ActionData_BakedData : IExtensible {
  public CB_ActionData_BakedData() { m_channel = false; }

  [ProtoMember(1, IsRequired = false, Name = "channel")]
  [DefaultValue(false)]
  public bool m_channel { get; set; }

  public CB_ActionData_BakedData Clone() => MemberwiseClone() as CB_ActionData_BakedData;

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
      Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

  private IExtension extensionObject;
}

[Serializable]
public class CB_ActionData_EditorMeta {
  public CB_ActionData_EditorMeta() { }

  [ProtoIgnore]
  [YamlMember(Alias = "Ref")]
  [DefaultValue(null)]
  public string m_referenceActionData { get; set; }
}

[Serializable]
[ProtoContract(Name = "ActionData")]
public class CB_ActionData : IExtensible, ICSONReadiable {
  /// <summary>
  /// Only this constructor creates m_desc and m_bakedData; the two below leave them null. FromCSON,
  /// ToCSON and the action database's lookup by id all dereference m_desc.
  /// </summary>
  public CB_ActionData() {
    m_desc = new CB_ActionDescriptor();
    m_bakedData = new CB_ActionData_BakedData();
  }

  public CB_ActionData(EB_ActionType ty) => m_actionType = ty;

  public CB_ActionData(EB_ActionType actTypr, int sp) {
    m_actionType = actTypr;
    m_SP = sp;
  }

  [YamlMember(Alias = "Desc")]
  [ProtoMember(1, IsRequired = false, Name = "Desc")]
  [DefaultValue(null)]
  public CB_ActionDescriptor m_desc { get; set; }

  [ProtoMember(2, IsRequired = false, Name = "BakedData")]
  [DefaultValue(null)]
  public CB_ActionData_BakedData m_bakedData { get; set; }

  /// <summary>
  /// Protobuf always writes this field, so a stored 99 survives despite the DefaultValue of 99;
  /// plain construction still leaves 0.
  /// </summary>
  [YamlMember(Alias = "SP")]
  [ProtoMember(3, IsRequired = true, Name = "sp")]
  [DefaultValue(99)]
  public int m_SP { get; set; }

  [YamlMember(Alias = "ActionType")]
  [ProtoMember(4, IsRequired = true, Name = "ActionType")]
  public EB_ActionType m_actionType { get; set; }

  /// <summary>
  /// The getter never returns null: a missing or null-assigned block is replaced by an empty CSON
  /// on first read. The stored field is _param, which carries protobuf tag 5.
  /// </summary>
  public CSON m_param {
    get => _param ?? (_param = new CSON());
    set => _param = value;
  }

  [YamlMember(Alias = "Category")]
  [ProtoMember(6, IsRequired = false, Name = "Category")]
  public EActionCategory m_category { get; set; }

  /// <summary>
  /// Created by CB_Action.Get on first access and then cached. Clone copies this cache as is, so a
  /// clone keeps the original's CB_Action instead of creating its own.
  /// </summary>
  public CB_Action m_action => _action == null ? _action = CB_Action.Get(this) : _action;

  /// <summary>
  /// Deep-copies the parameter block, descriptor and baked data over the memberwise copy. The
  /// descriptor copy is itself shallow. Reading m_param creates an empty block on the original if
  /// it had none, so that check always passes.
  /// </summary>
  public CB_ActionData Clone() {
    var cb_ActionData = MemberwiseClone() as CB_ActionData;
    if (m_param != null)
      cb_ActionData.m_param
          = m_param.Clone() as CSON;

    if (m_desc != null)
      cb_ActionData.m_desc
          = m_desc.Clone() as CB_ActionDescriptor;

    if (m_bakedData != null)
      cb_ActionData.m_bakedData
          = m_bakedData.Clone();

    return cb_ActionData;
  }

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
      Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

  /// <summary>
  /// Reads only the id, SP, parameter block and channel flag; action type, category and the other
  /// descriptor fields keep their current values.
  /// </summary>
  public void FromCSON(CSON cson) {
    m_desc.m_id = cson["Desc"].Object["id"].String;
    m_SP = cson["SP"].Int;
    m_param = cson["param"].Object.Clone() as CSON;
    m_bakedData.m_channel = cson["BakedData"].Object["channel"].Boolean;
  }

  public void ToCSON(CSON cson) {
    cson["Desc"].Object["id"].String = m_desc.m_id;
    cson["SP"].Int = m_SP;
    cson["param"].Object = m_param.Clone() as CSON;
    cson["BakedData"].Object["channel"].Boolean = m_bakedData.m_channel;
  }

  /// <summary>
  /// Stops at the first "Buff" entry whose type is "Channel". Example: types Damage then Channel
  /// give true after two reads, and an empty array gives false. A fresh baked-data object replaces
  /// the old one rather than being mutated.
  /// </summary>
  public void Bake() {
    var array = m_param.GetArray("Buff");
    var channel = false;
    for (var i = 0; i < array.Count; i += 1) {
      var cbuffDescData = CActionReader.ReadBuffDescData(array[i].Object);
      if (cbuffDescData.type == "Channel") {
        channel = true;
        break;
      }
    }

    m_bakedData = new CB_ActionData_BakedData();
    m_bakedData.m_channel = channel;
  }

  /// <summary>
  /// Protobuf stores the numeric value, CARD = 0 through OTHER = 5, so an unset category reads as
  /// CARD, and reordering would change what saved data means.
  /// </summary>
  public enum EActionCategory {
    CARD,

    MOVE,

    WAIT,

    DISCARD,

    SKILL,

    OTHER
  }

  [ProtoMember(5, IsRequired = true, Name = "param")]
  [DefaultValue(null)]
  private CSON _param;

  private CB_Action _action;

  private IExtension extensionObject;
}
