/*
 * Uploads a document's pending content to the backend as a file. SaveAsync may first wrap an
 * image-bearing file stream in an ImageStreamProvider set to the user's default image quality. It
 * then reads the stream, picks an extension, writes the bytes to a file in the upload folder named
 * after the object's GGUID, and sends that file along with the object's ETag. The StreamProvider
 * itself is the dirty flag: non-null means there is content to send, and ClearDirty sets it to
 * null. Backend failures get a user-facing message attached before they are rethrown.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Data;
using VelreRa.Storage;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Stream;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ImageQuality;
using DorvaLin.Core.Storage.Files;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Secondary
{
   public class SaveArchiveDocumentHandler : DataObjectSavingHandlerBase, IDataObjectSecondarySavingHandler
   {
      private readonly IBackend _backend;
      private readonly IFeatureSet _featureSet;
      private readonly IImageManipulationService _imageManipulationService;
      private readonly ISettings _settings;
      private readonly IStorageItemRepository _storageItemRepository;
      private readonly IServerFeatureSet _serverFeatureSet;

      public override bool VisualizeSavingProgress
      {
         get { return true; }
      }

      public override string ProgressCaption
      {
         get { return Strings.UploadInProgressUploadTitle; }
      }

      public override bool Cancelable
      {
         get { return true; }
      }

      public bool RequiresUpToDateEtag
      {
         get { return true; }
      }

      public bool EtagChangesAfterSaving
      {
         get { return true; }
      }

      public SaveArchiveDocumentHandler(IBackend backend, IFeatureSet featureSet,
         IImageManipulationService imageManipulationService, ISettings settings,
         IStorageItemRepository storageItemRepository,
         IServerFeatureSet serverFeatureSet)
      {
         _backend = backend;
         _featureSet = featureSet;
         _imageManipulationService = imageManipulationService;
         _settings = settings;
         _storageItemRepository = storageItemRepository;
         _serverFeatureSet = serverFeatureSet;
      }

      public override Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
      {
         // All three conditions must hold for the handler to claim the object; the StreamProvider
         // check matches what IsDirty reports.
         return Task.FromResult(savingDataObject.ObjectTypeName == ObjectTypeNames.Document &&
                                savingDataObject.StreamProvider != null &&
                                _featureSet.DeferredDocumentUploading.IsAvailable);
      }

      public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
      {
         return savingDataObject.StreamProvider != null;
      }

      public void ClearDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
      {
         savingDataObject.StreamProvider = null;
      }

      public async Task SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
      {
         var streamProvider = savingDataObject.StreamProvider;
         // The replacement happens on a local only, so any resizing applies to the uploaded bytes
         // while savingDataObject.StreamProvider keeps the original provider.
         streamProvider = ApplyDefaultImageResizeWhenNecessary(streamProvider);
         var stream = await streamProvider.GetStreamAsync();
         // The extension is resolved from the possibly wrapped provider, not the original one.
         var extension = GetFileExtension(savingDataObject, streamProvider);
         var uploadFile = await CreateUploadFile(savingDataObject, extension, stream);
         try
         {
            // The local upload file is deleted only after UpdateFile completes; if UpdateFile
            // throws, the delete is skipped.
            await _backend.UpdateFile(savingDataObject.ObjectTypeName, savingDataObject.GGUID, savingDataObject.ETag, uploadFile, extension, cancellationToken);
            await uploadFile.DeleteAsync();
         }
         catch (RequestEntityTooLargeException requestEntityTooLargeException)
         {
            // This clause is checked before the BackendException clause so that a too-large upload
            // gets the size-specific message.
            requestEntityTooLargeException.ErrorMessageToDisplay = Strings.ErrorMessageDocumentFileToLarge;
            // A bare throw rethrows the same exception with its stack trace intact, now carrying
            // the display message.
            throw;
         }
         catch (BackendException backendException)
         {
            backendException.ErrorMessageToDisplay = Strings.ErrorMessageFileCouldNotBeImported;
            throw;
         }
      }

      /// <summary>
      /// The extension comes from the first of three sources that yields one: the stream provider,
      /// the document's FileType field, then "TXT". For example, if the provider and the field both
      /// give nothing, the result is "TXT" when the server lacks empty-extension support, and an
      /// empty string otherwise.
      /// </summary>
      private string GetFileExtension(ISavingDataObject savingDataObject, IStreamProvider streamProvider)
      {
         var extension = StreamSavingHelpers.ResolveExtension(streamProvider);
         if (string.IsNullOrEmpty(extension))
         {
            extension = savingDataObject.GetField<string>(FieldNames.Document.FileType) ?? string.Empty;
         }
         if (string.IsNullOrEmpty(extension) && !_serverFeatureSet.SupportsEmptyFileExtensionHeader.IsAvailable)
         {
            extension = "TXT";
         }
         return extension;
      }

      private async Task<ICrossPlatformFile> CreateUploadFile(ISavingDataObject savingDataObject, string extension, System.IO.Stream streamToUpload)
      {
         // A GGUID of "abc" with extension "pdf" gives "abc.pdf". An empty or whitespace-only
         // extension gives just "abc".
         var fileName = string.IsNullOrWhiteSpace(extension) ? savingDataObject.GGUID : savingDataObject.GGUID + "." + extension;
         var uploadFile = _storageItemRepository.FileUploadFolder.GetFile(fileName);
         await uploadFile.WriteStreamAsync(streamToUpload);
         return uploadFile;
      }

      /// <summary>
      /// Only a file stream provider that contains an image and is not already an
      /// ImageStreamProvider gets wrapped; skipping existing ImageStreamProviders keeps a stream
      /// from being wrapped twice. Every other provider is returned unchanged.
      /// </summary>
      private IStreamProvider ApplyDefaultImageResizeWhenNecessary(IStreamProvider streamProvider)
      {
         var fileStreamProvider = streamProvider as IFileStreamProvider;
         if (fileStreamProvider == null)
         {
            return streamProvider;
         }
         if (!fileStreamProvider.ContainsImage)
         {
            return streamProvider;
         }
         if (fileStreamProvider is ImageStreamProvider)
         {
            return streamProvider;
         }

         var result = new ImageStreamProvider(fileStreamProvider, _imageManipulationService);

         // The quality comes from the user's default setting, so each automatically wrapped image
         // uses that setting.
         result.ImageQualityValue = ImageQualityValue.Get(_settings.UserSetDefaultImageQuality.Value);
         return result;
      }
   }
}
