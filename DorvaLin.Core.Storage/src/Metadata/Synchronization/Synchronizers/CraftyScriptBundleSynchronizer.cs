/*
 * Keeps locally stored script bundles in line with a given list of bundle definitions. Run does
 * nothing for a null or empty list. Otherwise it deletes stored bundles whose Ref the scripting
 * definition repository knows but the list lacks, then synchronizes every listed bundle
 * concurrently. Each bundle is fetched by Ref and Hash with its stored etag and stored on success.
 * Errors are handled per bundle so one failure does not stop the others. Exceptions that no filter
 * in SynchronizeBundle catches, such as NoConnectionException or non-backend exceptions, propagate
 * out of Run.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Common.Sync;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity.Crafty.Scripting;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
  public class CraftyScriptBundleSynchronizer : ISynchronizer
  {
    private static readonly ILogger Logger = LogManager.Get<CraftyScriptBundleSynchronizer>();

    private readonly IOnlineBackend _onlineBackend;
    private readonly ILocalBackend _localBackend;
    private readonly IScriptingDefinitionRepository _scriptingDefinitionRepository;
    private readonly System.Collections.Generic.IList<ScriptingBundleDefinition> _scriptBundleDefinitions;

    public CraftyScriptBundleSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend, IScriptingDefinitionRepository scriptingDefinitionRepository,
      System.Collections.Generic.IList<ScriptingBundleDefinition> scriptBundleDefinitions)
    {
      _onlineBackend = onlineBackend;
      _localBackend = localBackend;
      _scriptingDefinitionRepository = scriptingDefinitionRepository;
      _scriptBundleDefinitions = scriptBundleDefinitions;
    }

    public async Task Run(CancellationToken? cancellationToken)
    {
      // Cancellation is checked once here. After that the token is only passed to the backend
      // fetches, and removals ignore it.
      cancellationToken?.ThrowIfCancellationRequested();

      if (!RequiresSynchronization())
      {
        return;
      }

      await RemoveUnavailableBundlesAsync();

      // Task.WhenAll waits for all bundles and then rethrows any exception that escaped a bundle.
      await Task.WhenAll(_scriptBundleDefinitions.Select(bundle => SynchronizeBundle(bundle, cancellationToken)));
    }

    private bool RequiresSynchronization()
    {
      return _scriptBundleDefinitions?.Any() == true;
    }

    private async Task RemoveUnavailableBundlesAsync()
    {
      // Except yields the distinct refs missing from the list. For example, repository refs A, B,
      // C against listed refs A, C leave only B to remove.
      var unavailableBundleNames = _scriptingDefinitionRepository.ModuleDefinitions
                                   .Select(definition => definition.Ref)
                                   .Except(_scriptBundleDefinitions.Select(definition => definition.Ref));

      foreach (var name in unavailableBundleNames)
      {
        await _localBackend.MetadataStorages.GetCraftyScriptBundle(name).RemoveAsync();
      }
    }

    private async Task SynchronizeBundle(ScriptingBundleDefinition definition, CancellationToken? cancellationToken)
    {
      var scriptBundleMetadataStorage = _localBackend.MetadataStorages.GetCraftyScriptBundle(definition.Ref);
      try
      {
        // The stored etag is sent with the fetch. A NotModifiedException is swallowed below,
        // leaving the stored bundle unchanged.
        var cachedEtag = await LoadCachedEtag(scriptBundleMetadataStorage);
        var scriptBundle = await LoadBundleFromBackend(definition, cachedEtag, cancellationToken);
        await scriptBundleMetadataStorage.StoreAsync(scriptBundle);
      }
      catch (BackendException bex) when (bex is NotModifiedException) { }
      catch (BackendException bex) when (IsAccessRightException(bex))
      {
        Logger.Error($"error syncing bundle {definition.Ref}: access right error", bex);
        // For access-right failures the stored copy is deleted rather than kept.
        await scriptBundleMetadataStorage.RemoveAsync();
      }
      catch (BackendException bex) when (!(bex is NoConnectionException))
      {
        Logger.Error($"error syncing bundle {definition.Ref}: backend error", bex);
      }
    }

    private async Task<string> LoadCachedEtag(IMetadataStorage<CraftyScriptBundle> scriptBundleMetadataStorage)
    {
      try
      {
        return (await scriptBundleMetadataStorage.LoadAsync()).ETag;
      }
      catch (MetadataNotStoredException)
      {
        // With nothing stored yet, the fetch is made with an empty etag.
        return string.Empty;
      }
    }

    private async Task<CraftyScriptBundle> LoadBundleFromBackend(ScriptingBundleDefinition definition, string cachedEtag, CancellationToken? cancellationToken)
    {
      return await _onlineBackend.GetCraftyScriptBundle(definition.Ref, definition.Hash, cachedEtag, cancellationToken);
    }

    /// <summary>
    /// These five backend exception types count as access-right failures, and each of them leads to
    /// the stored bundle being removed.
    /// </summary>
    private static bool IsAccessRightException(BackendException exception)
    {
      return exception is UnauthenticatedException
             || exception is BadRequestException
             || exception is NotFoundException
             || exception is ForbiddenException
             || exception is InternalServerErrorException;
    }
  }
}
