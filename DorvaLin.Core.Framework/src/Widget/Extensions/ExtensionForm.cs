/*
 * Wraps a form view model so that the initial load and the context application each run at most
 * once, while reloads run on every call. Both guarded calls go through LoadAsync and differ only
 * in its first argument.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Widget.Extensions
{
    internal class ExtensionForm
    {
        private readonly IFormViewModel _formViewModel;

        private bool _loadInitialCalled;
        private bool _applyContextCalled;

        public IContext Context => _formViewModel.Context;

        public ExtensionForm(IFormViewModel formViewModel)
        {
            _formViewModel = formViewModel;
        }

        public async Task LoadInitialAsync()
        {
            if (_loadInitialCalled)
            {
                return;
            }

            try
            {
                await _formViewModel.LoadAsync(false, false);
            }
            finally
            {
                // The flag is set in finally, so a load that throws still counts as done and a
                // later call returns without retrying.
                _loadInitialCalled = true;
            }
        }

        public async Task ApplyContext()
        {
            if (_applyContextCalled)
            {
                return;
            }

            try
            {
                await _formViewModel.LoadAsync(true, false);
            }
            finally
            {
                _applyContextCalled = true;
            }
        }

        public async Task ReloadAsync()
        {
            await _formViewModel.ReloadAsync();
        }
    }
}
