/*
 * View model of an extension point, exposing the contributions it holds.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.Framework.Widget.Extensions {
    public interface IExtensionPointViewModel : IBaseViewModel {
        IEnumerable<IExtensionContribution> Contributions { get; }
    }
}
