/*
 * Creates platform views for widget view models: a single view for the root, and a sequence of
 * views for a non-root model. The view type parameter is covariant and the creation parameter is
 * contravariant.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Widget.View {
    public interface IWidgetViewFactory<out TPlatformView, in TPlatformCreationParameter>
            where TPlatformView : class
        {

        TPlatformView CreateRoot(WidgetViewModel widgetViewModel, TPlatformCreationParameter platformParameter);

        IEnumerable<TPlatformView> CreateNonRoot(WidgetViewModel widgetViewModel, TPlatformCreationParameter platformParameter);
    }
}
