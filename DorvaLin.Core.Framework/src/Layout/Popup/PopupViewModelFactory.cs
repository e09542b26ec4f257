/*
 * Builds PopupViewModels from three sources: a widget wrapped in an internal form, an existing
 * form, or a page. Every path hands PopupViewModel a content factory that receives the new popup
 * view model, because the content objects need that popup to build their form container or their
 * closing link. Form content wraps the form in a FormContainer and loads it in LoadAsync. Page
 * content has no load step and links the page's close request to the popup's Closed state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Layout.Popup
{
    internal class PopupViewModelFactory : IPopupViewModelFactory
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IFormViewModelFactory _formViewModelFactory;
        private readonly IContextFactory _contextFactory;
        /// <summary>
        /// Each factory makes one internal form definition, with an empty context and no states,
        /// and one intent definition, and reuses both for every widget popup.
        /// </summary>
        private readonly FormDefinition _formDefinition;
        private readonly IntentDefinition _intentDefinition;

        public PopupViewModelFactory(
            IMainThreadDispatcher mainThreadDispatcher,
            IFormViewModelFactory formViewModelFactory,
            IContextFactory contextFactory)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _formViewModelFactory = formViewModelFactory;
            _contextFactory = contextFactory;

            _formDefinition = new FormDefinition("dorvalin.internal.PopupForm", "dorvalin.internal")
            {
                Context = new ContextDefinition(),
                States = new Dictionary<FormState, StateDefinition>()
            };
            _intentDefinition = new IntentDefinition("dorvalin.internal.OpenPopup");
        }

        public PopupViewModel CreateFromWidget(
            WidgetViewModel contentWidget,
            IBaseWidgetDefinition contentWidgetDefinition,
            string title,
            IEnumerable<DialogPopupButton> buttons,
            IContext context = null,
            Color? backgroundColor = null,
            PopupStyle style = PopupStyle.Dialog)
        {
            // A missing context is replaced by a new empty one, so the form always has a context.
            if (context == null)
                context = _contextFactory.CreateEmptyContext();

            // Order matters: the form receives its style, definition and context before the widget
            // is placed in it, and the widget is initialized last, with that form.
            var formViewModel = CreateEmptyForm(backgroundColor);
            formViewModel.PopupStyle = style;
            formViewModel.Initialize(_formDefinition, new FormNavigationSource(_intentDefinition, null, null));
            formViewModel.Context = context;
            formViewModel.SetContents(null, contentWidget);
            contentWidget.Initialize(contentWidgetDefinition, formViewModel);
            // No header override is passed here, so SetHeaderVisibilityFromLayout is not called
            // for widget popups.
            return CreatePopupViewModel(
                style,
                popupViewModel => new FormPopupContent(_mainThreadDispatcher, formViewModel, popupViewModel),
                title,
                buttons.ToList());
        }

        public PopupViewModel CreateFromForm(
            IFormViewModel formViewModel,
            string title,
            IEnumerable<DialogPopupButton> buttons,
            PopupStyle style = PopupStyle.Overlay,
            bool isKeptForm = false)
        {
            formViewModel.PopupStyle = style;
            // Overlay style always replaces the form's background with
            // Colors.FormRecordBackground; dialog style keeps whatever color the form already had.
            if (style == PopupStyle.Overlay)
            {
                formViewModel.BackgroundColor = Colors.FormRecordBackground;
            }

            // Form popups force the header to be visible, and isKeptForm is passed through to the
            // content unchanged.
            return CreatePopupViewModel(
                style,
                popupViewModel =>
                    new FormPopupContent(
                        _mainThreadDispatcher,
                        formViewModel,
                        popupViewModel,
                        headerVisibilityOverride: true,
                        isKeptForm: isKeptForm),
                title,
                buttons.ToList());
        }

        public PopupViewModel CreateFromPage(
            ICrossPageWithControlContent page,
            PopupStyle style = PopupStyle.Overlay)
        {
            // Page popups carry no title and no buttons.
            return CreatePopupViewModel(
                style,
                popupViewModel => new PagePopupContent(page, popupViewModel),
                string.Empty,
                Array.Empty<DialogPopupButton>());
        }

        private IFormViewModel CreateEmptyForm(Color? backgroundColor)
        {
            var formViewModel = _formViewModelFactory.CreateEmptyForm();
            formViewModel.BackgroundColor = backgroundColor;
            return formViewModel;
        }

        private PopupViewModel CreatePopupViewModel(
            PopupStyle style,
            PopupViewModel.PopupContentFactory contentFactory,
            string title,
            IList<DialogPopupButton> buttons)
        {
            // Buttons are copied into a new list once more, so the popup view model never shares a
            // caller's list; the ToList calls throw if buttons is null.
            return new PopupViewModel(
                _mainThreadDispatcher,
                style,
                contentFactory,
                title,
                buttons.ToList());
        }

        private class FormPopupContent : IFormPopupContent
        {
            /// <summary>
            /// Created for each content object with the popup view model it belongs to; every form
            /// call below goes through it.
            /// </summary>
            private readonly FormContainer _formContainer;

            public IFormContainer Container => _formContainer;
            public IProgressTracker ProgressTracker => _formContainer.Form.ProgressTracker;

            public FormPopupContent(
                IMainThreadDispatcher mainThreadDispatcher,
                IFormViewModel formViewModel,
                PopupViewModel popupViewModel,
                bool? headerVisibilityOverride = null,
                bool isKeptForm = false)
            {
                _formContainer = new FormContainer(mainThreadDispatcher, popupViewModel);
                // Callers hand over forms that are initialized; only a kept form is loaded already,
                // any other is loaded when the popup is shown.
                _formContainer.SetForm(formViewModel, isFormPreloaded: isKeptForm, isKeptForm: isKeptForm);
                // A null value leaves header visibility untouched; only the form path passes true.
                if (headerVisibilityOverride != null)
                {
                    _formContainer.SetHeaderVisibilityFromLayout(headerVisibilityOverride.Value);
                }
            }

            public void SetProgressBar(IProgressBar progressBar)
            {
                _formContainer.ProgressBar = progressBar;
            }

            public async Task LoadAsync()
            {
                // The header is optional; when there is one, its bottom border is set to hide
                // during progress before loading starts.
                if (_formContainer.Form?.Header != null)
                {
                    _formContainer.Form.Header.HideBottomBorderDuringProgress = true;
                }
                await _formContainer
                    .LoadIfNeededAsync();
            }

            public void OnHidden()
            {
                // The form may be null, and in that case hiding and showing again are ignored.
                _formContainer.Form?.OnHidden();
            }

            public void OnShownAgain()
            {
                _formContainer.Form?.OnShownAgain();
            }

            public void OnUnload()
            {
                _formContainer.OnUnload();
            }

            public async Task ReplaceFormAsync(IFormViewModel formViewModel)
            {
                // A replacement form is never treated as preloaded or kept, so LoadAsync loads it
                // at once and also applies the header border setting to the new form.
                _formContainer.SetForm(formViewModel, isFormPreloaded: false, isKeptForm: false);
                await LoadAsync();
            }
        }

        private class PagePopupContent : IPagePopupContent
        {
            /// <summary>
            /// Handle for the link between page and popup closing; it is disposed and cleared on
            /// unload.
            /// </summary>
            private IDisposable _pageCloseRequestedPropertyChain;

            public ICrossPageWithControlContent Page { get; }
            public IProgressTracker ProgressTracker => Page.ProgressTracker;

            public PagePopupContent(
                ICrossPageWithControlContent page,
                PopupViewModel popupViewModel)
            {
                Page = page;
                // Links popupViewModel.Closed to Page.CloseRequested, with both the direction and
                // the initial update set to RightToLeft.
                _pageCloseRequestedPropertyChain =
                    PropertyChain.Create(
                        PropertyChainDirection.RightToLeft,
                        PropertyChainInitialUpdate.RightToLeft,
                        () => popupViewModel.Closed == Page.CloseRequested);
            }

            public void SetProgressBar(IProgressBar progressBar)
            {
                Page.ProgressBar = progressBar;
            }

            /// <summary>
            /// A page has no load step here, so loading completes at once; hiding and showing again
            /// are ignored in the same way.
            /// </summary>
            public Task LoadAsync()
            {
                return Task.CompletedTask;
            }

            public void OnHidden()
            {
            }

            public void OnShownAgain()
            {
            }

            public void OnUnload()
            {
                // Clearing the field makes a second OnUnload skip the dispose, while Page.OnUnload
                // still runs on every call.
                _pageCloseRequestedPropertyChain?.Dispose();
                _pageCloseRequestedPropertyChain = null;

                Page.OnUnload();
            }
        }
    }
}
