using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition.Extension;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.Framework.Widget
{
    /// <summary>
    /// Hosts the root widgets of embedded forms as inlined children and forwards lifecycle calls to
    /// every embedded form.
    /// </summary>
    public class ExtensionPointViewModel : WidgetViewModel<IExtensionPointDefinition>, IInlinedChildOwnerWidgetViewModel
    {
        private readonly IInternalFormViewModel[] _extensionForms;
        internal IReadOnlyCollection<IInternalFormViewModel> ExtensionForms => _extensionForms;

        public IReadOnlyList<WidgetViewModel> Children { get; set; }

        public bool AutoCreateChildViews => true;

        internal ExtensionPointViewModel(IInternalFormViewModel[] extensionForms)
        {
            _extensionForms = extensionForms;
            // Forms without a root widget still get lifecycle calls but contribute no child.
            var childWidgets = extensionForms
                    .Select(extensionForm => extensionForm.RootWidget)
                    .Where(widgetViewModel => widgetViewModel != null);
            Children = new List<WidgetViewModel>(childWidgets);
        }

        protected internal override async Task LoadInitialAsync(IContext context)
        {
            await base.LoadInitialAsync(context);
            // Forms load one after another, in array order, and only after this widget's own
            // initial load.
            foreach (var extensionForm in _extensionForms)
            {
                await extensionForm.LoadAsync();
            }
        }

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

        public override void OnDisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass)
        {
            base.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
            foreach (var extensionForm in _extensionForms)
            {
                extensionForm.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
            }
        }

        public override void OnHidden()
        {
            base.OnHidden();
            foreach (var extensionForm in _extensionForms)
            {
                extensionForm.OnHidden();
            }
        }

        public override void OnShownAgain()
        {
            base.OnShownAgain();
            foreach (var extensionForm in _extensionForms)
            {
                extensionForm.OnShownAgain();
            }
        }

        /// <summary>
        /// Embedded forms unload before this widget, the reverse of the other lifecycle calls.
        /// </summary>
        public override void OnUnload()
        {
            foreach (var extensionForm in _extensionForms)
            {
                extensionForm.OnUnload();
            }
            base.OnUnload();
        }
    }
}
