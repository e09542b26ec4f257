/*
 * Defines an embedded birthday list that adds a ShowMode choosing its time span.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IBirthdayListDefinition : IEmbeddedListDefinition
    {
        ShowMode ShowMode { get; set; }
    }

    /// <summary>
    /// Members are numbered in order, so Today is 0 and the default, and All is 4.
    /// </summary>
    public enum ShowMode
    {
        Today, Tomorrow, Week, Month, All
    }
}
