/*
 * A widget that owns child widget view models.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Widget {
    public interface IChildOwnerWidgetViewModel : IWidgetViewModel {

        IEnumerable<WidgetViewModel> Children { get; }

    }

}
