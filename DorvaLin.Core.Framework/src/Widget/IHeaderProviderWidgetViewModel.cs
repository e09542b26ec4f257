/*
 * A view model that provides header content.
 */
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.Framework.Widget {
    public interface IHeaderProviderWidgetViewModel {

        IHeaderContent HeaderContent { get; }
    }

}
