/*
 * Lets the user choose which object types a mass-data context item shows, and shows a filter icon
 * that reflects whether a type filter is set. CanExecute decides whether the command is available.
 * For dossiers on servers without CollectionDossierSupportsTypeFiltering, it also subscribes to
 * SectionChanged so availability can be re-evaluated. ExecuteAsync opens an
 * ObjectTypeSelectorViewModel in a popup. The popup's OK action passes through
 * ApplySelectorFilterItems to ApplyFilter, which changes the filter on the context item, forces a
 * reload and raises CustomContentChanged so the icon is queried again. Unload removes the
 * subscription taken in CanExecute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ObjectTypeSelector;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("dorvalin.internal.ShowDossierFilter")]
    public class ShowDossierFilterSelectorCommandHandler : CommandHandler, ICommandHandlerWithCustomContent
    {
        private readonly IWindowManager _windowManager;
        private readonly IImageProviders _imageProviders;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IServerFeatureSet _serverFeatureSet;

        public ShowDossierFilterSelectorCommandHandler(IWindowManager windowManager, IImageProviders imageProviders, IPopupViewModelFactory popupViewModelFactory, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IServerFeatureSet serverFeatureSet)
        {
            _windowManager = windowManager;
            _imageProviders = imageProviders;
            _popupViewModelFactory = popupViewModelFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _serverFeatureSet = serverFeatureSet;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // Context items that are not dossiers can always be filtered. Dossiers can be filtered
            // whenever the server supports type filtering on collection dossiers; otherwise they
            // can be filtered only when they are not collection dossiers.
            if (!ExecutionContext.TryGetSourceObject<IMassDataContextItemWithObjectTypeFilter>(out var massDataContextItem))
            {
                return CommandCanExecuteState.NotExecutable;
            }
            
            if (!(massDataContextItem is DossierMassDataContextItem dossierMassDataContextItem))
            {
                return CommandCanExecuteState.Executable;
            }

            if (_serverFeatureSet.CollectionDossierSupportsTypeFiltering.IsAvailable)
            {
                return CommandCanExecuteState.Executable;
            }
            
            // The reference is kept so that Unload can detach the handler. The flag stops
            // CanExecute, which may run many times, from attaching OnSectionChanged more than
            // once.
            _dossierMassDataContextItem = dossierMassDataContextItem;

            if (!_dossierTypeEventSubscribed)
            {
                _dossierMassDataContextItem.SectionChanged += OnSectionChanged;
                _dossierTypeEventSubscribed = true;
            }
            
            if (!_dossierMassDataContextItem.IsCollectionDossier)
            {
                return CommandCanExecuteState.Executable;
            }

            return CommandCanExecuteState.NotExecutable;
        }

        /// <summary>
        /// Every section change raises CanExecuteChanged, so CanExecute can be evaluated again
        /// against the current IsCollectionDossier value.
        /// </summary>
        private void OnSectionChanged(object sender, EventArgs eventArgs)
        {
            OnCanExecuteChanged();
        }

        /// <summary>
        /// Success is returned even when ShowFilterSelector returns early because there is no
        /// context item. The filter itself changes only later, in the OK button's action.
        /// </summary>
        public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            ShowFilterSelector();
            return Task.FromResult(CommandResult.Success);
        }
        
        private void ShowFilterSelector()
        {
            if (!ExecutionContext.TryGetSourceObject<IMassDataContextItemWithObjectTypeFilter>(out var massDataContextItem))
            {
                return;
            }

            var popupTitle = Strings.DossierFilterPopupTitle;
            var selector = new ObjectTypeSelectorViewModel(_objectTypeDefinitionRepository, _imageProviders)
            {
                ToggleAllVisible = true
            };

            // Example: with available types A, B and C and a valid filter of B, only B starts
            // checked. With no valid filter, all three start checked.
            foreach (var objectType in massDataContextItem.AvailableFilterObjectTypes)
            {
                // Default: Match selection if no selection is set (which equals to all objects types in collection)
                var filterActive = !massDataContextItem.ObjectTypeFilterValid || massDataContextItem.FilteredObjectTypes.Contains(objectType);
                selector.AddObjectType(objectType, filterActive);
            }
            
            selector.Sort(null);
            
            // The action reads selector.Items when OK is pressed, so it applies the final state of
            // the checkboxes. CloseAfterAction closes the popup once the filter has been applied;
            // the separate close button carries no filter action here.
            var okButton = new DialogPopupActionButton(Strings.DialogOkButtonText, DialogPopupButtonType.Positive, () =>
            {
                ApplySelectorFilterItems(selector.Items.ToArray());
            }, PopupClosingStrategy.CloseAfterAction);
            
            var popupViewModel = _popupViewModelFactory.CreateFromWidget(selector, null, popupTitle, new DialogPopupButton[]
            {
                okButton,
                new DialogPopupCloseButton()
            });
            
            _windowManager.ShowPopup(popupViewModel);
        }

        /// <summary>
        /// Example: with A, B and C all checked, the filter is cleared; with A and C checked, a
        /// filter of A and C is set. With no items at all, All returns true and the filter is
        /// cleared. With items but none checked, an empty sequence is set as the filter. The types
        /// sequence is a deferred LINQ query over the array and is enumerated by
        /// SetObjectTypeFilter.
        /// </summary>
        private void ApplySelectorFilterItems(ICollection<ObjectTypeSelectorItemViewModel> filterItemViewModels)
        {
            if (filterItemViewModels.All(filterItem => filterItem.Selected))
            {
                // all types are selected, remove filter (which equals to all types of the collection)
                ApplyFilter(null);
            }
            else
            {
                var types = filterItemViewModels.Where(filterItem => filterItem.Selected).Select(filterItem => filterItem.ObjectType);
                ApplyFilter(types);
            }
        }

        private void ApplyFilter(IEnumerable<ObjectType> selectedObjectTypes)
        {
            // The context item is looked up again because this code runs from the popup callback,
            // not inside ExecuteAsync. Without a source object, nothing changes and no icon
            // notification is sent.
            if (!ExecutionContext.TryGetSourceObject<IMassDataContextItemWithObjectTypeFilter>(out var massDataContextItem))
            {
                return;
            }

            if (selectedObjectTypes is null)
            {
                massDataContextItem.ClearObjectTypeFilter();
            }
            else
            {
                massDataContextItem.SetObjectTypeFilter(selectedObjectTypes);
            }

            // If the currently loaded data is consistent with the currently applied filter, the context item does not refresh.
            // We force it to do so here..
            massDataContextItem.Reset();

            // Loading is started without being awaited, so the icon notification below is raised
            // before the reload has finished.
            massDataContextItem.LoadAsync().Forget();
            
            NotifyFilterIconChange();
        }

        /// <summary>
        /// Resetting the flag and dropping the reference lets a later CanExecute call subscribe
        /// again to whichever dossier is current.
        /// </summary>
        public override void Unload()
        {
            if (!(_dossierMassDataContextItem is null))
            {
                _dossierMassDataContextItem.SectionChanged -= OnSectionChanged;
                _dossierTypeEventSubscribed = false;

                _dossierMassDataContextItem = null;
            }
            
            base.Unload();
        }

        public bool HasCustomLabel => false;
        public string CustomLabel => string.Empty;

        public bool HasCustomIcon => true;
        /// <summary>
        /// The icon is re-read on every access. After CustomContentChanged it shows ICONID_FILTERED
        /// while ObjectTypeFilterValid is true, and ICONID_UNFILTERED otherwise, including when no
        /// context item is found.
        /// </summary>
        public CrossIcon CustomIcon => GetFilterIcon();

        public event EventHandler CustomContentChanged;

        private CrossIcon GetFilterIcon()
        {
            var iconId = GetContextItemHasFilterSet() ? ICONID_FILTERED : ICONID_UNFILTERED;
            return CrossCraftyCommandIcons.GetMobileInternalIcon(iconId);
        }

        private bool GetContextItemHasFilterSet()
        {
            if (!ExecutionContext.TryGetSourceObject<IMassDataContextItemWithObjectTypeFilter>(out var massDataContextItem))
            {
                return false;
            }

            return massDataContextItem.ObjectTypeFilterValid;
        }

        private void NotifyFilterIconChange()
        {
            CustomContentChanged?.Invoke(this, EventArgs.Empty);
        }
        
        private const string ICONID_UNFILTERED = "filter";
        private const string ICONID_FILTERED = "filter-active";
        
        /// <summary>
        /// Set only on the CanExecute path for dossiers without server-side type filtering, and
        /// cleared in Unload.
        /// </summary>
        private DossierMassDataContextItem _dossierMassDataContextItem;
        private bool _dossierTypeEventSubscribed;
    }
}
