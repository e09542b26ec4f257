/*
 * One widget contributed to an extension point, with its own context and asynchronous load,
 * apply-context and reload steps. ApplyContext takes no argument here.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context;

namespace DorvaLin.Core.Framework.Widget.Extensions {
    public interface IExtensionContribution {
        IContext Context { get; }

        WidgetViewModel Widget { get; }

        Task LoadInitialAsync();

        Task ApplyContext();

        Task ReloadAsync();
    }
}
