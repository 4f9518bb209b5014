/*
 * Base unit definition read from protobuf or YAML: class tags, rarity, size, blocking and
 * targeting flags, level curves for delay, movement, HP, attack and defence, a CSON parameter bag,
 * and asset IDs for the prefab and the unit asset. GetUnitDataByLevel turns it into a CB_UnitData
 * for one level by evaluating each curve at that level, copying flags and IDs, cloning the
 * parameter bag, and keeping only the skills and buffs whose level limit allows that level.
 * Display data such as name, title, description, thumbnails and prefab is fetched on demand from
 * localization and the asset loader.
 */
using System;
using IxriTro.Discription.Standard;
using ProtoBuf;
using UnityEngine;
using CMath;

/// <summary>
/// 單位基礎資料.
/// </summary>
[ProtoContract(Name="UnitData")]
[System.Serializable]
public class CB_Database_UnitData : IExtensible
{
    /// <summary>
    /// Creates every curve so no record is left with a null one, and sets the three optional flags
    /// to true to match their DefaultValue, since an omitted optional field keeps its constructor
    /// value.
    /// </summary>
    public CB_Database_UnitData()
    {
        m_hpMax = new CLinearIntLevelCurve();
        m_physcialAttackPower = new CLinearIntLevelCurve();
        m_magicalAttackPower = new CLinearIntLevelCurve();
        m_baseDelay = new CDiscreteLevelCurve<int>();
        m_moveDistance = new CDiscreteLevelCurve<int>();
        m_physicalDefence = new CLinearIntLevelCurve();
        m_magicalDefence = new CLinearIntLevelCurve();

        m_targetable = true;
        m_tickable = true ;
        m_queueable = true;
    }

    // ID.
    [YamlDotNet.Serialization.YamlMember(Alias = "ID")]
    [ProtoMember(1, IsRequired = true, Name = @"id")]
    [System.ComponentModel.DefaultValueAttribute("")]
    public string m_id { get; set; }

    // 類別.
    [YamlDotNet.Serialization.YamlMember(Alias = "Class")]
    [ProtoMember(2, IsRequired = true, Name = @"classList")]
    public string[] m_class { get; set; }

    // 星數.
    [YamlDotNet.Serialization.YamlMember(Alias = "Rarity")]
    [ProtoMember(3, IsRequired = true, Name = @"rarity")]
    public int m_rarity { get; set; }

    // 半徑.
    [YamlDotNet.Serialization.YamlMember(Alias = "Size")]
    [ProtoMember(4, IsRequired = true, Name = @"size")]
    [System.ComponentModel.DefaultValueAttribute(0.5f)]
    public float _size { get; set; }
    /// <summary>
    /// Builds a new CGridUnit from the serialized _size on each read; _size defaults to 0.5.
    /// </summary>
    public CGridUnit m_radius { get { return new CGridUnit(_size); } }

    // 擋住路線.
    [YamlDotNet.Serialization.YamlMember(Alias = "Block")]
    [ProtoMember(5, IsRequired = true, Name = @"block")]
    [System.ComponentModel.DefaultValueAttribute(true)]
    public bool m_block { get; set; }

    // 是否可被選取,牽引.
    [YamlDotNet.Serialization.YamlMember(Alias = "Targetable")]
    [ProtoMember(6, IsRequired = false, Name = @"targetable")]
    [System.ComponentModel.DefaultValueAttribute(true)]
    public bool m_targetable { get; set; }

    // 是否可被進入時間.
    [YamlDotNet.Serialization.YamlMember(Alias = "Tickable")]
    [ProtoMember(7, IsRequired = false, Name = @"tickable")]
    [System.ComponentModel.DefaultValueAttribute(true)]
    public bool m_tickable { get; set; }

    // 攻擊順序優先度.
    [YamlDotNet.Serialization.YamlMember(Alias = "Queueable")]
    [ProtoMember(8, IsRequired = false, Name = @"queueable")]
    [System.ComponentModel.DefaultValueAttribute(true)]
    public bool m_queueable { get; set; }

    // 基礎延遲.
    [YamlDotNet.Serialization.YamlMember(Alias = "BaseDelay")]
    [ProtoMember(9, IsRequired = true, Name = @"baseDelay")]
    public CDiscreteLevelCurve<int> m_baseDelay { get; set; }

    // 移動距離.
    [YamlDotNet.Serialization.YamlMember(Alias = "MoveDistance")]
    [ProtoMember(10, IsRequired = true, Name = @"moveDistance")]
    public CDiscreteLevelCurve<int> m_moveDistance { get; set; }

    // 最大生命值.
    [YamlDotNet.Serialization.YamlMember(Alias = "HpMax")]
    [ProtoMember(11, IsRequired = true, Name = @"hpMax")]
    public CLinearIntLevelCurve m_hpMax { get; set; }

    // 物理攻擊力.
    [YamlDotNet.Serialization.YamlMember(Alias = "Str")]
    [ProtoMember(12, IsRequired = true, Name = @"str")]
    public CLinearIntLevelCurve m_physcialAttackPower { get; set; }

    // 魔法攻擊力.
    [YamlDotNet.Serialization.YamlMember(Alias = "Int")]
    [ProtoMember(13, IsRequired = true, Name = @"int")]
    public CLinearIntLevelCurve m_magicalAttackPower { get; set; }

    // 物理防禦力.
    [YamlDotNet.Serialization.YamlMember(Alias = "Def")]
    [ProtoMember(14, IsRequired = true, Name = @"pdef")]
    public CLinearIntLevelCurve m_physicalDefence { get; set; }

    // 魔法防禦力.
    [YamlDotNet.Serialization.YamlMember(Alias = "Res")]
    [ProtoMember(15, IsRequired = true, Name = @"mdef")]
    public CLinearIntLevelCurve m_magicalDefence { get; set; }

    // 額外參數設定
    [YamlDotNet.Serialization.YamlMember(Alias = "Param")]
    [YamlDotNet.Serialization.YamlIgnore]
    [ProtoMember(16, IsRequired = false, Name = @"param")]
    [System.ComponentModel.DefaultValueAttribute(null)]
    private CSON _param { get; set; }
    /// <summary>
    /// Never null: creates an empty bag on first read, so a unit without a Param entry ends up with
    /// no skills or buffs in GetUnitDataByLevel.
    /// </summary>
    public CSON m_param {
        get { if (_param == null) _param = new CSON(); return _param; }
        set { _param = value; }
    }

    // 預置物名稱.
    [YamlDotNet.Serialization.YamlMember(Alias = "PrefabID")]
    [ProtoMember(17, IsRequired = true, Name = @"prefabId")]
    [System.ComponentModel.DefaultValueAttribute("")]
    public string m_prefabId { get; set; }
    // 預置物.
    public GameObject Prefab { get { return CAssetLoader.GetAsset<GameObject>(m_prefabId); } }

    // 縮圖.
    public Sprite Thumb { get
    {
        // Returns null when no unit asset is set or found; otherwise returns the asset's circular
        // thumbnail.
        if (UnitAsset != null)
        {
            return UnitAsset.CircleThumb;
        }
        return null;
    }}

    // 四方形的縮圖
    public Sprite QuadThumb { get
    {
        // Same fallback as Thumb, but returns the square thumbnail.
        if (UnitAsset != null)
        {
            return UnitAsset.QuadThumb;
        }
        return null;
    }}

    // 名稱.
    public string m_name { get { return CLocalizationManager.GetString("Unit", m_id, "Name"); } }

    /// <summary>
    /// Looked up from the Unit localization table on every read, keyed by m_id like the name and
    /// description.
    /// </summary>
    public string m_title { get { return CLocalizationManager.GetString("Unit", m_id, "Title"); } }

    // 描述.
    public string m_desc { get { return CLocalizationManager.GetString("Unit", m_id, "Desc"); }}

    /// <summary>
    /// 動態設定檔
    /// </summary>
    [YamlDotNet.Serialization.YamlMember(Alias = "UnitAsset")]
    [ProtoMember(19, IsRequired = false, Name = @"unitasset")]
    [System.ComponentModel.DefaultValueAttribute("")]
    public string m_unitAssetId {get;set;}
    /// <summary>
    /// Cache for UnitAsset, marked NonSerialized so it is not serialized with the record.
    /// </summary>
    [NonSerialized] private CB_UnitAsset _unitAsset;
    public CB_UnitAsset UnitAsset
    {
        get
        {
            // A null or empty ID returns null without touching the cache.
            if (string.IsNullOrEmpty(m_unitAssetId)) return null;
            // Loads once and reuses the result; a null load is tried again on the next read.
            if (_unitAsset == null)
            {
                _unitAsset = CAssetLoader.GetAsset<CB_UnitAsset>(m_unitAssetId);
            }
            return _unitAsset;
        }
    }

    #region Element of PROTO_BUFF.
    /// <summary>
    /// Keeps fields protobuf-net does not recognise, so they survive a read and write.
    /// </summary>
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); } 
    #endregion

    /// <summary>
    /// True when any name in className appears in m_class; a null m_class or an empty className
    /// gives false. For example, m_class {"A","B"} with className {"C","B"} matches on the second
    /// name.
    /// </summary>
    public bool ContainClass(string[] className)
    {
        if (m_class == null) { return false; }
        for (int i = 0; i < className.Length; i++)
        {
            for (int j = 0; j < m_class.Length; j++)
            {
                if (m_class[j].Equals(className[i])) { return true; }
            }
        }
        return false;
    }

    /// <summary>
    /// Single-name form: returns true at the first equal entry and false for a null m_class.
    /// </summary>
    public bool ContainClass(string className)
    {
        if (m_class == null) { return false; }
        for (int i = 0; i < m_class.Length; i++)
        {
            if (m_class[i] == className) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Fills the caller's unitData in place and returns it, so one object can be reused. For
    /// example, level 5 evaluates the delay, move-distance and five stat curves at 5 and stores the
    /// move distance as a CGridUnit.
    /// </summary>
    public CB_UnitData GetUnitDataByLevel(int level, CB_UnitData unitData)
    {
        // dbData links the result back to this definition.
        unitData.dbData = this;
        unitData.m_level = level;
        unitData.m_id = m_id;
        unitData.m_rarity = m_rarity;
        unitData.m_radius = new CGridUnit(_size);
        unitData.m_block = m_block;
        unitData.m_baseDelay = m_baseDelay.GetValue(level);

        unitData.m_hpMax = m_hpMax.GetValue(level);
        unitData.m_physicalAttackPower = m_physcialAttackPower.GetValue(level);
        unitData.m_magicalAttackPower = m_magicalAttackPower.GetValue(level);
        unitData.m_physicalDefence = m_physicalDefence.GetValue(level);
        unitData.m_magicalDefence = m_magicalDefence.GetValue(level);

        unitData.m_moveDistance = new CGridUnit(m_moveDistance.GetValue(level));

        // Each unit gets its own bag, because the filtering below clears and refills arrays in
        // unitData.m_param and must not act on this definition's bag.
        unitData.m_param = m_param.Clone();
        unitData.m_prefabId = m_prefabId;
        unitData.m_unitAssetId = m_unitAssetId;
        unitData.m_targetable = m_targetable;
        unitData.m_queueable = m_queueable;
        unitData.m_tickable = m_tickable;
        
        // 複製 class 
        if( null != m_class )
        {
            // Copies into a new array so that changes to the unit's classes do not reach this
            // definition; a null list becomes an empty array, so callers need no null check.
            unitData.m_class = new string[m_class.Length];
            m_class.CopyTo(unitData.m_class,0);
        }
        else
        {
            unitData.m_class = new string[0];
        }

        // 技能.
        if (m_param.ContainsKey("Skill"))
        {
            // Runs only when the definition has a Skill key; the source entries come from this
            // definition's bag and the target array from the unit's own bag.
            CSON skills = m_param.GetArray("Skill").Clone();                // 轉複製避免對原資料操作
            CSON thisSkills = unitData.m_param.GetArray("Skill");
            thisSkills.Clear();             // 清空原始技能.
            // 逐筆激活技能.
            for (int i = 0; i < skills.Count; i++)
            {
                // Keeps a skill only if the level limit read from its entry allows this level;
                // kept skills stay in their original order.
                if (CActionReader.ReadLevelLimit(skills[i].Object ).Available(level))
                {
                    thisSkills.Push(skills[i].Clone());
                }
            }
        }
        // Buff.
        if (m_param.ContainsKey("Buff"))
        {
            // Same filter as for skills, applied to the Buff array.
            CSON buffs = m_param.GetArray("Buff").Clone();                // 轉複製避免對原資料操作
            CSON thisBuffs = unitData.m_param.GetArray("Buff");
            thisBuffs.Clear();             // 清空原始buff.
            // 逐筆激活Buff.
            for (int i = 0; i < buffs.Count; i++)
            {
                if (CActionReader.ReadLevelLimit(buffs[i].Object).Available(level))
                {
                    thisBuffs.Push(buffs[i].Clone());
                }
            }
        }
        return unitData;
    }
}
