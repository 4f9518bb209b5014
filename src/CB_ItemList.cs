/*
 * Protobuf and YAML root message holding a list of item rows; CB_Database_Item.Load reads each
 * data blob as one of these.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract(Name = "ItemList")]
[System.Serializable]
public class CB_ItemList : IExtensible 
{
    public CB_ItemList()
    {
        // Starts empty so that a message with no items still gives Load a list to count.
        ItemList = new List<CItemData>();
    }

    [YamlDotNet.Serialization.YamlMember(Alias = "ItemList")]
    [ProtoMember(1, Name = @"itemList")]
    public List<CItemData> ItemList { get; set; }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    { return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); } 
}
