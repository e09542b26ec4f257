/*
 * A widget with a callback for being assigned as the root.
 */
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Widget {
    public interface IRootAwareWidgetViewModel : IWidgetViewModel {

        void OnAssignedAsRoot();
    }
}
