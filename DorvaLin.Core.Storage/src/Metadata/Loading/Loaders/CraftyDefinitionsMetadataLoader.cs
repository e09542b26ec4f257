/*
 * Loads crafty app definitions, either from local storage or from the online backend, as a raw
 * apps JSON paired with an optional version record. An online load only narrows its request by app
 * ids and target clients when the server reports support for that filter, and then fetches the
 * version separately. Both paths build the result through CreateCraftyAppDefinitions, which defers
 * parsing to a callback that also merges in the local internal definitions. CanStore forces that
 * parse before saving, so JSON that cannot be parsed is never stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VelreRa.Logging;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Definition;
using DorvaLin.Core.Storage.Metadata.Loading.Entities;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using DorvaLin.Core.Storage.Metadata.Storage;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
	/**
	 * @TargetClientsSupport
	 * 
	 * The crafty endpoint also supports non-application data like lookupdata, client params, etc.
	 * When server media offline, crafty endpoint retrieves such non-application data instead of app data.
	 * This crafty parser exploits, it get the non-application data and falsely parse them as application data.
	 * To overcome; we whitelist appIds and target clients only if Xrm server supports each of them for crafty endpoint.
	 */
	internal class CraftyDefinitionsMetadataLoader : CachePreferredMetadataLoader<ParsedCraftyDefinitions>
	{
		private static readonly ILogger Logger = LogManager.Get<CraftyDefinitionsMetadataLoader>();
		/// <summary>
		/// File name given to the definition serializer to produce the internal apps JSON that is
		/// parsed together with the downloaded apps.
		/// </summary>
		private const string INTERNAL_DSL_JSON_FILENAME = "internal.json";

		private readonly IMetadataStorageRepository _metadataStorageRepository;
		private readonly IOnlineBackend _onlineBackend;
		private readonly ICraftyDefinitionsParser _craftyDefinitionsParser;
		private readonly IDefinitionJsonSerializer _definitionJsonSerializer;
		private readonly IServerFeatureSet _serverFeatureSet;
		private readonly IAppConfiguration _appConfiguration;

		public CraftyDefinitionsMetadataLoader(IMetadataLoaderController loaderController,
		    IMetadataStorageRepository metadataStorageRepository,
		    IOnlineBackend onlineBackend,
		    ICraftyDefinitionsParser craftyDefinitionsParser,
		    IDefinitionJsonSerializer definitionJsonSerializer,
		    IServerFeatureSet serverFeatureSet,
		    IAppConfiguration appConfiguration) : base(loaderController)
		{
			_metadataStorageRepository = metadataStorageRepository;
			_onlineBackend = onlineBackend;
			_craftyDefinitionsParser = craftyDefinitionsParser;
			_definitionJsonSerializer = definitionJsonSerializer;
			_serverFeatureSet = serverFeatureSet;
			_appConfiguration = appConfiguration;
		}

		protected override IMetadataStorage<ParsedCraftyDefinitions> GetStorage()
		{
			// Wraps the repository's separate JSON and version stores; passing
			// CreateCraftyAppDefinitions as the factory makes cached loads yield the same lazily
			// parsed object as online loads.
			return new CraftyDefinitionsMetadataStorage(
				_metadataStorageRepository.GetCraftyApps(),
				_metadataStorageRepository.GetCraftyAppsVersion(),
				CreateCraftyAppDefinitions);
		}

		protected override async System.Threading.Tasks.Task<ParsedCraftyDefinitions> LoadOnlineAsync(string knownEtag = null, CancellationToken? cancellationToken = null)
		{
			// Each of these is an empty sequence when the server lacks the matching feature, and
			// it is forwarded to the backend call as is.
			var whitelistedAppIds = GetWhitelistedAppIds();
			var targetClients = GetTargetClients();

			var craftyAppsJson = await _onlineBackend
				.GetCraftyApps(whitelistedAppIds, targetClients, knownEtag, cancellationToken)
				.ConfigureAwait(false);

			// Requested only after the apps JSON has arrived; a null version does not fail the
			// load and is carried into the result.
			var craftyAppsVersion = await LoadVersionOnlineAsync(cancellationToken).ConfigureAwait(false);

			return CreateCraftyAppDefinitions(craftyAppsJson, craftyAppsVersion);
		}

		private async System.Threading.Tasks.Task<CraftyAppsVersion> LoadVersionOnlineAsync(CancellationToken? cancellationToken)
		{
			// Skips the backend call entirely when the server does not expose the version
			// endpoint.
			if (!_serverFeatureSet.CraftyAppsVersionEndpoint.IsAvailable)
				return null;

			try
			{
				// The bare catch below turns any failure, including cancellation, into a null
				// version instead of failing the whole online load.
				return await _onlineBackend.GetCraftyAppsVersion(null, cancellationToken).ConfigureAwait(false);
			}
			catch
			{
				return null;
			}
		}

		protected override bool CanStore(ParsedCraftyDefinitions parsedCraftyDefinitions)
		{
			// The base check runs first, and short-circuiting means the costly parse is only
			// attempted when the base check allows storing.
			return base.CanStore(parsedCraftyDefinitions) && AppsParsable(parsedCraftyDefinitions);
		}

		private IEnumerable<string> GetWhitelistedAppIds()
		{
			if(!_serverFeatureSet.CraftyEndpointSupportsAppWhitelisting.IsAvailable)
				return Enumerable.Empty<string>();

			// Internal app ids are left out of the request; the internal definitions are merged in
			// from the local file at parse time instead.
			return _appConfiguration.EnabledAppIds.Where(inAppId => !inAppId.IsInternalAppId());
		}

		private IEnumerable<TargetClient> GetTargetClients()
		{
			if (!_serverFeatureSet.CraftyEndpointSupportsTargetClientFiltering.IsAvailable)
				return Enumerable.Empty<TargetClient>();

			return _appConfiguration.TargetClients;
		}

		private bool AppsParsable(ParsedCraftyDefinitions parsedCraftyDefinitions)
		{
			try
			{
				// accessing Definitions parses craftyAppsJson
				var _ = parsedCraftyDefinitions.Definitions;

				return true;
			}
			catch (Exception e)
			{
				// A parse failure is logged and reported as false, so the load result is not
				// stored rather than an exception escaping.
				Logger.Error("Failed to parse crafty app definitions", e);
				return false;
			}
		}

		private ParsedCraftyDefinitions CreateCraftyAppDefinitions(CraftyAppsJson craftyAppsJson, CraftyAppsVersion craftyAppsVersion)
		{
			// The lambda runs only when Definitions is first accessed, so the serializer and
			// parser are not invoked until then.
			return new ParsedCraftyDefinitions(craftyAppsJson, craftyAppsVersion, () =>
			{
				/* Parse internal app together with actual one */
				var internalAppsJson = _definitionJsonSerializer.SerializeJsonDefinition(INTERNAL_DSL_JSON_FILENAME);
				// The downloaded JSON comes first and the internal JSON second, and the parser
				// receives them in that order.
				var allApps = new[] { craftyAppsJson, internalAppsJson };

				// craftyAppsVersion may be null here when no version was fetched or stored.
				return _craftyDefinitionsParser.Parse(allApps, craftyAppsVersion);
			});
		}

		/// <summary>
		/// Presents two underlying stores, one for the apps JSON and one for its version, as a
		/// single store of parsed definitions.
		/// </summary>
		private class CraftyDefinitionsMetadataStorage : IMetadataStorage<ParsedCraftyDefinitions>
		{
			private readonly IMetadataStorage<CraftyAppsJson> _craftyAppsMetadataStorage;
			private readonly IMetadataStorage<CraftyAppsVersion> _craftyAppsVersionMetadataStorage;
			private readonly Func<CraftyAppsJson, CraftyAppsVersion, ParsedCraftyDefinitions> _craftyAppDefinitionsFactory;

			public CraftyDefinitionsMetadataStorage(
				IMetadataStorage<CraftyAppsJson> craftyAppsMetadataStorage,
				IMetadataStorage<CraftyAppsVersion> craftyAppsVersionMetadataStorage,
				Func<CraftyAppsJson, CraftyAppsVersion, ParsedCraftyDefinitions> craftyAppDefinitionsFactory
			)
			{
				_craftyAppsMetadataStorage = craftyAppsMetadataStorage;
				_craftyAppsVersionMetadataStorage = craftyAppsVersionMetadataStorage;
				_craftyAppDefinitionsFactory = craftyAppDefinitionsFactory;
			}

			public async System.Threading.Tasks.Task<string> LoadEtagAsync()
			{
				// The etag comes only from the apps JSON store; the version store plays no part in
				// it.
				return await _craftyAppsMetadataStorage.LoadEtagAsync().ConfigureAwait(false);
			}

			public async System.Threading.Tasks.Task<ParsedCraftyDefinitions> LoadAsync()
			{
				var craftyAppsJson = await _craftyAppsMetadataStorage.LoadAsync().ConfigureAwait(false);
				// A failing version read yields null, so stored JSON stays usable without its
				// version.
				var craftyAppsVersion = await LoadVersionAsync().ConfigureAwait(false);
				return _craftyAppDefinitionsFactory(craftyAppsJson, craftyAppsVersion);
			}

			private async System.Threading.Tasks.Task<CraftyAppsVersion> LoadVersionAsync()
			{
				try
				{
					return await _craftyAppsVersionMetadataStorage.LoadAsync().ConfigureAwait(false);
				}
				catch
				{
					return null;
				}
			}

			public async System.Threading.Tasks.Task StoreAsync(ParsedCraftyDefinitions metadata)
			{
				// save app definitions
				await _craftyAppsMetadataStorage.StoreAsync(metadata.Json).ConfigureAwait(false);

				// save app definitions version
				if (metadata.Version != null)
				{
					await _craftyAppsVersionMetadataStorage.StoreAsync(metadata.Version).ConfigureAwait(false);
				}
				else
				{
					// With no version, any stored version is removed so that an older version is
					// not paired with the new JSON on the next load.
					await _craftyAppsVersionMetadataStorage.RemoveAsync().ConfigureAwait(false);
				}
			}

			public async System.Threading.Tasks.Task RemoveAsync()
			{
				// The JSON is removed first; if that throws, the version store is not cleared.
				await _craftyAppsMetadataStorage.RemoveAsync().ConfigureAwait(false);
				await _craftyAppsVersionMetadataStorage.RemoveAsync().ConfigureAwait(false);
			}
		}
	}
}
