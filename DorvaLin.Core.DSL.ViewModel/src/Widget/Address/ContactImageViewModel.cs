/*
 * Shows and edits the picture attached to an address record inside a form widget. ApplyContext
 * takes the record from the context, re-evaluates the widget's visibility and starts
 * SetImageAsync. For a new record, SetImageAsync builds the image from a pending stream on the
 * saving wrapper; for an existing record it uses the address image provider. In both cases a
 * person or company placeholder resource serves as the fallback. Choosing a photo resizes it into
 * a temporary JPEG and stores it as the wrapper's stream provider, while deleting swaps in a
 * delete provider or clears the pending one. The delete button appears only once the view reports
 * that a non-placeholder item has loaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Data;
using VelreRa.Extensions;
using VelreRa.Storage;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.ViewModel.Data.Stream;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Files;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Address
{
    public class ContactImageViewModel : WidgetViewModel<IContactImageDefinition>
    {
        private readonly ICrossFilePicker _filePicker;
        private readonly IImageManipulationService _imageManipulationService;
        private readonly IImageProviders _imageProviders;
        private readonly IStorageItemRepository _storageItemRepository;

        public string Caption => Definition?.Caption ?? string.Empty;

        /// <summary>
        /// A null definition or an empty caption yields false, so no empty caption row is shown.
        /// </summary>
        public bool ShowCaption => Definition?.ShowCaption == true && !string.IsNullOrEmpty(Caption);

        private ICrossImage _addressImage = CrossImage.Empty;

        private ICoreDataObject _coreDataObject;

        private SavingDataObject _savingDataObject;

        public ICrossImage AddressImage
        {
            get => _addressImage;
            set
            {
                // DeleteButtonVisible is raised here as well, although its value only changes when
                // OnImageLoaded sets _hasNonPlaceholderImage.
                _addressImage = value;
                OnPropertyChanged(nameof(AddressImage));
                OnPropertyChanged(nameof(DeleteButtonVisible));
            }
        }

        /// <summary>
        /// Assigning through this setter starts ChangeContactImageAsync without awaiting it. That
        /// method reads _pickedPhoto, so the field must be set first. Writing the field directly,
        /// as DeletePhoto does, triggers nothing.
        /// </summary>
        private FilePickerResult PickedPhoto
        {
            set
            {
                _pickedPhoto = value;
                ChangeContactImageAsync().Forget();
            }
            get => _pickedPhoto;
        }

        private FilePickerResult _pickedPhoto;

        /// <summary>
        /// Set only by OnImageLoaded, from which item of AddressImage the view reports as loaded.
        /// </summary>
        private bool _hasNonPlaceholderImage;

        private IConditionToken _visibilityConditionToken;

        public bool DeleteButtonVisible => _hasNonPlaceholderImage;

        /// <summary>
        /// Each read of these properties creates a new command instance.
        /// </summary>
        public ICommand ChangeContactImageCommand => new AsyncCommand(ChoosePhotoAsync);

        public ICommand DeleteContactImageCommand => new SimpleCommand(DeletePhoto);

        public ICommand<CrossImageItem> ImageLoadedCommand => new SimpleCommand<CrossImageItem>(OnImageLoaded);

        public ICrossImage ChangeIcon { get; } = CrossImage.FromResource("command_edit");

        public ICrossImage DeleteIcon { get; } = CrossImage.FromResource("command_delete");

        public ContactImageViewModel(IFeatureSet featureSet, ICrossFilePicker filePicker,
            IImageManipulationService imageManipulationService, IImageProviders imageProviders,
            IStorageItemRepository storageItemRepository)
        {
            _featureSet = featureSet;
            _filePicker = filePicker;
            _imageManipulationService = imageManipulationService;
            _imageProviders = imageProviders;
            _storageItemRepository = storageItemRepository;
        }

        private readonly IFeatureSet _featureSet;

        public override void Initialize()
        {
            base.Initialize();

            // The condition reads _coreDataObject, which stays null until ApplyContext runs, so
            // the widget is hidden until then. ApplyContext re-evaluates the token once the record
            // is known.
            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(() =>
                _featureSet.UploadContactImageFeature.IsAvailable &&
                Mode == FormState.Edit &&
                _coreDataObject != null &&
                _coreDataObject.ObjectTypeName == ObjectTypeNames.Address,
                false);
        }

        public override async Task ApplyContext(DorvaLin.Core.Framework.Context.IContext context)
        {
            await base.ApplyContext(context);

            if (context.TryGetPrimary<IContextItemWithDataObject>(out var contextItem))
            {
                _coreDataObject = contextItem?.DataObject;
                // This stays null when the wrapped object is not a SavingDataObject.
                _savingDataObject = _coreDataObject?.WrappedDataObject as SavingDataObject;

                _visibilityConditionToken?.Reevaluate();

                // The image loads in the background under the form's progress tracker, while
                // ApplyContext returns without waiting for it.
                SetImageAsync().Forget();
            }
        }

        private async Task SetImageAsync()
        {
            await OwnerForm.ProgressTracker.ExecuteAsync(async () =>
            {
                var fallbackResource = GetDefaultImageResourceName();

                // A new record has no stored image yet, so any picture can only come from the
                // unsaved stream provider. An existing record is looked up by its GGUID.
                var crossImage = _coreDataObject.IsNew
                    ? await GetAddressImageForNewRecord(fallbackResource)
                    : GetAddressImageForExistingRecord(fallbackResource);

                AddressImage = crossImage;
            });
        }

        private string GetDefaultImageResourceName()
        {
            // Anything other than a company address, including a missing record, gets the person
            // icon.
            return _coreDataObject == null || AddressUtil.GetAddressType(_coreDataObject) != AddressUtil.AddressType.Company
                ? "businesscard_icon_address_person"
                : "businesscard_icon_address_company";
        }

        private async Task<ICrossImage> GetAddressImageForNewRecord(string fallbackResource)
        {
            var streamProvider = _savingDataObject?.StreamProvider;

            if (streamProvider == null)
            {
                return CrossImage.FromResource(fallbackResource);
            }

            // A file-backed provider, such as the one set by ChangeContactImageAsync, is shown
            // straight from its file without copying the stream.
            if (streamProvider is GenericFileStreamProvider fileStreamProvider)
            {
                return new CrossImageBuilder()
                    .AddImageFile(fileStreamProvider.File)
                    .AddImageResource(fallbackResource)
                    .Build();
            }

            var stream = await streamProvider.GetStreamAsync();

            if (stream == null)
            {
                return CrossImage.FromResource(fallbackResource);
            }

            // The source stream is disposed once it has been written to the temporary file.
            using (stream)
            {
                var crossPlatformFile =
                    _storageItemRepository.GetTemporaryFile("NewAddressImage");

                await crossPlatformFile.WriteStreamAsync(stream);

                return new CrossImageBuilder()
                    .AddImageFile(crossPlatformFile)
                    .AddImageResource(fallbackResource)
                    .Build();
            }
        }

        private ICrossImage GetAddressImageForExistingRecord(string fallbackResource)
        {
            var builder = new CrossImageBuilder();

            _imageProviders.AddressImages.AddImageToBuilder(builder, _coreDataObject.GGUID, true,
                OwnerForm?.ProgressTracker);

            // The placeholder is added after the provider's items, so it is always the last item,
            // which OnImageLoaded relies on.
            return builder
                .AddImageResource(fallbackResource, CrossImageLoaderFlags.None)
                .Build();
        }

        private async Task ChoosePhotoAsync()
        {
            var filePickerResult =
                await
                    _filePicker.ChooseSinglePhoto(Strings.UploadContactImageChangeLabel);

            // A null result from the picker reaches ChangeContactImageAsync, which then does
            // nothing.
            PickedPhoto = filePickerResult;
        }

        private void DeletePhoto()
        {
            // Remove any currently picked photo.
            _pickedPhoto = null;

            var defaultImageResourceName = GetDefaultImageResourceName();

            AddressImage = new CrossImageBuilder()
                .AddImageResource(defaultImageResourceName, CrossImageLoaderFlags.None)
                .Build();

            // When the saved record already has an image, a delete provider marks it for removal.
            // Otherwise only a pending, unsaved upload exists, and clearing the provider drops it.
            if (HasImageOnServer())
            {
                _savingDataObject.StreamProvider = new DeleteImageStreamProvider();
            }
            else
            {
                _savingDataObject.StreamProvider = null;
            }
        }

        private bool HasImageOnServer()
        {
            // A non-null value in either the image GUID field or the image path field counts as an
            // image on the server.
            return _coreDataObject[FieldNames.Address.ImageGuid].GetValue<GUID>() != null
                   ||
                   _coreDataObject[FieldNames.Address.ImagePath].GetValue<string>() != null;
        }

        private async Task ChangeContactImageAsync()
        {
            if (_pickedPhoto != null)
            {
                var file = _pickedPhoto.SingleFile;

                var resizedFile = await ResizeImageFileAsync(file);

                // The resized file becomes the pending upload, and GetAddressImageForNewRecord
                // reuses it if the image is rebuilt before saving.
                _savingDataObject.StreamProvider = new GenericFileStreamProvider(resizedFile);

                var defaultImageResourceName = GetDefaultImageResourceName();

                AddressImage = new CrossImageBuilder()
                    .AddImageFile(resizedFile)
                    .AddImageResource(defaultImageResourceName)
                    .Build();

                // The pick is consumed so the same result is not processed again.
                _pickedPhoto = null;
            }
        }

        private async Task<ICrossPlatformFile> ResizeImageFileAsync(ICrossPlatformFile file)
        {
            // The temporary name appends ".jpg" to the full original name, so "photo.png" becomes
            // "photo.png.jpg". The resize call passes 200 by 200 as its target size.
            var resizedFile = _storageItemRepository.GetTemporaryFile($"{file.Name}.jpg", new ContentType("image/jpeg"));

            await OwnerForm.ProgressTracker.ExecuteAsync(async () =>
            {
                await _imageManipulationService.ResizeImageAsync(file, resizedFile, 200, 200);
            });

            return resizedFile;
        }

        private void OnImageLoaded(CrossImageItem crossImageItem)
        {
            // The last item is always the placeholder. For example, with items [file,
            // placeholder], loading the file item sets true, while loading the placeholder sets
            // false. A single-item image always gives false.
            _hasNonPlaceholderImage =
                crossImageItem != null && AddressImage?.Items?.Count > 1 &&
                crossImageItem != AddressImage.Items.LastOrDefault();

            OnPropertyChanged(nameof(DeleteButtonVisible));
        }

        public override async Task ReloadAsync()
        {
            // The image is rebuilt from the current record before the base reload runs.
            await SetImageAsync();

            await base.ReloadAsync();
        }
    }
}
