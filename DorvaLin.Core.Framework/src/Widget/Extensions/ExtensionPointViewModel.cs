using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Widget.Extensions
{
    /// <summary>
    /// Hosts the root widgets of forms added by extensions and passes each lifecycle call on to
    /// every such form, in array order.
    /// </summary>
    internal class ExtensionPointViewModel : WidgetViewModel, IInlinedChildOwnerWidgetViewModel, IExtensionPointViewModel
    {
        private readonly IFormViewModel[] _extensionForms;

        private readonly List<WidgetViewModel> _children;

        internal IReadOnlyCollection<IFormViewModel> ExtensionForms =>
            _extensionForms;

        [NotNull]
        public IEnumerable<WidgetViewModel> Children =>
            _children;

        [NotNull]
        public IEnumerable<IExtensionContribution> Contributions =>
            GetContributions();

        internal ExtensionPointViewModel(IFormViewModel[] extensionForms)
        {
            _extensionForms = extensionForms;

            // Forms whose root widget is null are left out of Children but still get every
            // lifecycle call.
            var children =
                from extensionForm in _extensionForms
                select extensionForm.RootWidget
                into child
                where child != null
                select child;

            _children = new List<WidgetViewModel>(children);
        }

        [NotNull]
        private IEnumerable<IExtensionContribution> GetContributions()
        {
            // Lazily yielded, so each enumeration of Contributions builds new ExtensionForm and
            // ExtensionContribution objects.
            foreach (var extensionForm in ExtensionForms)
            {
                var formAccess = new ExtensionForm(extensionForm);

                // A content container is flattened so that each of its children becomes its own
                // contribution, all sharing one ExtensionForm; any other root, even null, becomes
                // a single contribution.
                if (extensionForm.RootWidget is ExtensionFormContentContainerViewModel container)
                {
                    foreach (var containerChild in container.Children)
                    {
                        yield return new ExtensionContribution(formAccess, containerChild);
                    }
                }
                else
                {
                    yield return new ExtensionContribution(formAccess, extensionForm.RootWidget);
                }
            }
        }

        public override async Task LoadInitialAsync(IContext context)
        {
            await base.LoadInitialAsync(context).ConfigureAwait(false);

            // Forms load one after another, each awaited before the next starts; a failing load
            // stops the loop and the later forms stay unloaded.
            foreach (var extensionForm in _extensionForms)
            {
                // The initial load passes true, unlike the load on a context change.
                await extensionForm.LoadAsync(true, false).ConfigureAwait(false);
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context).ConfigureAwait(false);

            foreach (var extensionForm in _extensionForms)
            {
                await extensionForm.LoadAsync(false, false).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Only the forms are reloaded here; the base reload is not called.
        /// </summary>
        public override async Task ReloadAsync()
        {
            foreach (var extensionForm in _extensionForms)
            {
                await extensionForm.ReloadAsync();
            }
        }

        public override void ResetAfterClosingKeptForm()
        {
            base.ResetAfterClosingKeptForm();

            foreach (var extensionForm in _extensionForms)
            {
                extensionForm.RootWidget?.ResetAfterClosingKeptForm();
            }
        }

        public override void OnDisplayClassChanged(Layout.DisplayClass previousDisplayClass, Layout.DisplayClass newDisplayClass)
        {
            base.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);

            foreach (var widget in _extensionForms)
            {
                widget.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
            }
        }

        public override void OnHidden()
        {
            base.OnHidden();

            foreach (var widget in _extensionForms)
            {
                widget.OnHidden();
            }
        }

        public override void OnShownAgain()
        {
            base.OnShownAgain();

            foreach (var widget in _extensionForms)
            {
                widget.OnShownAgain();
            }
        }

        public override void OnUnload()
        {
            // Forms unload before the base, the reverse of the other calls, where the base goes
            // first.
            foreach (var widget in _extensionForms)
            {
                widget.OnUnload();
            }

            base.OnUnload();
        }
    }
}
