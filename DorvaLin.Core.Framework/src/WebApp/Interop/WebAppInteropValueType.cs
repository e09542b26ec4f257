/*
 * Kinds of values passed across the web app interop boundary. Each EnumMember value gives the
 * camel-case wire name, for example InteropObject becomes "interopObject". Null and Undefined are
 * kept as separate kinds because JavaScript treats null and undefined as distinct values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DorvaLin.Core.Framework.WebApp.Interop {
    public enum WebAppInteropValueType {
        [EnumMember(Value = "null")]
        Null,
        [EnumMember(Value = "undefined")]
        Undefined,
        [EnumMember(Value = "error")]
        Error,
        [EnumMember(Value = "interopObject")]
        InteropObject,
        [EnumMember(Value = "dictionary")]
        Dictionary,
        [EnumMember(Value = "callback")]
        Callback,
        [EnumMember(Value = "eventRegistration")]
        EventRegistration,
        [EnumMember(Value = "dataView")]
        DataView
    }
}
