/*
 * A base widget definition tagged with a contribution point id string.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    public interface IContributionPointDefinition : IBaseWidgetDefinition
    {
        string ContributionPointId { get; set; }
    }
}
