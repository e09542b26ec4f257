/*
 * Connects a smart-search widget to the search backend and to record navigation. Search asks the
 * smart searcher for one page of results for the current term, using the page index to load and
 * the fixed PAGE_SIZE, and passes on the cancellation token. When a row is picked, the full data
 * object is fetched by its type and GGUID, wrapped as a context item and handed to the owning form
 * with an open-record intent. If any of that fails, a hint dialog is shown instead of the
 * exception reaching the caller.
 */
#region Using Directives

using System.Threading;
using System.Threading.Tasks;

using VelreRa.Util;

using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition.SmartSearch;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;

#endregion

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch
{
    public class SmartSearchViewModel : SmartSearchViewModelBase<SmartSearchWidgetDefinition>
    {
        #region Instance Management

        /// <summary>
        /// Most services go to the base class; only the repository and the context item factory are
        /// kept here, because they are used only to open a selected record.
        /// </summary>
        public SmartSearchViewModel(IMainThreadDispatcher mainThreadDispatcher, ICoreDataObjectFactory coreDataObjectFactory, SmartSearchCaptionFieldHandler captionFieldHandler, SmartSearchDescriptionFieldHandler descriptionFieldHandler, SmartSearchIconFieldHandler iconFieldHandler, IDelayedExecutorFactory delayedExecutorFactory, IDataObjectRepository dataObjectRepository, IContextItemFactory contextItemFactory, IDeviceInfoProvider deviceInfoProvider, IImageProviders imageProviders, IFavorizingHandler favorizingHandler, ISmartSearcher smartSearcher, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager) : base(mainThreadDispatcher, coreDataObjectFactory, captionFieldHandler, descriptionFieldHandler, iconFieldHandler, delayedExecutorFactory, deviceInfoProvider, imageProviders, favorizingHandler, smartSearcher, radialMenuViewModelFactory, windowManager)
        {
            _dataObjectRepository = dataObjectRepository;
            _contextItemFactory = contextItemFactory;
        }

        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IContextItemFactory _contextItemFactory;
        #endregion

        #region Methods

        /// <summary>
        /// PageIndexToLoad comes from the base class and picks which PAGE_SIZE-sized slice of
        /// results the searcher returns.
        /// </summary>
        protected override async Task<LorleRix.DomainEntity.SmartSearchResult> Search(CancellationToken cancellationToken)
        {
            return await SmartSearcher.ExecuteSearch(SearchTerm, PageIndexToLoad, PAGE_SIZE, cancellationToken);
        }

        protected override async Task OnDataObjectSelectedAsync(MassDataListItemViewModel item)
        {
            // The load-and-navigate steps and the error dialog all run inside the base class's
            // progress wrapper.
            await ExecuteWithProgressAsync(async () =>
            {
                try
                {
                    // The list row holds only the type and GGUID, so the full record is read again
                    // from the repository before navigation.
                    var dataObject = await _dataObjectRepository.GetAsync(item.Object.ObjectType, item.Object.GGUID);
                    var dataObjectItem = _contextItemFactory.CreateDataObjectContextItem(dataObject);
                    OwnerForm.Navigate(new IntentProperty("smartdesign.base.OpenRecord"), dataObjectItem);
                }
                catch
                {
                    // The catch has no filter, so a failure in fetching, wrapping or navigating
                    // ends here.
                    await WindowManager.ShowDialogAsync(Strings.DialogHintTitle, Strings.ErrorMessageDataCanNotBeLoaded);
                }
            });
        }
        #endregion
    }
}
