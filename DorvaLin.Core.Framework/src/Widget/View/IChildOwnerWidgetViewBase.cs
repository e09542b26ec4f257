/*
 * A child-owning widget view that takes its children as cross widget views of the platform view
 * type.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Widget.View {
    public interface IChildOwnerWidgetViewBase<TViewType> : IChildOwnerWidgetViewBase {

        void SetChildren(IEnumerable<ICrossWidgetView<TViewType>> children);
    }
}
