/*
 * Holds a unit's data: level, rarity, classes, combat stats, grid radius, movement and delay, plus
 * a CSON bag of extra parameters. It supports protobuf-net extensions through IExtensible. Text
 * and assets are resolved when read. Name, title and description come from localization under
 * "Unit" and the unit id. The prefab is fetched by id on every read, while the unit asset is
 * loaded once and cached. ContainClass tests whether the unit belongs to given classes.
 */
using ProtoBuf;
using UnityEngine;
using CMath;
[System.Serializable]
[ProtoContractAttribute(Name = @"UnitData")]
public class CB_UnitData : IExtensible
{
    public CB_Database_UnitData dbData { get; set; }
    public int m_level { get; set; }
    public string m_id { get; set; }
    public int m_rarity { get; set; }
    public string[] m_class{ get; set; }

    public bool m_block { get; set; }
    public bool m_targetable { get; set; }
    public bool m_tickable { get; set; }
    public bool m_queueable { get; set; }
    public CGridUnit m_radius { get; set; }
    public int m_baseDelay { get; set; }
    public CGridUnit m_moveDistance { get; set; }

    public int m_hpMax { get; set; }
    public int m_physicalAttackPower { get; set; }
    public int m_magicalAttackPower { get; set; }
    public int m_physicalDefence { get; set; }
    public int m_magicalDefence { get; set; }

    CSON _param { get; set; }
    public CSON m_param
    {
        get
        {
            // Created on first read, so m_param never returns null, and assigning null just yields
            // a fresh empty CSON on the next read.
            if (_param == null)
                _param = new CSON();
            return _param;
        }
        set
        {
            _param = value;
        }
    }
    public string m_prefabId { get; set; }
    public GameObject Prefab
    {
        get
        {
            return CAssetLoader.GetAsset<GameObject>(m_prefabId);
        }
    }
    public string m_ThumbId { get; set; }
    public Sprite Thumb
    {
        get
        {
            // The sprite comes from the unit asset's circle thumbnail, not from m_ThumbId, and is
            // null when no unit asset resolves.
            if (UnitAsset != null)
                return UnitAsset.CircleThumb;
            return null;
        }
    }
    
    public string m_BigThumbId { get; set; }
    public Sprite BigThumb
    {
        get
        {
            if (UnitAsset != null)
                return UnitAsset.QuadThumb;
            return null;
        }
    }

    public string m_name { get {
            return CLocalizationManager.GetString("Unit", m_id, "Name");
        } }
    public string m_title
    {
        get
        {
            return CLocalizationManager.GetString("Unit", m_id, "Title");
        }
    }
    public string m_desc {
        get {
            return CLocalizationManager.GetString("Unit", m_id, "Desc");
        } }

    public string m_unitAssetId { get; set; }

    CB_UnitAsset _unitAsset;
    public CB_UnitAsset UnitAsset
    {
        get
        {
            // An empty id returns null before the cache is checked. Once an asset is cached,
            // changing to another non-empty id still returns the cached one, while a null load is
            // retried on the next read.
            if (string.IsNullOrEmpty(m_unitAssetId))
                return null;
            if (_unitAsset == null)
                _unitAsset = CAssetLoader.GetAsset<CB_UnitAsset>(m_unitAssetId);
            return _unitAsset;
        }
    }

    IExtension extensionObject;

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

    public bool ContainClass(string[] className)
    {
        // Returns true on the first shared class. For example, m_class {"Warrior","Mage"} and
        // className {"Archer","Mage"} give true, and an empty className gives false. m_class must
        // be set.
        for(int i=0;i<className.Length;i++)
        {
            for(int j=0;j<m_class.Length;j++)
            {
                if (m_class[j].Equals(className[i]))
                    return true;
            }
        }
        return false;
    }
    public bool ContainClass(string className)
    {
        for (int j = 0; j < m_class.Length; j++)
        {
            // Uses ordinal string equality, the same test as Equals in the array overload.
            if (m_class[j] == className)
                return true;
        }
        return false;
    }
}
