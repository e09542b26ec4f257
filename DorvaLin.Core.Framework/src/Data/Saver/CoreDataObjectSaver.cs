/*
 * Runs a save as a fixed sequence. The copy's original and then the record get their before-save
 * hooks. One primary handler writes the record if it is dirty, and each applicable dirty secondary
 * handler runs in repository order. The stored record is then reloaded, and the after-save hooks
 * run in the reverse order. One cancellation source is shared by every handler step and every
 * reload. RunHandlerAsync wraps each handler call with a progress and turns its failures into save
 * exceptions. An exception at any step ends the save there, so the after-save hooks run only when
 * everything succeeded.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using DorvaLin.Core.Framework.Data.Saver.Progress;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Saver
{
    /// <summary>
    /// Saves an editing record through the saving handlers: the first primary handler that can
    /// handle it writes the record itself, and its result gives the GUID (of a new record) and the
    /// ETag to the secondary handlers, which write the rest (links, images, formatted text, ...).
    /// A secondary handler that needs an up-to-date ETag after another one changed it gets the
    /// ETag of the record as stored. The stored state is loaded and returned at the end.
    /// </summary>
    internal class CoreDataObjectSaver : ICoreDataObjectSaver
    {
        private readonly IDataObjectSavingHandlerRepository _savingHandlerRepository;
        private readonly IDataObjectSavingProgressFactory _savingProgressFactory;
        private readonly ICoreDataObjectLoader _coreDataObjectLoader;

        public CoreDataObjectSaver(IDataObjectSavingHandlerRepository savingHandlerRepository,
                                   IDataObjectSavingProgressFactory savingProgressFactory,
                                   ICoreDataObjectLoader coreDataObjectLoader)
        {
            _savingHandlerRepository = savingHandlerRepository;
            _savingProgressFactory = savingProgressFactory;
            _coreDataObjectLoader = coreDataObjectLoader;
        }

        public async Task<IDataObject> SaveAsync(ICoreDataObject coreDataObject, bool interactive, CancellationTokenSource cancellationTokenSource)
        {
            if (!coreDataObject.TryGetWrappedSavingDataObject(out var savingDataObject))
            {
                // The check comes before any hook runs, so nothing is notified for a record that
                // cannot be saved.
                throw new InvalidOperationException("Only a record opened for editing can be saved.");
            }

            // The record the copy was cloned from (a read form's) records the copy's link changes and takes them over after the save.
            var original = (coreDataObject as CoreDataObject)?.EditableCopyOriginal;
            if (original != null)
            {
                await original.OnBeforeSaveEditableCopyAsync(coreDataObject).ConfigureAwait(false);
            }

            await coreDataObject.OnBeforeSaveAsync().ConfigureAwait(false);

            // A cancelable handler's progress (the file upload's) cancels through this source.
            cancellationTokenSource = cancellationTokenSource ?? new CancellationTokenSource();

            // Handlers are asked in repository order and the first that can handle the record is
            // used, so the repository's order decides precedence.
            var primaryHandler = await FindPrimaryHandlerAsync(coreDataObject, savingDataObject).ConfigureAwait(false);
            if (primaryHandler == null)
            {
                throw new SaveFailedException($"No saving handler for {savingDataObject.ObjectTypeName}.");
            }

            // A clean record skips the primary write. Its GUID and ETag then stay as they are, and
            // the secondary handlers still run.
            if (primaryHandler.IsDirty(coreDataObject, savingDataObject))
            {
                var dataObjectTag = await RunHandlerAsync(coreDataObject, false, primaryHandler, interactive, cancellationTokenSource,
                    cancellationToken => primaryHandler.SaveAsync(coreDataObject, savingDataObject, cancellationToken)).ConfigureAwait(false);

                // A null result leaves the GUID and ETag unchanged.
                if (dataObjectTag != null)
                {
                    // Only a new record takes the GUID from the result. An existing GUID is never
                    // replaced.
                    if (savingDataObject.GGUID == null && dataObjectTag.GGUID != null)
                    {
                        savingDataObject.SetGuid(dataObjectTag.GGUID);
                    }

                    // The secondary handlers that follow write against this fresh ETag.
                    savingDataObject.ETag = dataObjectTag.ETag;
                }
            }

            // Tracks whether a secondary handler has changed the stored ETag since
            // savingDataObject.ETag was last set. It starts false because the primary result's
            // ETag is current.
            var etagOutdated = false;
            foreach (var secondaryHandler in _savingHandlerRepository.SecondaryHandlers)
            {
                if (!await secondaryHandler.CanHandleAsync(coreDataObject, savingDataObject).ConfigureAwait(false)
                    || !secondaryHandler.IsDirty(coreDataObject, savingDataObject))
                {
                    continue;
                }

                // Reloads only when needed. With handlers A (changes the ETag), B (needs no fresh
                // ETag) and C (needs one), a single reload happens, just before C. If C comes
                // before A, nothing is reloaded.
                if (secondaryHandler.RequiresUpToDateEtag && etagOutdated)
                {
                    var storedDataObject = await LoadStoredAsync(coreDataObject, savingDataObject, cancellationTokenSource).ConfigureAwait(false);
                    savingDataObject.ETag = storedDataObject.ETag;
                    etagOutdated = false;
                }

                // The handler call is wrapped to return a value so that one generic
                // RunHandlerAsync serves both kinds of handler. mainDataObjectWasSaved is passed
                // as true even when the primary write was skipped as clean.
                await RunHandlerAsync(coreDataObject, true, secondaryHandler, interactive, cancellationTokenSource, async cancellationToken =>
                {
                    await secondaryHandler.SaveAsync(coreDataObject, savingDataObject, cancellationToken).ConfigureAwait(false);
                    return true;
                }).ConfigureAwait(false);
                // Dirty state is cleared only after a successful save. A throwing handler leaves
                // it set.
                secondaryHandler.ClearDirty(coreDataObject, savingDataObject);

                // Once set, the flag stays set until a reload resets it.
                etagOutdated |= secondaryHandler.EtagChangesAfterSaving;
            }

            // This final reload also confirms the record is still readable. The reloaded object,
            // not savingDataObject, is what SaveAsync returns.
            var savedDataObject = await LoadStoredAsync(coreDataObject, savingDataObject, cancellationTokenSource).ConfigureAwait(false);

            await coreDataObject.OnAfterSaveAsync().ConfigureAwait(false);
            if (original != null)
            {
                await original.OnAfterSaveEditableCopyAsync(coreDataObject).ConfigureAwait(false);
            }

            return savedDataObject;
        }

        private async Task<IDataObjectPrimarySavingHandler> FindPrimaryHandlerAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            foreach (var primaryHandler in _savingHandlerRepository.PrimaryHandlers)
            {
                if (await primaryHandler.CanHandleAsync(coreDataObject, savingDataObject).ConfigureAwait(false))
                {
                    return primaryHandler;
                }
            }

            return null;
        }

        private async Task<TResult> RunHandlerAsync<TResult>(ICoreDataObject coreDataObject, bool mainDataObjectWasSaved,
                                                             IDataObjectSavingHandler savingHandler, bool interactive,
                                                             CancellationTokenSource cancellationTokenSource,
                                                             Func<CancellationToken?, Task<TResult>> save)
        {
            var progress = _savingProgressFactory.CreateProgress(savingHandler, interactive);
            progress.Start(savingHandler, cancellationTokenSource);
            try
            {
                // A handler that is not cancelable gets a null token, so cancelling the source
                // cannot stop it midway.
                var cancellationToken = savingHandler.Cancelable ? cancellationTokenSource?.Token : null;
                return await save(cancellationToken).ConfigureAwait(false);
            }
            catch (SaveException)
            {
                // Save exceptions from a handler, such as validation or interruption, pass through
                // without being wrapped again.
                throw;
            }
            catch (OperationCanceledException) when (cancellationTokenSource?.IsCancellationRequested == true)
            {
                // Only a cancellation requested through this source becomes an interruption. A
                // cancellation from elsewhere falls through to the next catch and becomes a
                // failure.
                throw new SaveInterruptedException();
            }
            catch (Exception exception)
            {
                // Any other exception becomes a failure that records whether the main record had
                // already been written.
                throw new SaveFailedException(coreDataObject, mainDataObjectWasSaved, exception);
            }
            finally
            {
                // Finish runs on every path, including errors and cancellation.
                progress.Finish();
            }
        }

        private async Task<IDataObject> LoadStoredAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationTokenSource cancellationTokenSource)
        {
            IDataObject storedDataObject;
            try
            {
                // Loads by type name and GUID, so after the first save of a new record this
                // depends on the GUID taken from the primary result.
                storedDataObject = await _coreDataObjectLoader.LoadAsync(savingDataObject.ObjectTypeName, savingDataObject.GGUID, null,
                                                                         cancellationTokenSource?.Token).ConfigureAwait(false);
            }
            catch (NotFoundException)
            {
                // Not found is folded into the null case so that both raise the same exception
                // below.
                storedDataObject = null;
            }

            // Saved, but no longer readable (deleted meanwhile or no access right).
            if (storedDataObject == null)
            {
                throw new DataObjectUnavailableAfterSavingException { ErrorMessageToDisplay = Strings.ErrorMessageDataObjectDeletedOrAccessDenied };
            }

            return storedDataObject;
        }
    }
}
