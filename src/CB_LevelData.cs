/*
 * One row of the level table: ID, type, scene name, optional victory scene and a CSON parameter
 * bag, serialized by protobuf-net and YAML. The display name comes from localization on each read,
 * and RowId exposes the ID to IB_Database_Row.
 */
using System.ComponentModel;
using ProtoBuf;


[ProtoContract(Name="LevelData")]
[System.Serializable]
public class CB_LevelData : IExtensible, IB_Database_Row
{
    // ID.
    [YamlDotNet.Serialization.YamlMember(Alias = "ID")]
    [ProtoMember(1, IsRequired = true, Name = @"id")]
    [DefaultValue("")]
    public string m_id { get; set; }
    
    // 名稱.
    [DefaultValue("")]
    public string m_name
    {
        // Read from the Stage localization table on each access; it has no setter and no proto
        // field, so it is never stored.
        get { return CLocalizationManager.GetString("Stage", m_id, "Name"); }
    }
    
    // 類型.
    [YamlDotNet.Serialization.YamlMember(Alias = "Type")]
    [ProtoMember(2, IsRequired = true, Name = @"type")]
    [DefaultValue("")]
    public string m_type { get; set; }
    
    // 場景名稱.
    [YamlDotNet.Serialization.YamlMember(Alias = "SceneName")]
    [ProtoMember(3, IsRequired = true, Name = @"scene")]
    [DefaultValue("")]
    public string m_sceneName { get; set; }
    
    // 獲勝場景名稱
    [YamlDotNet.Serialization.YamlMember(Alias = "VictoryScene")]
    [ProtoMember(4, IsRequired = false, Name = @"victoryscene")]
    [DefaultValue("")]
    public string m_victoryScene { get; set; }
    
    
    // 參數.
    [YamlDotNet.Serialization.YamlMember(Alias = "Param")]
    [YamlDotNet.Serialization.YamlIgnore]
    [ProtoMember(5, IsRequired = false, Name = @"param")]
    [DefaultValue(null)]
    public CSON _param { get; set; }
    /// <summary>
    /// Never returns null: creates an empty bag on first read when the data had no param.
    /// </summary>
    public CSON m_param
    {
        get { if (_param == null) _param = new CSON(); return _param; }
        set { _param = value; }
    }

    #region Element of PROTO_BUFF.
    /// <summary>
    /// Keeps fields protobuf-net does not recognise, so they survive a read and write.
    /// </summary>
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); } 
    #endregion

    #region Element of SolidState
    /// <summary>
    /// Exposes m_id as the row key; both serializers ignore it, so the ID is stored only once.
    /// </summary>
    [ProtoIgnore]
    [YamlDotNet.Serialization.YamlIgnore]
    public string RowId { get { return m_id; } }
    #endregion

}
