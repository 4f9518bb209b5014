/*
 * Item definition row: ID, type, icon ID and a CSON parameter bag, serialized by protobuf-net and
 * YAML. The icon sprite, name and description are derived, not stored: the sprite is loaded once
 * through CAssetLoader and cached, and the texts are looked up from the Item localization table on
 * each read. RowId exposes the ID for IB_Database_Row.
 */
using IxriTro.Discription.Standard;
using ProtoBuf;
using UnityEngine;
using YamlDotNet.Serialization;

[ProtoContract(Name="ItemData")]
[System.Serializable]
public class CItemData : IExtensible, IB_Database_Row
{
    #region FIELDS.
    /// <summary>
    /// Keeps fields protobuf-net does not recognise, so they survive a read and write.
    /// </summary>
    private IExtension extensionObject;

    // ID.
    [YamlDotNet.Serialization.YamlMember(Alias = "ID")]
    [ProtoMember(1, IsRequired = true, Name = @"id")]
    [System.ComponentModel.DefaultValueAttribute("")]
    public string m_id { get; set; }

    // 參數.
    [YamlDotNet.Serialization.YamlMember(Alias = "Param")]
    [YamlDotNet.Serialization.YamlIgnore]
    [ProtoMember(2, IsRequired = false, Name = @"param")]
    [System.ComponentModel.DefaultValueAttribute(null)]
    public CSON _param { get; set; }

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

    // Icon Id.
    [YamlDotNet.Serialization.YamlMember(Alias = "Icon")]
    [ProtoMember(4, IsRequired = true, Name = @"icon")]
    [System.ComponentModel.DefaultValueAttribute("")]
    public string m_iconId { get; set; }

    // Icon.
    [ProtoIgnore]
    [YamlDotNet.Serialization.YamlIgnore]
    private Sprite _icon;
    [ProtoIgnore]
    [YamlDotNet.Serialization.YamlIgnore]
    public Sprite m_icon { 
        get {
            // Cached after the first load that succeeds; a null result is tried again on the next
            // read.
            if (_icon == null)
            {
                // 如果有設定icon將設定的ICON, 若沒設定則以item ID 去拿取白色ICON.
                if (string.IsNullOrEmpty(m_iconId) == false)
                {
                    _icon = CAssetLoader.GetAsset<Sprite>(m_iconId);    
                }
                else
                {
                    _icon = CAssetLoader.GetAsset<Sprite>(m_id);        
                }
            }
            return _icon; 
        }
    }
    
    // 名稱.
    [ProtoIgnore]
    [YamlDotNet.Serialization.YamlIgnore]
    public string m_name { get { return CLocalizationManager.GetString("Item", m_id, "Name"); } }

    // 描述.
    [ProtoIgnore]
    [YamlDotNet.Serialization.YamlIgnore]
    public string m_desc { get { return CLocalizationManager.GetString("Item", m_id, "Desc"); } }
    #endregion
	
    /// <summary>
    /// Empty constructor: _param stays null until m_param is first read.
    /// </summary>
    public CItemData()
    {
    }

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
        return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }

    #region SolidState
    /// <summary>
    /// Exposes m_id as the row key; ignored by both serializers.
    /// </summary>
    [ProtoIgnore]
    [YamlDotNet.Serialization.YamlIgnore]
    public string RowId { get { return m_id; } }
    #endregion
}
