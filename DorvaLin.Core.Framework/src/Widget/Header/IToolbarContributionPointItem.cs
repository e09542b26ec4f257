/*
 * A toolbar item that stands for a contribution point, named by its id.
 */
namespace DorvaLin.Core.Framework.Widget.Header {
    public interface IToolbarContributionPointItem : IToolbarItem {
        string ContributionPointId { get; }
    }
}
