/*
 * Describes one stage of a chapter as a protobuf-net and YAML record: its ID, type, suggested team
 * level, difficulty category, and string lists for unlock, reward, win, lose and extra-target
 * rules. The owning chapter is found lazily through CB_Database_Chapter, which searches every
 * chapter for a stage with this ID and sets the back-reference as it goes. Locked checks the
 * unlock list against the player's inventory, so the inventory in CGlobalManager must be ready
 * before it is called.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IxriTro.Discription.Standard;
using ProtoBuf;


[ProtoContract(Name = "ChapterLevelData")]
[System.Serializable]
public class CB_ChapterStageData : IExtensible
{
    /// <summary>
    /// Starts every list empty and the team level at 1, matching its DefaultValue, so fields absent
    /// from the serialized data still read as empty lists and level 1.
    /// </summary>
    public CB_ChapterStageData()
    {
        m_unlock = new List<string>();
        m_reward = new List<string>();
        m_win = new List<string>();
        m_lose = new List<string>();
        m_extraTarget = new List<string>();
        m_teamLevel = 1;
    }

    // ID.
    [YamlDotNet.Serialization.YamlMember(Alias = "ID")]
    [ProtoMember(1, IsRequired = true, Name = @"id")]
    [DefaultValue("")]
    public string m_id { get; set; }
    
    // 參數.
    [YamlDotNet.Serialization.YamlMember(Alias = "Param")]
    [YamlDotNet.Serialization.YamlIgnore]
    [ProtoMember(2, IsRequired = false, Name = @"param")]
    [DefaultValue(null)]
    public CSON _param { get; set; }
    /// <summary>
    /// Never returns null: the serialized backing property _param is created on first read.
    /// </summary>
    public CSON m_param
    {
        get { if (_param == null) _param = new CSON(); return _param; }
        set { _param = value; }
    }

    // 類型.
    [YamlDotNet.Serialization.YamlMember(Alias = "Type")]
    [ProtoMember(3, Name = @"type")]
    [DefaultValue("")]
    public string m_type { get; set; }

    // 建議團隊等級.
    [YamlDotNet.Serialization.YamlMember(Alias = "TeamLevel")]
    [ProtoMember(4, IsRequired = false, Name = @"teamLevel")]
    [DefaultValue(1)]
    public int m_teamLevel { get; set; }

    // 關卡分類. 當前使用類型: Normal, Hard, Nightmare
    [YamlDotNet.Serialization.YamlMember(Alias = "StageLevelName")]
    [ProtoMember(5, IsRequired = false, Name = @"type")]
    [DefaultValue(0)]
    public EStageLevelName m_stageLevelName { get; set; }
    
    // 解鎖關卡條件.
    [YamlDotNet.Serialization.YamlMember(Alias = "Unlock")]
    [ProtoMember(6, Name = @"unlock")]
    public List<string> m_unlock { get; set; }

    // 勝利獎勵.
    [YamlDotNet.Serialization.YamlMember(Alias = "Reward")]
    [ProtoMember(7, Name = @"reward")]
    public List<string> m_reward { get; set; }
    
    // 勝利條件.
    [YamlDotNet.Serialization.YamlMember(Alias = "Win")]
    [ProtoMember(8, Name = @"win")]
    public List<string> m_win { get; set; }
    
    // 失敗條件.
    [YamlDotNet.Serialization.YamlMember(Alias = "Lose")]
    [ProtoMember(9, Name = @"lose")]
    public List<string> m_lose { get; set; }

    // 額外目標.
    [YamlDotNet.Serialization.YamlMember(Alias = "ExtraTarget")]
    [ProtoMember(10, Name = @"extraTarget")]
    public List<string> m_extraTarget { get; set; }

    // 章節資料.
    [IgnoreInCSONSerialization]
    private CB_ChapterData _ChapterData;
    public CB_ChapterData ChapterData
    {
        get
        {
            // Looks up only while unset; if no stage with m_id exists the value stays null and the
            // search runs again on the next read.
            if (_ChapterData == null)
            {
                var chapterStageData = CB_Database_Chapter.Get().GetChapterStageData(m_id);
                if (chapterStageData != null)
                {
                    // The lookup returns the first stage with this ID across all chapters, which
                    // may be this object or another one with the same ID; either way its chapter
                    // is copied here.
                    _ChapterData = chapterStageData.ChapterData;
                }
            }
            return _ChapterData;
        }
        set { _ChapterData = value; }
    }
    
    #region Custom Methods.
    /// <summary>
    /// Each unlock entry is split on '|', and the first part names the rule. Only "Clear" is
    /// checked: for example "Clear|stage01" locks the stage unless the inventory holds item
    /// stage01. Unknown rules are ignored, every entry is checked without stopping early, and an
    /// empty list leaves the stage unlocked.
    /// </summary>
    public bool Locked()
    {   bool locked = false;        // 無條件解除.

        for (int i = 0; i < m_unlock.Count; i++)
        {
            string[] condition = m_unlock[i].Split('|');
            switch (condition[0])
            {
                case "Clear":
                    if (!CGlobalManager.Instance.PlayerInfo.Inventroy.ItemExist(condition[1]))
                    {
                        locked = true;
                    }
                    break;
            }
        }
        return locked;
    }
    #endregion
    
    #region Element of PROTO_BUFF.
    /// <summary>
    /// Holds fields protobuf-net does not recognise, so they are kept when the record is read and
    /// written again.
    /// </summary>
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); } 
    #endregion
}
