/*
 * Fetches the apps definition document from the online backend, sending the cached etag and, only
 * when the server feature set supports each filter, the enabled app ids and target clients. Before
 * the fetched document is handed back, it is parsed together with a bundled internal definition,
 * and a parse failure is logged and turned into a null result. A successful parse is kept in a
 * field. GetUpdatedDefinitionsAsync returns that field when it is set, and otherwise loads the
 * entity through the base class and parses it on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Definition;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
  public class AppsJsonSynchronizer : MetadataSynchronizerBase<AppsJson>
  {
    private const string INTERNAL_DSL_JSON_FILENAME = "internal.json";

    private readonly IAppConfiguration _appConfiguration;
    private readonly IDefinitionJsonParser _definitionJsonParser;
    private readonly IDefinitionJsonSerializer _definitionJsonSerializer;
    private readonly IServerFeatureSet _serverFeatureSet;

    public AppsJsonSynchronizer(IAppConfiguration appConfiguration, IOnlineBackend onlineBackend, ILocalBackend localBackend, IDefinitionJsonParser definitionJsonParser, IDefinitionJsonSerializer definitionJsonSerializer, IServerFeatureSet serverFeatureSet) : base(onlineBackend, localBackend)
    {
      _appConfiguration = appConfiguration;
      _definitionJsonParser = definitionJsonParser;
      _definitionJsonSerializer = definitionJsonSerializer;
      _serverFeatureSet = serverFeatureSet;
    }

    protected override async Task<AppsJson> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
    {
      // Both filters fall back to empty sequences when the server does not report support for
      // them.
      var whitelistedApps = GetWhitelistedApps();
      var targetClients = GetTargetClients();
      var appsJson = await OnlineBackend.GetApps(whitelistedApps, targetClients, cachedEtag, cancellationToken);

      // Parsing here also fills _definitions as a side effect, and a failed parse leaves any
      // earlier value in place.
      if (!CheckAppsParseable(appsJson))
      {
        return null;
      }

      Logger.Info("synced {0} apps", appsJson.Apps.Count);

      return appsJson;
    }

    private IEnumerable<string> GetWhitelistedApps()
    {
      if (!_serverFeatureSet.CraftyEndpointSupportsAppWhitelisting.IsAvailable)
      {
        return Enumerable.Empty<string>();
      }

      // Internal app ids are left out of the whitelist. Internal definitions are added from the
      // bundled file in ParseAllDefinitions instead.
      return _appConfiguration.EnabledAppIds.Where(inAppId => !inAppId.IsInternalAppId());
    }

    private IEnumerable<TargetClient> GetTargetClients()
    {
      if (!_serverFeatureSet.CraftyEndpointSupportsTargetClientFiltering.IsAvailable)
      {
        return Enumerable.Empty<TargetClient>();
      }

      return _appConfiguration.TargetClients;
    }

    protected override IMetadataStorage<AppsJson> GetMetadataStorage()
    {
      return MetadataStorages.GetApps();
    }

    private bool CheckAppsParseable(AppsJson appsJson)
    {
      try
      {
        _definitions = ParseAllDefinitions(appsJson);
        return true;
      }
      catch (Exception exception)
      {
        Logger.Error("Crafty apps are not parseable, skipping.", exception);
        return false;
      }
    }

    /// <summary>
    /// Set only by a successful parse during sync, and null until then.
    /// </summary>
    private DefinitionCollection _definitions;

    /// <summary>
    /// This can return the already parsed definitions iff the sync code ran before,
    /// else it's going to query the DB and parse the definitions on demand.
    /// </summary>
    public virtual async Task<DefinitionCollection> GetUpdatedDefinitionsAsync()
    {
      if(_definitions != null)
      {
        return _definitions;
      }

      var appsJson = await GetEntityAsync();
      // The on-demand result is not stored in _definitions, so each call parses again until a sync
      // succeeds.
      return ParseAllDefinitions(appsJson);
    }

    private DefinitionCollection ParseAllDefinitions(AppsJson appsJson)
    {
      var internalAppsJson = _definitionJsonSerializer.SerializeJsonDefinition(INTERNAL_DSL_JSON_FILENAME);

      // The fetched document and the internal one are parsed as one list, with the fetched one
      // first.
      return _definitionJsonParser.Parse(new List<AppsJson>{appsJson, internalAppsJson});
    }
  }
}
