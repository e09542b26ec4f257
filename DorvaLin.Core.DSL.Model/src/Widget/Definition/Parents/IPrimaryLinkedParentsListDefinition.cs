/*
 * Defines a captioned list of primary linked parents with an edit flag, one search filter each for
 * address, project and task, and a scriptable mandatory mode.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Parents
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IPrimaryLinkedParentsListDefinition : IWidgetDefinition, ICaptionedItemDefinition
    {
        bool Editable { get; set; }
        MassDataContextItemProperty SearchFilterAddress { get; set; }
        MassDataContextItemProperty SearchFilterProject { get; set; }
        MassDataContextItemProperty SearchFilterTask { get; set; }
        /// <summary>
        /// The enum is nullable inside ScriptableProperty, so the property can hold no mode at all,
        /// which is distinct from None.
        /// </summary>
        ScriptableProperty<PrimaryLinkedParentsMandatoryMode?> MandatoryMode { get; set; }
    }

    public enum PrimaryLinkedParentsMandatoryMode
    {
        /// <summary>
        /// When a member is written by name, it uses its EnumMember text, so C# renames leave
        /// stored values intact. The combined members are separate values, not bit flags.
        /// </summary>
        [EnumMember(Value = @"NONE")]
        None,
        [EnumMember(Value = @"ALL")]
        All,
        [EnumMember(Value = @"ADDRESS")]
        Address,
        [EnumMember(Value = @"PROJECT")]
        Project,
        [EnumMember(Value = @"TASK")]
        Task,
        [EnumMember(Value = @"ADDRESS_PROJECT")]
        AddressProject,
        [EnumMember(Value = @"PROJECT_TASK")]
        ProjectTask
    }
}
