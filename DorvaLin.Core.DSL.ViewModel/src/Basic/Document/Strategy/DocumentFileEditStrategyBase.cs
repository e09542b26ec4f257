/*
 * Base for document edit strategies that check a file out, open it in an editor app and check a
 * file back in through the document file service. Checkout also stores the file's hash in a
 * "hash.md5" file in the same folder, which subclasses can later compare against to detect local
 * edits. Subclasses decide how editing starts and which file gets uploaded on save.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Service;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Document;
using DorvaLin.Core.Storage.Files.Document;

namespace DorvaLin.Core.DSL.ViewModel.Basic.Document.Strategy
{
	public abstract class DocumentFileEditStrategyBase : IDocumentFileEditStrategy
	{
		protected readonly ISystemServices SystemServices;
		private readonly IDocumentFileService _documentFileService;
		public abstract Task EditDocumentAsync(IDocumentFile documentFile, bool displayAppChooser = false);
		protected abstract Task<IDocumentFile> GetDocumentFileToUpload(IDocumentFile originalDocumentFile);
		protected DocumentFileEditStrategyBase(IDocumentFileService documentFileService, ISystemServices systemServices)
		{
			_documentFileService = documentFileService;
			SystemServices = systemServices;
		}

		/// <summary>
		/// Hashing runs only after checkout completes, so the stored hash reflects the file as it
		/// stands after checkout; overrides should keep this order.
		/// </summary>
		public virtual async Task CheckoutDocumentAsync(IDocumentFile documentFile, CancellationToken? cancellationToken = null)
		{
			await _documentFileService.CheckOutAsync(documentFile, cancellationToken);
			await SaveFileHash(documentFile);
		}

		public async Task InitialEditDocumentAsync(IDocumentFile documentFile, bool displayAppChooser = false)
		{
			await SystemServices.LaunchFileForEditingAsync(documentFile.File, displayAppChooser);
		}

		public async Task SaveDocumentAsync(IDocumentFile documentFile, CancellationToken? cancellationToken = null)
		{
			// The subclass may return the original document or a different one; only the returned
			// file is checked in.
			var documentFileToUpload = await GetDocumentFileToUpload(documentFile);
			await _documentFileService.CheckInAsync(documentFileToUpload, cancellationToken);
		}

		private static async Task SaveFileHash(IDocumentFile documentFile)
		{
			var hash = await documentFile.File.GetHash();
			await documentFile.File.Folder.GetFile("hash.md5")
				.WriteStringAsync(hash);
		}

		/// <summary>
		/// Yields true only when both the stored and current hashes are obtained and differ; a
		/// missing hash file or any exception while reading or hashing counts as unchanged.
		/// </summary>
		protected static async Task<bool> HashChangedSinceDownload(IDocumentFile documentFile)
		{
			var hashFromDownload = documentFile.File.Folder.GetFile("hash.md5");
			if (await hashFromDownload.ExistsAsync() == false)
			{
				return false;
			}

			try
			{
				var downloadedHash = await hashFromDownload.ReadStringAsync();
				var currentHash = await documentFile.File.GetHash();
				return currentHash != downloadedHash;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
	}
}
