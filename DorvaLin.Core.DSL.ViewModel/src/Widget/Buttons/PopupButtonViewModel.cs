/*
 * Backs a button that opens a nested form in a dialog popup. The nested form is created on the
 * first tap, with a header titled from the popup caption or the button caption and a close command
 * as its default action. Later taps reuse that form and wrap it in a new dialog popup, which the
 * window manager shows. Validation is delegated to the nested form once it exists, and unloading
 * unloads and drops it.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Buttons;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Buttons
{
    public class PopupButtonViewModel : WidgetViewModel<IPopupButtonDefinition>, IContentButtonViewModel, IValidatableViewModel
    {
        private readonly IFormViewModelFactory _formViewModelFactory;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;

        private IFormViewModel _popupFormViewModel;

        /// <summary>
        /// This button never shows an icon and only shows its caption.
        /// </summary>
        public ICrossImage Icon => null;
        public bool IconVisible => false;

        public string Caption => Definition.Caption;
        /// <summary>
        /// An empty or null definition caption hides the caption.
        /// </summary>
        public bool CaptionVisible => !string.IsNullOrEmpty(Caption);

        public ICommand TapCommand { get; }

        public PopupButtonViewModel(IFormViewModelFactory formViewModelFactory, IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager)
        {
            _formViewModelFactory = formViewModelFactory;
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;

            TapCommand = new SimpleCommand(OpenPopupContent);
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            base.Initialize();
            // The token returned here is not kept, so nothing in this class forces the condition
            // to be re-evaluated.
            VisibilityAggregator.AddConditionFunc(IsVisible);
        }

        private bool IsVisible()
        {
            return Definition?.Child != null;
        }

        private void OpenPopupContent()
        {
            if (Definition?.Child == null)
            {
                return;
            }

            // Every later tap shows the same form view model, together with any state it holds.
            if (_popupFormViewModel == null)
            {
                var header = new DefaultHeaderDefinition
                {
                    Title = new ScriptableProperty<string>(GetPopupTitle()),
                    ActionDefaults = new ActionProperty[] { new CommandProperty("dorvalin.internal.Close") }
                };
                // The title is computed once here, so a later change to either caption does not
                // update the header.
                _popupFormViewModel = _formViewModelFactory.CreateNestedForm(OwnerForm, header, Definition.Child, IntentType.Default);
            }

            var popupViewModel = _popupViewModelFactory.CreateFromForm(_popupFormViewModel, string.Empty, Enumerable.Empty<DialogPopupButton>(), PopupStyle.Dialog, true);
            _windowManager.ShowPopup(popupViewModel);
        }

        private string GetPopupTitle()
        {
            return string.IsNullOrEmpty(Definition.PopupCaption) ? Caption : Definition.PopupCaption;
        }

        public async Task<IEnumerable<ValidationIssue>> ValidateAsync()
        {
            // Before the first tap there is no nested form, so validation reports no issues.
            return _popupFormViewModel == null ? Enumerable.Empty<ValidationIssue>() : await _popupFormViewModel.ValidateAsync();
        }

        public override void OnUnload()
        {
            // Clearing the field means that a later tap would build a fresh nested form.
            base.OnUnload();
            _popupFormViewModel?.OnUnload();
            _popupFormViewModel = null;
        }
    }
}
