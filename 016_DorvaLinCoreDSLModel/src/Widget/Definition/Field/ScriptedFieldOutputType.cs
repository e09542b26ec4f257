using System;
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    /// <summary>
    /// Members number 0 to 6 in order; inserting one shifts every number after it.
    /// </summary>
    public enum ScriptedFieldOutputType
    {
        String,
        Url,
        Date,
        Datetime,
        Number,
        Currency,
        Formatted
    }
}
