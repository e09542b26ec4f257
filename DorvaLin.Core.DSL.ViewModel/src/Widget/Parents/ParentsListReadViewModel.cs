/*
 * A read-only parents list, visible only when the base allows it and at least one parent is
 * linked. Selecting a row loads the parent's full data object by type and GUID and navigates to it
 * within OwnerForm. An offline not-found error shows a dialog, and other failures are logged.
 * OpenRadialMenuCommand opens a radial menu for linked-parent rows only.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using LorleRix.Backend.Interface.Http.Exception;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
	public class ParentsListReadViewModel : ParentsListViewModelBase
    {
        private static readonly ILogger Logger = LogManager.Get<ParentsListReadViewModel>();

        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly INavigationHelper _navigationHelper;
        private readonly IWindowManager _windowManager;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;

		public ParentsListReadViewModel(IMainThreadDispatcher mainThreadDispatcher, IParentsListItemViewModelFactory itemViewModelFactory, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IDataObjectRepository dataObjectRepository, INavigationHelper navigationHelper, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory, IRadialMenuViewModelFactory radialMenuViewModelFactory)
            : base(mainThreadDispatcher, itemViewModelFactory, objectTypeDefinitionRepository)
        {
            _dataObjectRepository = dataObjectRepository;
            _navigationHelper = navigationHelper;
            _windowManager = windowManager;
            _coreDataObjectFactory = coreDataObjectFactory;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
		}

		protected override bool GetVisibleState()
		{
			// Hides the widget when no parents are linked, even if the base state is visible.
			return base.GetVisibleState() && PrimaryLinkParents.Any();
		}

        protected override async Task ParentSelected(ParentsListItemViewModelBase selectedItem)
        {
            var primaryLinkParent = selectedItem.Object;

            // A parent without a GUID cannot be loaded, and a disabled row is not navigatable, so
            // both cases do nothing.
            if (primaryLinkParent?.Guid == null || !selectedItem.IsNavigatable)
            {
                return;
            }

            try
            {
                // The row holds only a reference, so the full data object is fetched before
                // navigating.
                var coreDataObject = await _dataObjectRepository.GetAsync(primaryLinkParent.ObjectType, primaryLinkParent.Guid, null);

                _navigationHelper.NavigateTo(coreDataObject, OwnerForm);
            }
            catch (OfflineNotFoundException)
            {
                // Shows a dialog that asks for a connection; the general catch below only logs.
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed loading primary link parent data object to navigate.", ex);
            }
        }

        /// <summary>
        /// A new command is created on each read.
        /// </summary>
        public IAsyncCommand OpenRadialMenuCommand => new AsyncCommand<OpenRadialMenuForItemParameter>(OpenRadialMenuAsync);

        private async Task OpenRadialMenuAsync(OpenRadialMenuForItemParameter parameter)
        {
            // TryGetItem is asked for a ParentsListItemViewModel, so empty placeholder rows and
            // rows without a parent object open no menu.
            if (parameter == null || !parameter.TryGetItem<ParentsListItemViewModel>(out var parentsListItemViewModel) || parentsListItemViewModel.Object == null)
            {
                return;
            }

            var parent = parentsListItemViewModel.Object;
            await _radialMenuViewModelFactory.ShowForDataObjectReferenceListItemAsync(_windowManager, _coreDataObjectFactory, OwnerForm, this, parentsListItemViewModel, parent.ObjectType, parent.Guid, parameter);
        }
    }
}
