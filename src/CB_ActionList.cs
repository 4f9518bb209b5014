/*
 * Protobuf and YAML container for a list of actions; CB_Database_Action.Load decodes each data
 * blob into one of these and flattens its list.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using YamlDotNet.Serialization;

[Serializable]
[ProtoContract(Name = "ActionList")]
public class CB_ActionList : IExtensible {
  private IExtension extensionObject;
  public CB_ActionList() => actionList = new List<CB_ActionData>();

  [YamlMember(Alias = "ActionList")]
  [ProtoMember(1, Name = "actionList")]
  public List<CB_ActionData> actionList { get; set; }

  IExtension IExtensible.GetExtensionObject(bool createIfMissing) => Extensible.GetExtensionObject(
  ref extensionObject,
  createIfMissing);
}
