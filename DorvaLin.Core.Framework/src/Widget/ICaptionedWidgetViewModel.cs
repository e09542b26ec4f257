/*
 * An object whose caption visibility can be read and set.
 */
namespace DorvaLin.Core.Framework.Widget {
    public interface ICaptionedWidgetViewModel {

        bool IsCaptionVisible { get; set; }
    }
}
