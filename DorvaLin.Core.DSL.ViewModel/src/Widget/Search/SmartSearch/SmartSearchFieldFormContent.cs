/*
 * Shows the smart-search list as the content of a custom modal form and closes that form on the
 * first outcome. Configure gives the form a title, a left toolbar close button and the list as its
 * root widget, and OnFormCreated supplies the form handle later used to dismiss it. Picking an
 * item returns that item's object as a positive result, while the close button dismisses with no
 * result. Both paths stop listening to the list's selections.
 */
using System;

using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Form.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Base.Resource.Strings;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch
{
    internal class SmartSearchFieldFormContent : ICustomFormContent
    {
        private readonly string _title;
        private readonly SmartSearchFieldListViewModel _smartSearchFieldListViewModel;

        /// <summary>
        /// Stays null until OnFormCreated runs, so a selection or cancel arriving earlier only
        /// unsubscribes and dismisses nothing.
        /// </summary>
        private ICustomForm _customForm;

        public SmartSearchFieldFormContent(string title, SmartSearchFieldListViewModel smartSearchFieldListViewModel)
        {
            _title = title;
            _smartSearchFieldListViewModel = smartSearchFieldListViewModel;
            // Removed again in Close once the form is dismissed.
            _smartSearchFieldListViewModel.ItemSelected += OnItemSelected;
        }

        public void Configure(ICustomFormConfigurator configurator)
        {
            configurator
                .WithTitle(_title)
                .WithStyle(FormStyle.Default)
                .WithToolbarButton(Alignment.LEFT, new SimpleCommand(Cancel), Strings.DialogClose)
                .WithRootWidget(() => configurator.AddWidget(_smartSearchFieldListViewModel));
        }

        private void OnItemSelected(object sender, MassDataListItemViewModel listItem)
        {
            // The item's underlying object becomes the result, which SmartSearchFieldViewModel
            // reads back as an ICoreDataObject.
            Close(ModalFormResult.CreateWithResultObject(listItem.Object, ModalFormResultType.Positive));
        }

        private void Cancel()
        {
            Close();
        }

        /// <summary>
        /// Cancel passes no result, and the opener navigates only on a positive result, so closing
        /// selects nothing.
        /// </summary>
        private void Close(ModalFormResult result = null)
        {
            // The dismissal is not awaited, so unsubscribing happens right after the dismissal
            // starts.
            _customForm?.DismissAsync(result);
            _smartSearchFieldListViewModel.ItemSelected -= OnItemSelected;
        }
        public void OnFormCreated(ICustomForm customForm)
        {
            _customForm = customForm;
        }

        public void OnFormUnloading()
        {
        }
    }
}
