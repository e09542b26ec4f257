/*
 * Shows a field for choosing the quality at which an image document is saved, and reflects the
 * choice in its caption, sublabel and warning state. ApplyContext has to run first. It finds the
 * saving data object in the context and hides the field unless that object's stream provider is a
 * file stream provider. It then wraps the provider in an ImageStreamProvider and seeds the value
 * from the user's default quality setting. The chosen quality is kept on that ImageStreamProvider,
 * and Value reads and writes it there. A tap opens a popup holding an
 * ImageQualitySelectorViewModel, which writes its pick back through Value, while _popIsUpOpen
 * stops a second popup from opening while one is shown.
 */
using System.Threading.Tasks;
using VelreRa.Data;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Value;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Data.Stream;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ImageQuality
{
    public class ImageQualityFieldViewModel : WidgetViewModel
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly IImageManipulationService _imageManipulationService;
        private readonly ISettings _settings;
        private readonly IImageProviders _imageProviders;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private IContext _context;
        private bool _popIsUpOpen;
        protected internal ImageQualitySelectorViewModel SelectorViewModel;

        /// <summary>
        /// Looked up again on each access from the context stored by ApplyContext; null when the
        /// context has no primary item carrying a data object.
        /// </summary>
        private ICoreDataObject CoreDataObject => _context.TryGetPrimary<IContextItemWithDataObject>(out var dataObject) ? dataObject.DataObject : null;
        private SavingDataObject SavingDataObject => CoreDataObject?.WrappedDataObject as SavingDataObject;
        /// <summary>
        /// This hard cast relies on ApplyContext having already replaced the stream provider with
        /// an ImageStreamProvider; it yields null only when SavingDataObject is null.
        /// </summary>
        private ImageStreamProvider ImageStreamProvider => (ImageStreamProvider)SavingDataObject?.StreamProvider;

        public override bool Visibility { get; set; } = true;

        public ImageQualityFieldViewModel(IPopupViewModelFactory popupViewModelFactory,
                                          IWindowManager windowManager,
                                          IImageManipulationService imageManipulationService,
                                          ISettings settings,
                                          IImageProviders imageProviders,
                                          IDeviceInfoProvider deviceInfoProvider)
        {
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
            _imageManipulationService = imageManipulationService;
            _settings = settings;
            _imageProviders = imageProviders;
            _deviceInfoProvider = deviceInfoProvider;
        }

        public override async Task ApplyContext(IContext context)
        {
            _context = context;

            // Each of these three checks hides the field and returns before the base ApplyContext
            // runs, so an object that is not a file-backed saving object leaves the widget
            // invisible and unbound.
            if (CoreDataObject == null)
            {
                Visibility = false;
                return;
            }
            var savingDataObject = CoreDataObject.WrappedDataObject as SavingDataObject;
            if (savingDataObject == null)
            {
                Visibility = false;
                return;
            }
            if (!(savingDataObject.StreamProvider is IFileStreamProvider))
            {
                Visibility = false;
                return;
            }
            await base.ApplyContext(_context);
            // The wrap must come before Value is assigned, because the Value setter writes through
            // ImageStreamProvider, which casts this new provider.
            savingDataObject.StreamProvider = new ImageStreamProvider((IFileStreamProvider)savingDataObject.StreamProvider, _imageManipulationService);
            // Assigning Value also rewrites the file type field, sets the default or warning state
            // and raises notifications, so the initial look matches the user's default quality.
            Value = ImageQualityValue.Get(DefaultValue);

            // The file type read here is the one the Value setter just wrote, and the size is
            // measured after the default quality was applied; together they form "<type>, <size>"
            // with the size formatted in the device culture.
            var savedFileType = SavingDataObject.GetField<string>(FieldNames.Document.FileType);
            var savedFileSize = FileUtils.FormatFileSize(await ImageStreamProvider.GetSizeAsync(), _deviceInfoProvider.FormatCulture);
            ImageDescription = $"{savedFileType}, {savedFileSize}";
            ImageCaption = $"\"{SavingDataObject.GetField<string>(FieldNames.Keyword)}\"";
            ImageIcon = _imageProviders.GetIconImage(CoreDataObject.GenerateSummary().Icon, IconImageOptions.Default);
            // Created only after Value is set, since the selector's SelectedItem reads Value back
            // from this field.
            SelectorViewModel = new ImageQualitySelectorViewModel(this);

            // Raised again because the caption, description and icon were set after the Value
            // setter's own notification.
            NotifyPropertyChanges();
        }

        public System.Windows.Input.ICommand OnClickCommand => new SimpleCommand(OpenSelector);

        public string Title => Strings.ImageQualitySelectorLabel;

        public string StringValue => Value.Caption;

        public string SublabelText => Value.SubLabel;

        /// <summary>
        /// Original has no sublabel, so choosing it hides the sublabel entirely.
        /// </summary>
        public bool IsSublabelVisible => SublabelText != null;
        public FieldState FieldState { get; private set; }
        public Color SublabelTextColor { get; private set; }
        public string SublabelIcon { get; private set; }
        public string ImageCaption { get; private set; }
        public string ImageDescription { get; private set; }
        public ICrossImage ImageIcon { get; private set; }

        public virtual ImageQualityValue Value
        {
            get
            {
                // Without a saving data object a fresh value is built from the user's default;
                // otherwise the stream provider holds the current quality.
                if (SavingDataObject == null)
                {
                    return ImageQualityValue.Get(DefaultValue);
                }
                return ImageStreamProvider.ImageQualityValue;
            }

            set
            {
                // Clearing the flag here lets the popup open again once a pick is made, even
                // before its OnClosed fires. The quality is stored on the provider before
                // SetProperFileType reads the provider's Extension.
                _popIsUpOpen = false;
                ImageStreamProvider.ImageQualityValue = value;
                SetProperFileType();
                SetValeDependentProperties(value);
                NotifyPropertyChanges();
            }
        }

        private void SetProperFileType()
        {
            // Stored upper-cased, so an extension "jpg" becomes "JPG".
            SavingDataObject.SetField(FieldNames.Document.FileType, ImageStreamProvider.Extension.ToUpperInvariant());
        }

        private void SetValeDependentProperties(ImageQualityValue newValue)
        {
            // Original is the only quality shown in the default state; Medium and Small both
            // switch the field to the warning colour and icon.
            if (newValue.ImageQualityType == ImageQualityType.Original)
            {
                SetToDefaultState();
                return;
            }
            SetToWarningState();
        }

        private void SetToDefaultState()
        {
            FieldState = FieldState.Default;
            SublabelTextColor = Colors.FieldWidgetCaption;
            SublabelIcon = null;
        }

        private void SetToWarningState()
        {
            FieldState = FieldState.Warning;
            SublabelTextColor = Colors.WarningIndicatorColor;
            SublabelIcon = "sublabel_warning_icon";
        }

        /// <summary>
        /// Raises every bound property in one pass, since all of them derive from Value or are set
        /// alongside it.
        /// </summary>
        private void NotifyPropertyChanges()
        {
            OnPropertyChanged(nameof(Value));
            OnPropertyChanged(nameof(StringValue));
            OnPropertyChanged(nameof(FieldState));
            OnPropertyChanged(nameof(SublabelText));
            OnPropertyChanged(nameof(SublabelTextColor));
            OnPropertyChanged(nameof(IsSublabelVisible));
            OnPropertyChanged(nameof(SublabelIcon));
            OnPropertyChanged(nameof(ImageCaption));
            OnPropertyChanged(nameof(ImageDescription));
            OnPropertyChanged(nameof(ImageIcon));
        }

        /// <summary>
        /// Read from settings on each access, so a changed default takes effect the next time it is
        /// consulted.
        /// </summary>
        private ImageQualityType DefaultValue => _settings.UserSetDefaultImageQuality.Value;

        private void OpenSelector()
        {
            // Ignores taps while a popup is already open; the flag is reset when the popup closes
            // or when a value is picked.
            if (_popIsUpOpen)
            {
                return;
            }

            _popIsUpOpen = true;
            var popupViewModel = _popupViewModelFactory.CreateFromWidget(SelectorViewModel,
                                                                         contentWidgetDefinition: null,
                                                                         title: Title,
                                                                         buttons: new DialogPopupButton[] { new DialogPopupCloseButton() });
            // OnClosed resets the flag however the popup ends, including through its close button.
            popupViewModel.OnClosed += OnSelectorCanceled;
            _windowManager.ShowPopup(popupViewModel);
        }

        private void OnSelectorCanceled(PopupViewModel popupviewmodel)
        {
            _popIsUpOpen = false;
        }
    }
}
