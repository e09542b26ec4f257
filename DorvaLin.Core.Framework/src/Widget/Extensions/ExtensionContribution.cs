/*
 * Exposes an extension form as a contribution tied to a widget. Context and the three loading
 * calls pass straight through to the wrapped ExtensionForm, which decides whether each call
 * actually runs.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context;

namespace DorvaLin.Core.Framework.Widget.Extensions
{
    internal class ExtensionContribution : IExtensionContribution
    {
        /// <summary>
        /// This is the single source for both Context and loading, while the widget is held
        /// separately.
        /// </summary>
        private readonly ExtensionForm _extensionForm;

        public IContext Context => _extensionForm.Context;

        public WidgetViewModel Widget { get; }

        public ExtensionContribution(ExtensionForm extensionForm, WidgetViewModel widget)
        {
            _extensionForm = extensionForm;
            Widget = widget;
        }

        public async Task LoadInitialAsync()
        {
            await _extensionForm.LoadInitialAsync();
        }

        public async Task ApplyContext()
        {
            await _extensionForm.ApplyContext();
        }

        public async Task ReloadAsync()
        {
            await _extensionForm.ReloadAsync();
        }
    }
}
