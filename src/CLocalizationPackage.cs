/*
 * Protocol Buffers contracts for localization data: a list of packages, each holding a language
 * code and a tree of records. CB_Database_Localization deserializes these from assets, and
 * CLocalizationManager walks the record tree by key.
 */
using System;
using System.Collections.Generic;

[Serializable]
[ProtoBuf.ProtoContract(Name = @"LocalizationPackageList")]
public class CLocalizationPackageList : ProtoBuf.IExtensible
{

    /// <summary>
    /// Lists are created in the constructors, so a list read with no entries is empty rather than
    /// null.
    /// </summary>
    public CLocalizationPackageList()
    {
        this.packageList = new List<CLocalizationPackage>();
    }

    [YamlDotNet.Serialization.YamlMember(Alias = @"PackageList")]
    [ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"packageList", DataFormat = ProtoBuf.DataFormat.Default)]
    public List<CLocalizationPackage> packageList { get; set; }

    /// <summary>
    /// Holds fields found in the data that this class does not declare, through protobuf-net's
    /// IExtensible support.
    /// </summary>
    private ProtoBuf.IExtension extensionObject;
    ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
}

[Serializable]
[ProtoBuf.ProtoContract(Name = @"LocalizationPackage")]
public class CLocalizationPackage : ProtoBuf.IExtensible
{
    public CLocalizationPackage()
    {
        this.Records = new List<CLocalizationPackageRecord>();
    }

    [YamlDotNet.Serialization.YamlMember(Alias = @"Language")]
    [ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"language", DataFormat = ProtoBuf.DataFormat.Default)]
    public string Language { get; set; }

    [ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"records", DataFormat = ProtoBuf.DataFormat.Default)]
    public List<CLocalizationPackageRecord> Records { get; set; }

    private ProtoBuf.IExtension extensionObject;
    ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
}

/// <summary>
/// A tree node: DIRECTORY records nest children in Subvalues, VALUE records carry text in Value,
/// and REF records carry a dot-separated path in Value.
/// </summary>
[Serializable]
[ProtoBuf.ProtoContract(Name = @"LocalizationPackageRecord")]
public class CLocalizationPackageRecord : ProtoBuf.IExtensible
{
    public CLocalizationPackageRecord()
    {
        this.Subvalues = new List<CLocalizationPackageRecord>();
    }

    /// <summary>
    /// The ProtoMember numbers identify each member in the binary data. Changing them breaks
    /// loading of existing assets, while renaming the C# member does not.
    /// </summary>
    [ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"recordtype", DataFormat = ProtoBuf.DataFormat.Default)]
    public ELocalizationRecordType RecordType;

    [ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"key", DataFormat = ProtoBuf.DataFormat.Default)]
    public string Key;

    [ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"value", DataFormat = ProtoBuf.DataFormat.Default)]
    public string Value;

    [ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"subs", DataFormat = ProtoBuf.DataFormat.Default)]
    public List<CLocalizationPackageRecord> Subvalues { get; set; }

    private ProtoBuf.IExtension extensionObject;
    ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
}
