using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Loading
{
	/// <summary>
	/// Subclasses decide how the cache is read, and this class maps cache misses and failures to
	/// online loads.
	/// </summary>
	internal abstract class CachingMetadataLoader<TMetadata> : MetadataLoader<TMetadata> where TMetadata : class, IETagObject
	{
		protected readonly IMetadataLoaderController LoaderController;


		protected CachingMetadataLoader(IMetadataLoaderController loaderController)
		{
			LoaderController = loaderController;
		}


		public sealed override async Task<TMetadata> GetAsync(string knownEtag = null, CancellationToken? cancellationToken = null)
		{
		    TMetadata metadata = await GetAsync(cancellationToken)
		        .ConfigureAwait(continueOnCapturedContext: false);

		    // A null knownEtag never matches, so callers without a version always get the
		    // metadata.
		    if (knownEtag != null && knownEtag == metadata.ETag)
		    {
                // Return metadata not modified as loaded version is same version as knownEtag
                // This also forces a caching of profiles to version check while list can count on cached version
		        throw new MetadataNotModifiedException();
		    }

		    return metadata;
		}

        private async Task<TMetadata> GetAsync(CancellationToken? cancellationToken)
		{
			// 1. unchanged - read from cache and preload online version
			try
			{
				return await GetCachedAsync(cancellationToken)
					.ConfigureAwait(continueOnCapturedContext: false);
			}
			catch (MetadataNotStoredException)
			{
				// 2. nocacheavailable - start initial load job, return online
				return await GetOnlineAndUpdateCacheInBackgroundAsync(cancellationToken)
					.ConfigureAwait(continueOnCapturedContext: false);
			}
			catch
			{
				// Caching failed but we still want to try to return online requested metadata
				return await LoadOnlineSafeAsync(null, cancellationToken)
					.ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		private async Task<TMetadata> GetOnlineAndUpdateCacheInBackgroundAsync(CancellationToken? cancellationToken)
		{
			// First get online profile
			TMetadata onlineMetadata = await LoadOnlineSafeAsync(null, cancellationToken)
				.ConfigureAwait(continueOnCapturedContext: false);

			// Then redirect storage to backgroud job
			EnqueueBackgroundStore(async (backgroundOperationCancellationToken) =>
			{
				backgroundOperationCancellationToken.ThrowIfCancellationRequested();

				// Store the loaded online version, if it is cachable
				if (CanStore(onlineMetadata))
				{
					await Storage.StoreAsync(onlineMetadata)
						.ConfigureAwait(continueOnCapturedContext: false);
				}
			});

			// Return the online metadata
			return onlineMetadata;
		}

		/// <summary>
		/// Maps backend errors to metadata exceptions, while cancellation passes through unchanged.
		/// </summary>
		private async Task<TMetadata> LoadOnlineSafeAsync(string etag, CancellationToken? cancellationToken)
		{
			try
			{
				return await LoadOnlineAsync(etag, cancellationToken)
					.ConfigureAwait(continueOnCapturedContext: false);
			}
			catch (OperationCanceledException) // Catch order cruical
			{
				throw;
			}
			catch (NotSupportedOnBackendException) // Catch order cruical
			{
				throw new MetadataNotSupportedException();
			}
			catch (NotModifiedException) // Catch order cruical
			{
				throw new MetadataNotModifiedException();
			}
			catch (Exception exception)
			{
				throw new MetadataLoadingException($"Failed to load not yet cached metadata", exception);
			}
		}

		protected void EnqueueBackgroundStore(Func<CancellationToken, Task> operation)
		{
			LoaderController.EnqueueBackgroundStore(operation);
		}


		protected abstract Task<TMetadata> GetCachedAsync(CancellationToken? cancellationToken);
	}
}
