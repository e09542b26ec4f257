/*
 * Shows an image bound to the primary data object of a form's context. It picks an address,
 * product or generic image source by object type. For addresses in edit mode with the
 * contact-image feature available, it also lets the user attach a resized photo or mark the stored
 * one for deletion. ApplyContext stores the context item, subscribes to data-object changes in
 * read mode, re-evaluates visibility and builds the image. Initialize must run before any image is
 * set, because the Image setter uses the visibility token it creates. ImageLoadedCommand reports
 * which image item actually loaded, which drives auto-hide and the delete button, and OnUnload
 * drops the change subscription.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Data;
using VelreRa.Storage;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.Stream;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders.Items;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Files;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
	public class ImageFieldViewModel : WidgetViewModel<IImageFieldDefinition>
	{
		private readonly IImageProviders _imageProviders;
		private readonly ICrossFilePicker _filePicker;
		private readonly IImageManipulationService _imageManipulationService;
		private readonly IStorageItemRepository _storageItemRepository;
		private readonly IFeatureSet _featureSet;

		private IConditionToken _visibilityConditionToken;
		private IContextItemWithDataObject _contextItem;

		/// <summary>
		/// Set for address and product images, whose sources carry a placeholder, so
		/// IsNonEmptyImage treats the last item as that placeholder.
		/// </summary>
		private bool _hasPlaceholderResourceAdded;
		/// <summary>
		/// Written only by OnImageLoaded, so it stays false until an item reports loading and keeps
		/// its last value across image changes.
		/// </summary>
		private bool _isNonEmptyImage;

		/// <summary>
		/// Null when there is no definition or no configured height; a configured height of 0
		/// yields 0, which IsVisible uses to hide the widget.
		/// </summary>
		public CrossDimension? Height => Definition?.HeightInPixels != null ? (CrossDimension)(double)Definition.HeightInPixels.Value : ((CrossDimension?)null);

		private ICrossImage _image;

		public ICrossImage Image
		{
			get => _image;
			set
			{
				_image = value;
				// The token is created in Initialize, so setting Image before Initialize would
				// fail here.
				_visibilityConditionToken.Reevaluate();
				OnPropertyChanged(nameof(Image));
				OnPropertyChanged("DeleteButtonVisible");
			}
		}

		public string Caption => (string)(((ICaptionedItemDefinition) Definition)?.Caption ?? (TranslationProperty)string.Empty);

		public bool ShowCaption => (Definition?.ShowCaption ?? false) && !string.IsNullOrEmpty(Caption);

		public ICommand ChangeImageCommand => new AsyncCommand(ChangeImageAsync);

		public ICommand DeleteImageCommand => new SimpleCommand(DeleteImage);

		public ICommand<CrossImageItem> ImageLoadedCommand => new SimpleCommand<CrossImageItem>(OnImageLoaded);

		public bool DeleteButtonVisible => IsDeleteButtonVisible();

		public bool ChangeButtonVisible => IsChangeButtonVisible();

		public ICrossImage ChangeIcon { get; } = CrossImage.FromResource("command_edit");

		public ICrossImage DeleteIcon { get; } = CrossImage.FromResource("command_delete");

		public ImageFieldViewModel(ICrossFilePicker filePicker,
			IImageManipulationService imageManipulationService,
			IImageProviders imageProviders,
			IStorageItemRepository storageItemRepository,
			IFeatureSet featureSet)
		{
			_filePicker = filePicker;
			_imageManipulationService = imageManipulationService;
			_imageProviders = imageProviders;
			_storageItemRepository = storageItemRepository;
			_featureSet = featureSet;
		}

		public override void Initialize()
		{
			base.Initialize();

			// Registers IsVisible with the aggregator; the returned token is re-evaluated whenever
			// the image, context or load state changes.
			_visibilityConditionToken = VisibilityAggregator.AddConditionFunc(IsVisible, false);
		}

		public override async Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context);

			_contextItem = context.TryGetPrimary<IContextItemWithDataObject>(out var item) ? item : null;

			// The change subscription is made only in read mode, so the image refreshes when the
			// object changes while being viewed.
			if (OwnerForm?.Mode == DSL.Model.Form.FormState.Read)
			{
				if (_contextItem?.DataObject != null)
				{
					_contextItem.DataObject.Changed += OnCoreDataObjectChanged;
				}
			}

			_visibilityConditionToken?.Reevaluate();

			OnPropertyChanged(nameof(ChangeButtonVisible));
			OnPropertyChanged(nameof(DeleteButtonVisible));

			SetImage();
		}

		/// <summary>
		/// Hidden without an object type; in read mode also hidden while no real image has loaded,
		/// unless auto-hide is DISABLED; hidden too when the height is 0.
		/// </summary>
		private bool IsVisible()
		{
			if (_contextItem?.ObjectType == null) return false;

			if (OwnerForm.Mode == DSL.Model.Form.FormState.Read)
			{
				if (!_isNonEmptyImage && Definition?.AutoHide != AutoHideMode.DISABLED)
				{
					return false;
				}
			}

			if (Height.HasValue)
			{
				if (Height == 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Changing is offered only in Edit mode, with the upload feature available, and only for
		/// address objects.
		/// </summary>
		private bool IsChangeButtonVisible()
		{
			if (OwnerForm?.Mode == DSL.Model.Form.FormState.Edit && _featureSet.UploadContactImageFeature.IsAvailable)
			{
				return _contextItem?.ObjectType?.Name == ObjectTypeNames.Address;
			}
			return false;
		}

		/// <summary>
		/// Same conditions as the change button, plus a loaded image that is not just the
		/// placeholder.
		/// </summary>
		private bool IsDeleteButtonVisible()
		{
			if (OwnerForm?.Mode == DSL.Model.Form.FormState.Edit && _featureSet.UploadContactImageFeature.IsAvailable)
			{
				if (_contextItem?.ObjectType?.Name == ObjectTypeNames.Address)
				{
					return _isNonEmptyImage;
				}
			}
			return false;
		}

		/// <summary>
		/// Chooses the image source by object type name; with no object type the image is cleared.
		/// </summary>
		private void SetImage()
		{
			if (_contextItem?.ObjectType == null)
			{
				Image = null;
				return;
			}

			// Try to determine image based on type of data object
			if (_contextItem.ObjectType.Name == ObjectTypeNames.Address)
			{
				_hasPlaceholderResourceAdded = true;
				Image = GetAddressImage(_contextItem.Gguid);
			}
			else if (_contextItem.ObjectType.Name == ObjectTypeNames.Product)
			{
				_hasPlaceholderResourceAdded = true;
				Image = _imageProviders.DataObjectImages.Get(_contextItem.ObjectType, _contextItem.Gguid, DorvaLin.Core.Base.Resource.Dimensions.ProductCatalogImageMaxSize, "product_placeholder", true, OwnerForm?.ProgressTracker);
			}
			else
			{
				_hasPlaceholderResourceAdded = false;
				Image = _imageProviders.DataObjectImages.Get(_contextItem.ObjectType, _contextItem.Gguid, progressTracker : OwnerForm?.ProgressTracker);
			}
		}

		/// <summary>
		/// Items are added in order: the stored address image when a guid exists, then the default
		/// icon last. For example, a guid gives 2 items, and no guid gives only the icon, which
		/// IsNonEmptyImage then rejects.
		/// </summary>
		private ICrossImage GetAddressImage(GUID guid)
		{
			var builder = new CrossImageBuilder();

			if (guid != null)
			{
				_imageProviders.AddressImages.AddImageToBuilder(builder, guid, true, OwnerForm?.ProgressTracker);
			}

			var defaultImageResourceName = GetDefaultImageResourceName();

			return builder.AddImageResource(defaultImageResourceName, CrossImageLoaderFlags.None)
						.Build();
		}

		private void OnCoreDataObjectChanged(object sender, CoreDataObjectEventArgs eventArgs)
		{
			SetImage();
		}
			
		private void OnImageLoaded(CrossImageItem crossImageItem)
		{
			_isNonEmptyImage = IsNonEmptyImage(crossImageItem);

			OnPropertyChanged(nameof(DeleteButtonVisible));
			_visibilityConditionToken.Reevaluate();
		}

		/// <summary>
		/// Example: an address with a stored image has 2 items. If the first loads, the result is
		/// true; if only the last one (the icon) loads, the result is false.
		/// </summary>
		private bool IsNonEmptyImage(CrossImageItem crossImageItem)
		{
			if (crossImageItem == null) return false;
			if (Image?.Items == null || !Image.Items.Any()) return false;

			if (_hasPlaceholderResourceAdded)
			{
				if (Image.Items.Count < 2) return false;

				// If the only image shown is the placeholder, return false
				if (crossImageItem == Image.Items.LastOrDefault()) return false;
			}

			return true;
		}

		/// <summary>
		/// Any address type other than Company, including an undetermined one, gets the person
		/// icon.
		/// </summary>
		private string GetDefaultImageResourceName()
		{
			var addressType = AddressUtil.GetAddressType(_contextItem.DataObject);

			if (addressType != AddressUtil.AddressType.Company)
			{
				return "businesscard_icon_address_person";
			}
			return "businesscard_icon_address_company";
		}

		private async Task ChangeImageAsync()
		{
			// A cancelled pick gives a null file, which ChangeAddressImageAsync ignores.
			var result = await _filePicker.ChooseSinglePhoto(DorvaLin.Core.Base.Resource.Strings.Strings.UploadContactImageChangeLabel);
			await ChangeAddressImageAsync(result?.SingleFile);
		}

		private void DeleteImage()
		{
			var defaultImageResourceName = GetDefaultImageResourceName();

			Image = new CrossImageBuilder().AddImageResource(defaultImageResourceName, CrossImageLoaderFlags.None).Build();

			// The default icon is shown even when the object is not a SavingDataObject; only the
			// server-side update is then skipped.
			if (!(_contextItem?.DataObject?.WrappedDataObject is SavingDataObject dataObject))
			{
				return;
			}

			// If image guid exists or image path exists, we should let server delete existing image
			dataObject.StreamProvider = HasImageOnServer() ? new DeleteImageStreamProvider() : (IStreamProvider)null;
		}

		/// <summary>
		/// True when either the image guid field or the image path field holds a value.
		/// </summary>
		private bool HasImageOnServer()
		{
			return _contextItem?.DataObject[FieldNames.Address.ImageGuid].GetValue<GUID>() != null ||
				_contextItem?.DataObject[FieldNames.Address.ImagePath].GetValue<string>() != null;
		}

		private async Task ChangeAddressImageAsync(ICrossPlatformFile pickedFile)
		{
			if (pickedFile != null)
			{
				// The resized copy, not the picked original, is both attached for saving and
				// displayed.
				var resizedFile = await ResizeImageFileAsync(pickedFile);

				if (_contextItem?.DataObject?.WrappedDataObject is SavingDataObject dataObject)
				{
					dataObject.StreamProvider = new GenericFileStreamProvider(resizedFile);
				}

				// Create image from image file with resource image as fallback.
				var defaultImageResourceName = GetDefaultImageResourceName();

				// The default icon goes last so the placeholder check in IsNonEmptyImage still
				// applies.
				Image = new CrossImageBuilder().AddImageFile(resizedFile, CrossImageLoaderFlags.None).AddImageResource(defaultImageResourceName, CrossImageLoaderFlags.None).Build();
			}
		}

		private async Task<ICrossPlatformFile> ResizeImageFileAsync(ICrossPlatformFile file)
		{
			// The temporary name appends ".jpg" to the full original name, e.g. "photo.png"
			// becomes "photo.png.jpg"; resizing runs under the form's progress tracker with 200 by
			// 200 as the target size.
			var resizedFile = _storageItemRepository.GetTemporaryFile($"{file.Name}.jpg", new ContentType("image/jpeg", null));
			await OwnerForm.ProgressTracker.ExecuteAsync(async () => 
			{
				await _imageManipulationService.ResizeImageAsync(file, resizedFile, 200, 200);
			});
			return resizedFile;
		}

		public override void OnUnload()
		{
			if (_contextItem?.DataObject != null)
			{
				// Removes the handler added in ApplyContext.
				_contextItem.DataObject.Changed -= OnCoreDataObjectChanged;
			}

			base.OnUnload();
		}
	}
}
