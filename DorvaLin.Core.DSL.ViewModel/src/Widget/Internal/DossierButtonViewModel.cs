/*
 * Drives a form button for dossiers. Its caption follows the active dossier type, it is visible
 * only while the form shows no dossier column at the current display class, and a click navigates
 * to the definition's intent with the form's dossier mass data. Initialize sets the visibility and
 * a first caption. ApplyContext reads the primary data object when the collection dossier feature
 * is available, and OnShownAgain re-reads the type for address objects. The DossierType setter is
 * the only path in this class that refreshes Caption.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.DSL.ViewModel.Layout;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal
{
    public class DossierButtonViewModel : WidgetViewModel<IDossierButtonDefinition>
    {
        #region Members

        private readonly IFeatureSet _featureSet;
        private readonly IWindowManager _windowManager;
        private readonly IApplicationStates _applicationStates;
        /// <summary>
        /// The primary context item is kept so the dossier type can be computed again when the
        /// widget reappears. It stays null if the context had no primary item of this type.
        /// </summary>
        private DataObjectContextItem _contextItem;

        private string _caption = string.Empty;

        private DossierType _dossierType;

        #endregion

        #region Properties

        public ICommand ButtonClickedCommand
        {
            // A new command instance is returned on every read.
            get { return new SimpleCommand(ButtonClicked); }
        }

        public DossierType DossierType
        {
            get { return _dossierType; }
            // Setting the type always recomputes Caption, even when the value is unchanged.
            set
            {
                _dossierType = value;
                UpdateCaption();
            }
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                OnPropertyChanged("Caption");
            }
        }

        #endregion

        #region Constructor

        public DossierButtonViewModel(IFeatureSet featureSet, IWindowManager windowManager,
            IApplicationStates applicationStates)
        {
            _featureSet = featureSet;
            _windowManager = windowManager;
            _applicationStates = applicationStates;
        }

        #endregion

        #region Initializer

        public override void Initialize()
        {
            base.Initialize();

            var displayClass = _windowManager.CurrentDisplayClass;
            UpdateVisibility(displayClass);

            // Before ApplyContext sets a type, this caption comes from the default DossierType
            // value.
            UpdateCaption();
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // Without the collection dossier feature the context item is never stored, so the type
            // keeps its default and OnShownAgain has nothing to refresh.
            if (_featureSet.CollectionDossier.IsAvailable)
            {
                InitializeDossierType(context);
            }
        }

        private void InitializeDossierType(IContext context)
        {
            // If reading the primary item throws InvalidContextItemException, the method returns
            // and the dossier type is not recomputed. A primary item of another type becomes null
            // through the cast.
            try
            {
                _contextItem = context.Primary as DataObjectContextItem;
            }
            catch (InvalidContextItemException)
            {
                return;
            }

            SetDossierType();
        }

        #endregion

        #region Setter

        private void UpdateCaption()
        {
            Caption = DossierType.GetCaption();
        }

        #endregion

        #region Functionality

        public override void OnDisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass)
        {
            base.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
            UpdateVisibility(newDisplayClass);
        }

        private void UpdateVisibility(DisplayClass displayClass)
        {
            Visibility = GetButtonVisibility(displayClass);
        }

        /// <summary>
        /// The button is visible exactly when OwnerForm reports no dossier column for the column
        /// count this display class allows, so the button and the column are never both shown.
        /// </summary>
        private bool GetButtonVisibility(DisplayClass displayClass)
        {
            var allowedColumnCount = displayClass.GetAllowedColumnCount();
            return !OwnerForm.IsDossierColumnVisible(allowedColumnCount);
        }

        private void ButtonClicked()
        {
            var massDataContextItem = OwnerForm.Context.GetContextItemOfType<DossierMassDataContextItem>();
            // Without a dossier mass data item in the form context, the click does nothing.
            if (massDataContextItem == null)
            {
                return;
            }

            // The mass data item's object selection is reset before the item is handed to the
            // navigation.
            massDataContextItem.ResetDataObjectSelection();
            OwnerForm?.Navigate(Definition.Intent, massDataContextItem);
        }

        private void SetDossierType()
        {
            DossierType = (_contextItem?.DataObject).GetActiveDossierType(_applicationStates);
        }

        #endregion

        #region Event Handling

        public override void OnShownAgain()
        {
            base.OnShownAgain();

            // Only address objects get their dossier type read again on reappearing. With no
            // context item, the null name differs from "ADDRESS" and the method returns.
            if ((string)_contextItem?.ObjectType.Name != "ADDRESS")
            {
                return;
            }

            SetDossierType();
        }

        #endregion
    }
}
