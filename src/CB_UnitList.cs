/*
 * Protobuf and YAML root message holding a list of CB_Database_UnitData definitions, with
 * protobuf-net extension support for fields it does not recognise.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract(Name = "UnitList")]
[System.Serializable]
public class CB_UnitList : IExtensible 
{
    public CB_UnitList()
    {
        // Starts empty so a message with no units still gives a non-null list.
        unitList = new List<CB_Database_UnitData>();
    }

    [YamlDotNet.Serialization.YamlMember(Alias = "UnitList")]
    [ProtoMember(1, Name = @"unitList")]
    public List<CB_Database_UnitData> unitList { get; set; }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    { return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); } 
}
