using System;
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    /// <summary>
    /// Members number 0 to 7 in order; inserting one shifts every number after it. DateTime and
    /// Link are other names for Datetime and Url.
    /// </summary>
    public enum ScriptedFieldOutputType
    {
        String,
        Url,
        Date,
        Datetime,
        Number,
        Currency,
        Formatted,
        DateTimeWithRelative,
        DateTime = Datetime,
        Link = Url
    }
}
