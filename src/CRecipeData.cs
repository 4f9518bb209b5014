/*
 * Recipe row: ID, type, time, required furnace level, product ID, a list of material
 * item-and-quantity pairs, and the required blueprint ID, plus a CSON parameter bag. It is
 * serialized by protobuf-net and YAML, and CB_Database_Recipe looks rows up by m_id, which RowId
 * also exposes. The two public constants hold type strings.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract(Name="RecipeData")]
[System.Serializable]
public class CRecipeData : IExtensible, IB_Database_Row
{
    #region Const Values.

    public const string TYPE_FURNACE = "Furnace";       // 冶煉爐.
    public const string TYPE_BLURPRINT = "Blueprint";   // 圖紙.

    #endregion
    
    #region FIELDS.
    /// <summary>
    /// Keeps fields protobuf-net does not recognise, so they survive a read and write.
    /// </summary>
    IExtension extensionObject;

    // ID.
    [YamlDotNet.Serialization.YamlMember(Alias = "ID")]
    [ProtoMember(1, IsRequired = true, Name = @"id")]
    [System.ComponentModel.DefaultValueAttribute("")]
    public string m_id { get; set; }

    // 額外參數.
    [YamlDotNet.Serialization.YamlMember(Alias = "Param")]
    [YamlDotNet.Serialization.YamlIgnore]
    [ProtoMember(2, IsRequired = false, Name = @"param")]
    [System.ComponentModel.DefaultValueAttribute(null)]
    public CSON _param
    {
        get;
        set;
    }

    /// <summary>
    /// Never returns null: creates an empty bag on first read.
    /// </summary>
    public CSON m_param
    {
        get { if (_param == null) _param = new CSON(); return _param; }
        set { _param = value; }
    }
    
    // 類型.
    [YamlDotNet.Serialization.YamlMember(Alias = "Type")]
    [ProtoMember(3, IsRequired = true, Name = @"type")]
    [System.ComponentModel.DefaultValueAttribute("")]
    public string m_type { get; set; }
    
    // 製作時間(s.)
    [YamlDotNet.Serialization.YamlMember(Alias = "Time")]
    [ProtoMember(4, IsRequired = true, Name = @"time")]
    public string m_time { get; set; }
    
    // 需要冶煉爐等級.
    [YamlDotNet.Serialization.YamlMember(Alias = "FurnaceLevel")]
    [ProtoMember(5, IsRequired = true, Name = @"furnaceLevel")]
    public int m_furnaceLevel { get; set; }
    
    // 要製作的Recipe ID.
    [YamlDotNet.Serialization.YamlMember(Alias = "Product")]
    [ProtoMember(6, IsRequired = true, Name = @"product")]
    public string m_product { get; set; }
    
    // 要製作所需要的素材.
    [YamlDotNet.Serialization.YamlMember(Alias = "Material")]
    [ProtoMember(7, IsRequired = true, Name = @"material")]
    public List<CRecipeMaterialData> m_material { get; set; }
    
    // 產生此Recipe需要的藍圖
    [YamlDotNet.Serialization.YamlMember(Alias = "BlueprintId")]
    [ProtoMember(8, IsRequired = true, Name = @"blueprintid")]
    public string m_blueprintId { get; set; }

    #endregion
    
	public CRecipeData()
    {
        // The material list starts empty, so a recipe without materials still has a list to
        // iterate.
        m_material = new List<CRecipeMaterialData>();
    }

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
        return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    #region Element of SolidState
    [ProtoIgnore]       // 公用不會被序列化.
    [YamlDotNet.Serialization.YamlIgnore]
    public string RowId { get { return m_id; } }
    #endregion
}
