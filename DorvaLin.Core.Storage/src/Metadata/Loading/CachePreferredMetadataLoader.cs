using System;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Loading
{
	/// <summary>
	/// Serves the stored copy first and refreshes it online, except when the stored ETag asks for a
	/// forced refresh.
	/// </summary>
	internal abstract class CachePreferredMetadataLoader<TMetadata> : CachingMetadataLoader<TMetadata> where TMetadata : class, IETagObject
	{
		protected CachePreferredMetadataLoader(IMetadataLoaderController loaderController) : base(loaderController)
		{
		}


		protected override async Task<TMetadata> GetCachedAsync(CancellationToken? cancellationToken)
		{
			TMetadata cachedMetadata = await Storage.LoadAsync()
				.ConfigureAwait(continueOnCapturedContext: false);

			// offline
			if (!LoaderController.NetworkConnectionAvailable)
			{
				// Return the cached profile
				return cachedMetadata;
			}

			// Force a profile refresh
			if (cachedMetadata.ETag == "to_be_refreshed")
			{
				// Any online failure during a forced refresh falls back to the stored copy, so the
				// caller still gets data.
				try
				{
					// Load online profile
                    TMetadata onlineMetadata = await LoadOnlineAsync(null, cancellationToken)
					    .ConfigureAwait(continueOnCapturedContext: false);

					// The caller gets the fresh copy before the store runs, so a failed store
					// leaves the old entry marked for refresh and the next load retries.
					EnqueueBackgroundStore(async (backgroundOperationCancellationToken) =>
					{
						backgroundOperationCancellationToken.ThrowIfCancellationRequested();

						if (CanStore(onlineMetadata))
						{
							await Storage.StoreAsync(onlineMetadata)
								.ConfigureAwait(continueOnCapturedContext: false);
						}
					});

					// Profile refresh successful returned the new profile
					return onlineMetadata;
				}
				catch
				{
					// Online load failed use cached as fallback
					return cachedMetadata;
				}
			}

			// Passing the cached ETag lets the server answer NotModified, which is swallowed so an
			// unchanged copy is not written again.
			EnqueueBackgroundUpdate(async (backgroundOperationCancellationToken) =>
			{
				backgroundOperationCancellationToken.ThrowIfCancellationRequested();

				try
				{
                    TMetadata onlineMetadata = await LoadOnlineAsync(cachedMetadata.ETag, cancellationToken)
					    .ConfigureAwait(continueOnCapturedContext: false);

					// Checked again after the network call, since the queue may have been
					// cancelled while the load was running.
					backgroundOperationCancellationToken.ThrowIfCancellationRequested();

					// Store the loaded online version, if it is cachable
					if (CanStore(onlineMetadata))
					{
						await Storage.StoreAsync(onlineMetadata)
							.ConfigureAwait(continueOnCapturedContext: false);
					}
				}
				catch (NotModifiedException)
				{
					// Ignore possible NotModified exception when loading online version to update cache in background 
				}
			});

			return cachedMetadata;
		}


		protected void EnqueueBackgroundUpdate(Func<CancellationToken, Task> operation)
		{
			LoaderController.EnqueueBackgroundUpdate(operation);
		}
	}
}
