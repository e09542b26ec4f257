/*
 * A cross-platform view that exposes its widget view model.
 */
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.Framework.Widget.View {
    public interface ICrossWidgetView : ICrossView {

        IWidgetViewModel ViewModel { get; }
        
    }
}
