/*
 * A root widget whose fixed content widget can be read and replaced.
 */
namespace DorvaLin.Core.Framework.Widget {
    public interface IFixedContentOwnerRootWidgetViewModel : IWidgetViewModel {
        WidgetViewModel FixedContent { get; set; }

    }
}
