/*
 * Validation modes; EnumMember gives them the serialized names "NONE" and "DEFAULT".
 */
using System.Runtime.Serialization;

namespace DorvaLin.Core.DSL.Model.Command.Property
{
    public enum ValidationMode
    {
        [EnumMember(Value = "NONE")]
        None,

        [EnumMember(Value = "DEFAULT")]
        Default,
    }
}
