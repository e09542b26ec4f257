/*
 * Specializes the shared smart-search list so that results can be limited to certain object types
 * and a tapped item is reported through an event rather than handled here. Setting
 * ObjectTypeFilter snapshots the given sequence into an array and, if a search term is already
 * entered, reruns the search through the base command. Search then chooses the filtered or
 * unfiltered searcher call depending on that array, using the term, page index and page size held
 * by the base class. The form content subscribes to ItemSelected to close its popup with the
 * chosen item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using VelreRa.Util;

using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch
{
    public class SmartSearchFieldListViewModel : SmartSearchViewModelBase<IBaseWidgetDefinition>
    {
        /// <summary>
        /// A null or empty array means no type restriction.
        /// </summary>
        private ObjectTypeName[] _objectTypeFilter;

        public IEnumerable<ObjectTypeName> ObjectTypeFilter
        {
            get => _objectTypeFilter;
            set
            {
                // ToArray evaluates the incoming sequence once, so a deferred query such as the
                // one SmartSearchFieldViewModel passes is not re-run on each search; a null value
                // stays null.
                _objectTypeFilter = value?.ToArray();
                // Runs on every assignment, even when the same types are set again.
                OnObjectTypeFilterChanged();
            } 
        }

        public event EventHandler<MassDataListItemViewModel> ItemSelected;

        public SmartSearchFieldListViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            ICoreDataObjectFactory coreDataObjectFactory,
            SmartSearchCaptionFieldHandler captionFieldHandler,
            SmartSearchDescriptionFieldHandler descriptionFieldHandler,
            SmartSearchIconFieldHandler iconFieldHandler,
            IDelayedExecutorFactory delayedExecutorFactory,
            IDeviceInfoProvider deviceInfoProvider,
            IImageProviders imageProviders,
            IFavorizingHandler favorizingHandler,
            ISmartSearcher smartSearcher,
            IRadialMenuViewModelFactory radialMenuViewModelFactory, 
            IWindowManager windowManager)
            : base(
                mainThreadDispatcher: mainThreadDispatcher,
                coreDataObjectFactory: coreDataObjectFactory,
                captionFieldHandler: captionFieldHandler,
                descriptionFieldHandler: descriptionFieldHandler,
                iconFieldHandler: iconFieldHandler,
                delayedExecutorFactory: delayedExecutorFactory,
                deviceInfoProvider: deviceInfoProvider,
                imageProviders: imageProviders,
                favorizingHandler: favorizingHandler,
                smartSearcher: smartSearcher,
                radialMenuViewModelFactory: radialMenuViewModelFactory,
                windowManager: windowManager)
        {
        }

        private void OnObjectTypeFilterChanged()
        {
            // Without a term there are no results to refresh, so setting the filter only records
            // it for the next search.
            if (!String.IsNullOrEmpty(SearchTerm))
            {
                ExecuteSearchCommand.Execute(null);
            }
        }

        protected override async Task<SmartSearchResult> Search(CancellationToken cancellationToken)
        {
            // An empty filter falls through to the unfiltered call, so an empty type list searches
            // all types instead of none.
            if (_objectTypeFilter != null && _objectTypeFilter.Any())
            {
                return await SmartSearcher.ExecuteSearch(
                    searchTerm: SearchTerm,
                    pageIndex: PageIndexToLoad,
                    pageSize: PAGE_SIZE,
                    filter: _objectTypeFilter,
                    cancellationToken: cancellationToken);
            }

            return await SmartSearcher.ExecuteSearch(
                searchTerm: SearchTerm,
                pageIndex: PageIndexToLoad,
                pageSize: PAGE_SIZE,
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Selection only raises ItemSelected and completes at once; with no subscriber a tap has
        /// no effect.
        /// </summary>
        protected override Task OnDataObjectSelectedAsync(MassDataListItemViewModel item)
        {
            ItemSelected?.Invoke(this, item);
            return Task.CompletedTask;
        }
    }
}
