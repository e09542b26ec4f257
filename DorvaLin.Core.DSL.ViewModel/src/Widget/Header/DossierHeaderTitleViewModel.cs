/*
 * Shows a dossier header title and lets the user switch the dossier type through a popup. This
 * happens only when the collection-dossier feature is on and the primary context item is an
 * ADDRESS mass-data item. ApplyContext loads the source object, reads its default and active
 * types, and assigns DossierType. Each assignment rewrites the caption, pushes the type and
 * caption into the shared context item, and may store the type in application state, split by
 * company or contact person. A tap opens a command list whose items assign DossierType, so every
 * choice runs the same update chain.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget.Command;
using LorleRix.Backend.Interface.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public partial class DossierHeaderTitleViewModel : TitleViewModel
    {
        private readonly IFeatureSet _featureSet;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IWindowManager _windowManager;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IApplicationStates _applicationStates;

        /// <summary>
        /// Null until InitializeDossierType finds a matching primary item; the update methods skip
        /// writing to it while it is null.
        /// </summary>
        private DossierMassDataContextItem _contextItem;
        private bool _isCompany;
        private DossierType _defaultDossierType;
        private DossierType _dossierType;
        /// <summary>
        /// Every assignment, even of the same value, updates the caption, then the context item,
        /// then the stored setting, in that order.
        /// </summary>
        private DossierType DossierType
        {
            get { return _dossierType; }
            set
            {
                _dossierType = value;

                UpdateCaption();
                UpdateContextItem();
                UpdateSetting();
            }
        }

        public override bool RightIconVisible => CollectionDossierAvailable;

        private bool _collectionDossierAvailable;
        /// <summary>
        /// Backs RightIconVisible through the override above, so the change is announced under that
        /// name; it also gates the popup and the stored setting.
        /// </summary>
        internal bool CollectionDossierAvailable
        {
            get { return _collectionDossierAvailable; }
            set
            {
                _collectionDossierAvailable = value;
                OnPropertyChanged(nameof(RightIconVisible));
            }
        }

        public DossierHeaderTitleViewModel(IFeatureSet featureSet, IServerFeatureSet serverFeatureSet, IWindowManager windowManager, IPopupViewModelFactory popupViewModelFactory, IApplicationStates applicationStates)
        {
            _featureSet = featureSet;
            _serverFeatureSet = serverFeatureSet;
            _windowManager = windowManager;
            _popupViewModelFactory = popupViewModelFactory;
            _applicationStates = applicationStates;

            TapCommand = new SimpleCommand(OpenDossierSelectorDialog);
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // Without the feature, the title keeps what the base context logic set, and the
            // selector stays unavailable.
            if (_featureSet.CollectionDossier.IsAvailable)
                await InitializeDossierType(context);
        }

        private async Task InitializeDossierType(IContext context)
        {
            try
            {
                // Reading Primary can throw InvalidContextItemException, which ends initialization
                // quietly; a primary of another type becomes null through the as cast.
                _contextItem = context.Primary as DossierMassDataContextItem;
            }
            catch (InvalidContextItemException)
            {
                return;
            }

            // A null item yields null, which differs from "ADDRESS", so both a missing item and
            // any other object type stop here.
            if ((string)_contextItem?.ObjectTypeName != "ADDRESS")
                return;

            // Blanked before the await, so no stale caption shows while the source object loads.
            Caption = string.Empty;

            var coreDataObject = await _contextItem.GetSourceAsync();
            
            _defaultDossierType = coreDataObject.GetDefaultDossierType();
            var activeDossierType = coreDataObject.GetActiveDossierType(_applicationStates);
            
            _isCompany = coreDataObject.IsCompany();

            // Set before DossierType so that UpdateSetting in the setter sees it; an active type
            // of None hides the right icon and blocks the popup and the stored setting.
            CollectionDossierAvailable = activeDossierType != DossierType.None;
            DossierType = activeDossierType;
        }

        private void UpdateContextItem()
        {
            if (_contextItem != null)
                _contextItem.DossierType = DossierType.GetDataType();
        }

        private void UpdateCaption()
        {
            Caption = DossierType.GetCaption();

            if (_contextItem != null)
                _contextItem.Caption = Caption;
        }

        private void UpdateSetting()
        {
            // Nothing is stored unless the selector is available and the remember feature is on;
            // the company flag picks which of the two application-state slots gets the type.
            if (!CollectionDossierAvailable || !_featureSet.RememberCollectionDossierType.IsAvailable)
                return;

            if (_isCompany)
            {
                _applicationStates.CompanyDossierType.Value = DossierType;
            }
            else
            {
                _applicationStates.ContactPersonDossierType.Value = DossierType;
            }
        }

        private void OpenDossierSelectorDialog()
        {
            if (!CollectionDossierAvailable)
                return;
        
            var popup = GetCommandListPopup();

            _windowManager.ShowPopup(popup);
        }

        private PopupViewModel GetCommandListPopup()
        {
            var commandListViewModel = CreateCommandList(GetCommandItems());

            return CreatePopup(commandListViewModel);
        }

        /// <summary>
        /// Always lists the default type and Selected, plus CorporateGroup when the server offers
        /// it. Captions are read when the list is built, but each command reads its target only
        /// when it runs.
        /// </summary>
        internal List<ICommandItem> GetCommandItems()
        {
            var commands = new List<ICommandItem>
            {
                new CollectionDossierCommandItem
                {
                    Caption = _defaultDossierType.GetCaption(),
                    ExecuteCommand =
                        new SimpleCommand(() => DossierType = _defaultDossierType)
                },
                new CollectionDossierCommandItem
                {
                    Caption = DossierType.Selected.GetCaption(),
                    ExecuteCommand =
                        new SimpleCommand(() => DossierType = DossierType.Selected)
                }
            };

            if (_serverFeatureSet.CorporateGroupDossier.IsAvailable)
            {
                commands.Add(new CollectionDossierCommandItem()
                {
                    Caption = DossierType.CorporateGroup.GetCaption(),
                    ExecuteCommand =
                        new SimpleCommand(() => DossierType = DossierType.CorporateGroup)
                });
            }

            return commands;
        }

        /// <summary>
        /// Minimal command item: enabled, visible and unstyled, with Description, Icon and
        /// RightIcon left null.
        /// </summary>
        private sealed class CollectionDossierCommandItem : ICommandItem
        {
            public string Caption { get; set; }
            public string Description { get; }
            public ICrossImage Icon { get; }
            public string RightIcon { get; }
            public DSL.Model.Widget.Definition.Abstract.ButtonStyle Style => DSL.Model.Widget.Definition.Abstract.ButtonStyle.NONE;
            public bool Enabled => true;
            public bool Visibility => true;
            public ICommand ExecuteCommand { get; set; }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        private static CommandListViewModel CreateCommandList(IEnumerable<ICommandItem> commands)
        {
            var commandListViewModel = new CommandListViewModel(commands);

            return commandListViewModel;
        }

        private PopupViewModel CreatePopup(CommandListViewModel commandListViewModel)
        {
            // The popup is titled with the current Caption and has only a close button.
            return _popupViewModelFactory.CreateFromWidget(commandListViewModel, null, Caption,
                new DialogPopupButton[] { new DialogPopupCloseButton() });
        }
    }
}
