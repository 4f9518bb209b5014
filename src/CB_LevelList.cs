/*
 * Protobuf and YAML root message holding a list of level rows; CB_Database_Level.Load reads each
 * data blob as one of these.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract(Name = "LevelList")]
[System.Serializable]
public class CB_LevelList : IExtensible 
{
    public CB_LevelList()
    {
        // Starts empty so a message with no levels still yields a list that Load can count.
        levelList = new List<CB_LevelData>();
    }

    [YamlDotNet.Serialization.YamlMember(Alias = "LevelList")]
    [ProtoMember(1, Name = @"levelList")]
    public List<CB_LevelData> levelList { get; set; }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    { return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); } 
}
