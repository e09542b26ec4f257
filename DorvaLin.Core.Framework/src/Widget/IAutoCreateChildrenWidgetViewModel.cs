/*
 * A widget view model that receives all its child view models as one list.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Widget {
    public interface IAutoCreateChildrenWidgetViewModel : IWidgetViewModel {
        void SetChildren(IReadOnlyList<WidgetViewModel> childWidgetViewModels);
    }
}
