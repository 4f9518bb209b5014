/*
 * Protobuf and YAML root message holding a list of recipes; CB_Database_Recipe.Load reads each
 * data blob as one of these.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract(Name = "RecipeList")]
[System.Serializable]
public class CRecipeList : IExtensible 
{
    public CRecipeList()
    {
        // Starts empty so a message with no recipes still gives Load a list to count.
        recipeList = new List<CRecipeData>();
    }

    [YamlDotNet.Serialization.YamlMember(Alias = "RecipeList")]
    [ProtoMember(1, Name = @"recipeList")]
    public List<CRecipeData> recipeList { get; set; }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    { return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing); } 
}
