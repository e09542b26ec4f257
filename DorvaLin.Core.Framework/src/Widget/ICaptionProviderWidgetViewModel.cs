/*
 * A widget that supplies a caption string.
 */
namespace DorvaLin.Core.Framework.Widget {
    public interface ICaptionProviderWidgetViewModel : IWidgetViewModel {

        string Caption { get; }

    }

}
