/*
 * One recipe ingredient, an item ID and a quantity, stored as a protobuf and YAML record inside
 * CRecipeData.m_material.
 */
using ProtoBuf;

[ProtoContract(Name="RecipeMaterialData")]
[System.Serializable]
public class CRecipeMaterialData : IExtensible
{
    #region FIELDS.
    /// <summary>
    /// Keeps fields protobuf-net does not recognise, so an ingredient survives a read and write
    /// unchanged.
    /// </summary>
    IExtension extensionObject;
    [YamlDotNet.Serialization.YamlMember(Alias = "Item")]
    [ProtoMember(1, Name = @"item")]
    public string Item { get; set; }

    [YamlDotNet.Serialization.YamlMember(Alias = "Quantity")]
    [ProtoMember(2, Name = @"quantity")]
    public int Quantity { get; set; }
    #endregion

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); } 
}
