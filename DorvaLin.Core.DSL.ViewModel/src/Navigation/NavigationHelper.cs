/*
 * Opens a form for one data object or a mass-data set by wrapping the objects in a context item
 * and handing it to the navigation service as the main exported context. The intent string depends
 * on how many objects are passed and on the current display class. The navigation call itself is
 * marshalled through the main thread dispatcher; the context item and intent are built on the
 * calling thread first.
 */
using System.Linq;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Layout;

namespace DorvaLin.Core.DSL.ViewModel.Navigation
{
    public class NavigationHelper : INavigationHelper
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly INavigationService _navigationService;
        private readonly IWindowManager _windowManager;

        public NavigationHelper(IMainThreadDispatcher mainThreadDispatcher, INavigationService navigationService, IWindowManager windowManager)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _navigationService = navigationService;
            _windowManager = windowManager;
        }

        public void NavigateTo(ICoreDataObject coreDataObject, IFormViewModel ownerForm = null, IFormParameter formParameter = null)
        {
            // A single object becomes a one-element list that is also the selected object, so it
            // always takes the single-record intent.
            NavigateTo(new[] {coreDataObject}, coreDataObject, ownerForm, formParameter);
        }

        public void NavigateToMassData(ICoreMassData coreMassData, IFormViewModel ownerForm = null, IFormParameter formParameter = null)
        {
            // An empty set returns without navigating; otherwise First() below would throw on the
            // empty sequence.
            if (!coreMassData.Objects.Any())
            {
                return;
            }

            NavigateTo(coreMassData.Objects.ToArray(), coreMassData.Objects.First(), ownerForm, formParameter);
        }

        private void NavigateTo(ICoreDataObject[] coreDataObjectList, ICoreDataObject selectedCoreDataObject, IFormViewModel ownerForm, IFormParameter parameter)
        {
            // The context item carries the whole list plus the selected entry, so the opened form
            // can show the record together with its list.
            DataObjectWithCustomMassDataContextItem contextItem = new DataObjectWithCustomMassDataContextItem(coreDataObjectList, selectedCoreDataObject, null);
            string intentString = GetNavigationIntentString(coreDataObjectList.Length);
            IntentProperty intentProperty = new IntentProperty(intentString);
            // Options are built inside the dispatched delegate, and the form parameter is added
            // only when one was supplied.
            _mainThreadDispatcher.Invoke(() =>
            {
                NavigationOptions navigationOptions = new NavigationOptions(NavigationFlags.None)
                    .WithExportedContext(context => context.ExportMain(contextItem));

                if (parameter != null)
                {
                    navigationOptions = navigationOptions.WithFormParameters(parameters => parameters.WithParameter(parameter));
                }

                _navigationService.Navigate(ownerForm, intentProperty, navigationOptions);
            });
        }

        /// <summary>
        /// One object always gets OpenRecordWithList. With more objects the intent is ShowTable
        /// unless the display allows exactly three columns; for example 5 objects with 2 allowed
        /// columns give ShowTable, and with 3 columns they give OpenRecordWithList.
        /// </summary>
        private string GetNavigationIntentString(int dataObjectCount)
        {
            if (dataObjectCount == 1)
            {
                return "smartdesign.base.OpenRecordWithList";
            }

            if (_windowManager.CurrentDisplayClass.GetAllowedColumnCount() != 3)
            {
                return "smartdesign.base.ShowTable";
            }

            return "smartdesign.base.OpenRecordWithList";
        }
    }
}
