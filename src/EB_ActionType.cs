/*
 * Action kinds serialized by protobuf-net under the contract name ActionType. Each member's wire
 * value equals its C# value, so renumbering breaks data already stored or sent.
 */
using ProtoBuf;
using ProtoBuf.Meta;

[ProtoContract(Name = @"ActionType")]
public enum EB_ActionType
{
    [ProtoEnum(Name = @"None", Value = 0)]
    None = 0,

    [ProtoEnum(Name = @"Move", Value = 1)]
    Move = 1,

    [ProtoEnum(Name = @"Hit", Value = 2)]
    Hit = 2,
    
    [ProtoEnum(Name = @"DelayHit", Value = 3)]
    DelayHit = 3,

    [ProtoEnum(Name = @"Heal", Value = 4)]
    Heal = 4,

    [ProtoEnum(Name = @"Wait", Value = 5)]
    Wait = 5,

    [ProtoEnum(Name = @"Channeling", Value = 6)]
    Channeling = 6,
}
