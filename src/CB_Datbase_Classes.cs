/*
 * Holds the data assets and row types for actions, action animations, buffs and chapters. Each
 * database keeps protobuf-encoded TextAssets in m_Data. Load decodes every blob into its list type
 * and appends the rows in order. The string indexer then returns the first row with a matching id,
 * or null. Get fetches each database by a fixed asset name through CAssetLoader, and Load must run
 * before lookups can find anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;
using UnityEngine;
using YamlDotNet.Serialization;

public class CB_Database_Action : CScriptableObject {
  public static CB_Database_Action Get() => CAssetLoader.GetAsset<CB_Database_Action>("_db_action");

  /// <summary>
  /// Null TextAssets are skipped. Rows are appended blob by blob, so with duplicate ids the indexer
  /// returns the row from the earliest blob.
  /// </summary>
  public void Load() {
    actionData.Clear();
    for (var i = 0; i < m_Data.Count; i += 1)
      if (m_Data[i] != null) {
        using (var memoryStream = new System.IO.MemoryStream(m_Data[i].bytes)) {
          var cb_ActionList =
              ProtoBuf.Serializer.Deserialize<CB_ActionList>(memoryStream);
          for (var j = 0; j < cb_ActionList.actionList.Count; j += 1)
            actionData.Add(cb_ActionList.actionList[j]);
        }
      }
  }

  /// <summary>
  /// Linear scan on every call; each row must have a non-null m_desc.
  /// </summary>
  public CB_ActionData this[string id] {
    get {
      for (var i = 0; i < actionData.Count; i += 1)
        if (actionData[i].m_desc.m_id == id)
          return actionData[i];

      return null;
    }
  }

  public override List<UnityEngine.Object> getSubObject() => null;

  public List<TextAsset> m_Data;

  /// <summary>
  /// Excluded from Unity serialization, so it stays empty until Load fills it.
  /// </summary>
  [NonSerialized] public List<CB_ActionData> actionData = new List<CB_ActionData>();
}

/// <summary>
/// Protobuf and YAML container for animation rows; CB_Database_ActionAnimation.Load decodes each
/// blob into one of these.
/// </summary>
[Serializable]
[ProtoContract(Name = "ActionAnimationList")]
public class CB_Database_ActionAnimationList : IExtensible {
  public CB_Database_ActionAnimationList() => m_actionAnimation
      = new List<CB_Database_ActionAnimationData>();

  [YamlMember(Alias = "ActionAnimationList")]
  [ProtoMember(1, Name = "actionanimationlist")]
  public List<CB_Database_ActionAnimationData> m_actionAnimation { get; set; }

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => Extensible.GetExtensionObject(
  ref extensionObject,
  createIfMissing);

  private IExtension extensionObject;
}

[Serializable]
public class CB_Database_ActionAnimationData_EditorMeta {
  public CB_Database_ActionAnimationData_EditorMeta() { }

  /// <summary>
  /// Excluded from protobuf; only the YAML form keeps the "Ref" value.
  /// </summary>
  [ProtoIgnore]
  [YamlMember(Alias = "Ref")]
  [DefaultValue(null)]
  public string m_referenceBuffData { get; set; }

  [YamlMember(Alias = "SequenceElementAdd")]
  public string[] m_SequenceElementAdd { get; set; }

  [YamlMember(Alias = "SequenceElementDelete")]
  public string[] m_SequenceElementDelete { get; set; }
}

[Serializable]
[ProtoContract(Name = "ActionAnimation")]
public class CB_Database_ActionAnimationData : IExtensible, IB_Database_Row {
  /// <summary>
  /// A constructed row always has a parameter block, unlike CB_Database_BuffData, whose constructor
  /// leaves it null.
  /// </summary>
  public CB_Database_ActionAnimationData() => m_ActionAnimationData = new CSON();

  [YamlMember(Alias = "ID")]
  [ProtoMember(1, IsRequired = true, Name = "id")]
  public string m_id { get; set; }

  [YamlMember(Alias = "Param")]
  [ProtoMember(2, IsRequired = true, Name = "param")]
  public CSON m_ActionAnimationData { get; set; }

  /// <summary>
  /// Exposes m_id as the row key for IB_Database_Row; both serializers skip it.
  /// </summary>
  [ProtoIgnore]
  [YamlIgnore]
  public string RowId => m_id;

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => Extensible.GetExtensionObject(
  ref extensionObject,
  createIfMissing);

  private IExtension extensionObject;
}

public class CB_Database_ActionAnimation : IB_Database<CB_Database_ActionAnimationData> {
  public static CB_Database_ActionAnimation Get() => CAssetLoader.GetAsset<CB_Database_ActionAnimation>("_db_actionanimation");

  /// <summary>
  /// Replaces AllRows with a new list rather than clearing it. Every m_Data entry is read without a
  /// null check, so each must be set.
  /// </summary>
  public override void Load() {
    AllRows = new List<CB_Database_ActionAnimationData>();
    for (var i = 0; i < m_Data.Count; i += 1)
      using (var memoryStream = new System.IO.MemoryStream(m_Data[i].bytes)) {
        var cb_Database_ActionAnimationList =
            ProtoBuf.Serializer.Deserialize<CB_Database_ActionAnimationList>(memoryStream);
        for (var j = 0; j < cb_Database_ActionAnimationList.m_actionAnimation.Count; j += 1)
          AllRows.Add(cb_Database_ActionAnimationList.m_actionAnimation[j]);
      }
  }

  public override CB_Database_ActionAnimationData
  this[string id] {
    get {
      for (var i = 0; i < AllRows.Count; i += 1)
        if (AllRows[i].m_id == id)
          return AllRows[i];

      return null;
    }
  }
}

/// <summary>
/// Protobuf and YAML container for buff rows; CB_Database_Buff.Load decodes each blob into one of
/// these.
/// </summary>
[Serializable]
[ProtoContract(Name = "BuffList")]
public class CB_Database_BuffList : IExtensible {
  public CB_Database_BuffList() => m_buffs = new List<CB_Database_BuffData>();

  [YamlMember(Alias = "BuffList")]
  [ProtoMember(1, Name = "bufflist")]
  public List<CB_Database_BuffData> m_buffs { get; set; }

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => Extensible.GetExtensionObject(
  ref extensionObject,
  createIfMissing);

  private IExtension extensionObject;
}

[Serializable]
public class CB_Database_BuffData_EditorMeta {
  public CB_Database_BuffData_EditorMeta() { }

  [ProtoIgnore]
  [YamlMember(Alias = "Ref")]
  [DefaultValue(null)]
  public string m_referenceBuffData { get; set; }
}

[Serializable]
[ProtoContract(Name = "BuffData")]
public class CB_Database_BuffData : IExtensible, IB_Database_Row {
  public CB_Database_BuffData() { }

  [YamlMember(Alias = "ID")]
  [ProtoMember(1, IsRequired = true, Name = "id")]
  public string m_id { get; set; }

  [YamlMember(Alias = "Param")]
  [ProtoMember(2, IsRequired = true, Name = "param")]
  public CSON m_buffData { get; set; }

  [ProtoIgnore]
  [YamlIgnore]
  public string RowId => m_id;

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => Extensible.GetExtensionObject(
  ref extensionObject,
  createIfMissing);

  private IExtension extensionObject;
}

/// <summary>
/// Follows the animation database's pattern: the row list is rebuilt, and null blobs are not
/// skipped.
/// </summary>
public class CB_Database_Buff : IB_Database<CB_Database_BuffData> {
  public override void Load() {
    AllRows = new List<CB_Database_BuffData>();
    for (var i = 0; i < m_Data.Count; i += 1)
      using (var memoryStream = new System.IO.MemoryStream(m_Data[i].bytes)) {
        var cb_Database_BuffList = ProtoBuf.Serializer.Deserialize<CB_Database_BuffList>(memoryStream);
        for (var j = 0; j < cb_Database_BuffList.m_buffs.Count; j += 1)
          AllRows.Add(cb_Database_BuffList.m_buffs[j]);
      }
  }

  public static CB_Database_Buff Get() => CAssetLoader.GetAsset<CB_Database_Buff>("_db_buff");

  public override List<UnityEngine.Object> getSubObject() => null;

  /// <summary>
  /// On each hit, the id is written into the stored row's parameter block under "Id" before the row
  /// is returned, so the row itself changes. The row must have a non-null m_buffData.
  /// </summary>
  public override CB_Database_BuffData
  this[string id] {
    get {
      for (var i = 0; i < AllRows.Count; i += 1)
        if (AllRows[i].m_id == id) {
          AllRows[i].m_buffData.SetString("Id", id);
          return AllRows[i];
        }

      return null;
    }
  }
}

/// <summary>
/// Protobuf container of chapter rows, with the contract name "LevelList".
/// </summary>
[Serializable]
[ProtoContract(Name = "LevelList")]
public class CB_ChapterList : IExtensible {
  public CB_ChapterList() => list = new List<CB_ChapterData>();

  [YamlMember(Alias = "ChapterList")]
  [ProtoMember(1, Name = "chapterList")]
  public List<CB_ChapterData> list { get; set; }

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => Extensible.GetExtensionObject(
  ref extensionObject,
  createIfMissing);

  private IExtension extensionObject;
}

[Serializable]
[ProtoContract(Name = "ChapterData")]
public class CB_ChapterData : IExtensible, IB_Database_Row {
  /// <summary>
  /// Stage and unlock lists start empty, so a chapter with neither can be iterated without null
  /// checks.
  /// </summary>
  public CB_ChapterData() {
    m_stage = new List<CB_ChapterStageData>();
    m_unlock = new List<string>();
  }

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => Extensible.GetExtensionObject(
  ref extensionObject,
  createIfMissing);

  [YamlMember(Alias = "ID")]
  [ProtoMember(1, IsRequired = true, Name = "id")]
  [DefaultValue("")]
  public string m_id { get; set; }

  /// <summary>
  /// Protobuf stores the block through this property under tag 2, while callers use m_param.
  /// </summary>
  [ProtoMember(2, IsRequired = false, Name = "param")]
  [YamlMember(Alias = "Param")]
  [YamlIgnore]
  [DefaultValue(null)]
  public CSON _param { get; set; }

  /// <summary>
  /// Never returns null: _param is created empty on first read.
  /// </summary>
  public CSON m_param {
    get => _param ?? (_param = new CSON());
    set => _param = value;
  }

  [ProtoIgnore]
  [YamlIgnore]
  public string RowId => m_id;

  [YamlMember(Alias = "Type")]
  [ProtoMember(3, IsRequired = false, Name = "type")]
  [DefaultValue("")]
  public string m_type { get; set; }

  [YamlMember(Alias = "Stages")]
  [ProtoMember(4, Name = "stage")]
  public List<CB_ChapterStageData> m_stage { get; set; }

  /// <summary>
  /// Marked required, so protobuf writes the order even when it is 0.
  /// </summary>
  [YamlMember(Alias = "Order")]
  [ProtoMember(5, IsRequired = true, Name = "order")]
  public int m_order { get; set; }

  [YamlMember(Alias = "Unlock")]
  [ProtoMember(6, Name = "unlock")]
  public List<string> m_unlock { get; set; }

  [YamlMember(Alias = "ChapterNumber")]
  [ProtoMember(7, Name = "chapterNumber")]
  public string m_ChapterNumber { get; set; }

  /// <summary>
  /// Localized from the "Stage" table by m_id on each read; it is not stored.
  /// </summary>
  [YamlIgnore]
  [ProtoIgnore]
  public string m_ChapterName => CLocalizationManager.GetString("Stage", m_id, "Name");

  private IExtension extensionObject;
}
