/*
 * Declares two widget definitions with no members of their own, a participant selector and a
 * permission owner selector. Each is tagged with an internal full name and has a constructor that
 * only calls the WidgetDefinition base.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.PermissionSelector
{
    public interface IParticipantSelectorDefinition : IWidgetDefinition
    {
    }

    [WidgetDefinitionFullName("dorvalin.internal.ParticipantSelector")]
    public class ParticipantSelectorDefiniton : WidgetDefinition, IParticipantSelectorDefinition
    {
        public ParticipantSelectorDefiniton() : base()
        {
        }
    }

    [WidgetDefinitionFullName("dorvalin.internal.PermissionOwnerSelector")]
    public class PermissionOwnerSelectorDefiniton : WidgetDefinition, IPermissionOwnerSelectorDefinition
    {
        public PermissionOwnerSelectorDefiniton() : base()
        {
        }
    }
}
