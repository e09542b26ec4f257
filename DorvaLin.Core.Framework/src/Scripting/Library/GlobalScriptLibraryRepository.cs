using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model.Scripting;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity.Crafty.Scripting;

namespace DorvaLin.Core.Framework.Scripting.Library
{
	/// <summary>
	/// Caches global script libraries per session, keyed case-insensitively; bundle libraries come
	/// from the backend and a fixed set of internal modules is read from embedded resources on
	/// first use.
	/// </summary>
	internal class GlobalScriptLibraryRepository : IGlobalScriptLibraryRepository
	{
		private static readonly ILogger Logger = LogManager.Get<GlobalScriptLibraryRepository>();
		private readonly IBackend _backend;
		private readonly IScriptingDefinitionRepository _scriptingDefinitionRepository;
		private readonly SessionAwareKeyValueCache<string, GlobalScriptLibrary> _libraryCache;
		private readonly ISet<string> _internalGlobalModuleNames;
		private readonly IDictionary<string, string> _knownGlobalObjectNames;

		public IEnumerable<GlobalScriptLibrary> Libraries => GetLibraries();

		public GlobalScriptLibraryRepository(
			IBackend backend,
			IScriptingDefinitionRepository scriptingDefinitionRepository,
			ISessionAwareCacheManager sessionAwareCacheManager
		)
		{
			_backend = backend;
			_scriptingDefinitionRepository = scriptingDefinitionRepository;

			_libraryCache = new SessionAwareKeyValueCache<string, GlobalScriptLibrary>(sessionAwareCacheManager, StringComparer.OrdinalIgnoreCase);

			// These JavaScript modules have to be interpreted by the script engine to make them usable and must NOT be interpreted by the JavaScript pre-processing (re-writing)
			// Otherwise these module files get overwritten by their re-written contents... 
			_internalGlobalModuleNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{
				"Arrays.js",
				"BigNumber.js",
				"tslib.js"
			};

			// Set the known global object names from the JavaScript global libraries that wrap a class around in order to load an external module
			_knownGlobalObjectNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
			{
				{ "arrays.js", "Arrays" },
				{ "bignumber.js", "BigNumber" },
				{ "dates.js", "Dates" },
			};
		}

		/// <summary>
		/// Clearing first means a failed or skipped bundle load leaves no libraries from an earlier
		/// session behind.
		/// </summary>
		public async Task InitializeAsync()
		{
			ClearModuleCache();

			await LoadGlobalLibrariesAsync();
		}

		private IEnumerable<GlobalScriptLibrary> GetLibraries()
		{
			// The internal module names are added so they are returned even before anything was
			// registered; ToArray snapshots the cache keys because GetGlobalModuleSource may add
			// entries while the sequence is enumerated.
			return GetGlobalModuleNames()
				.Union(_internalGlobalModuleNames, StringComparer.OrdinalIgnoreCase)
				.ToArray()
				.Select(GetGlobalModuleSource)
				.Where(librarySource => librarySource != null);
		}

		/// <summary>
		/// Returns the cached library, or for an internal module loads and caches it; an unknown
		/// name that is not cached yields null, which GetLibraries filters out.
		/// </summary>
		private GlobalScriptLibrary GetGlobalModuleSource(string libraryName)
		{
			if (TryGetGlobalModule(libraryName, out GlobalScriptLibrary globalModuleSource))
			{
				return globalModuleSource;
			}

			if (_internalGlobalModuleNames.Contains(libraryName))
			{
				globalModuleSource = GetInternalGlobalModuleSource(libraryName);
				if (globalModuleSource == null)
				{
					return null;
				}

				RegisterGlobalModule(globalModuleSource);
			}

			return globalModuleSource;
		}

		private GlobalScriptLibrary GetInternalGlobalModuleSource(string libraryName)
		{
			// The lookup returns the spelling stored in the set, such as "BigNumber.js", because
			// that is the resource name used to read the embedded file.
			string matchingLibraryName = _internalGlobalModuleNames
					.FirstOrDefault(internalLibraryName => string.Equals(internalLibraryName, libraryName, System.StringComparison.OrdinalIgnoreCase));

			if (string.IsNullOrEmpty(matchingLibraryName))
			{
				return null;
			}

			string librarySource;

			// Any failure while reading the resource makes the module count as absent instead of
			// breaking the whole library listing.
			try
			{
				librarySource = typeof(IScriptContext).GetTypeInfo().Assembly.ReadResourceStream("Scripting.Library", matchingLibraryName)?.AsString();
			}
			catch (System.Exception)
			{
				return null;
			}

			if (string.IsNullOrEmpty(librarySource))
			{
				return null;
			}

			return CreateGlobalModuleSource(libraryName, librarySource);
		}

		/// <summary>
		/// Lower-casing here keeps one cache entry per library, so "BigNumber.js" and
		/// "bignumber.js" both end up as "bignumber.js".
		/// </summary>
		private GlobalScriptLibrary CreateGlobalModuleSource(string libraryName, string librarySourceString)
		{
			// Make sure to always register a certain library with a certain name (so that we don't have .JS vs .js duplicates as CraftyCms loves to return
			// lower-case bundles while the app itself registers global module files with upper case spelling).
			libraryName = libraryName.ToLowerInvariant();

			// Looking up a global object name is done by filename
			if (!_knownGlobalObjectNames.TryGetValue(libraryName, out string globalObjectName))
			{
				// Libraries with no wrapping global object get an empty name.
				globalObjectName = string.Empty;
			}

			return new GlobalScriptLibrary(libraryName, librarySourceString, globalObjectName);
		}

		private async Task LoadGlobalLibrariesAsync()
		{
			// No global definition, no bundle reference or a failed load all leave the cache with
			// only the internal modules added lazily.
			var bundleDefinition = _scriptingDefinitionRepository.GlobalDefinition?.GlobalLibraries;
			var scriptBundle = bundleDefinition != null ? await LoadBundleAsync(bundleDefinition) : null;
			if (scriptBundle != null)
			{
				RegisterGlobalModules(scriptBundle);
			}
		}

		/// <summary>
		/// Returns null when the bundle has no reference or the backend cannot supply it; other
		/// exception types still propagate.
		/// </summary>
		private async Task<CraftyScriptBundle> LoadBundleAsync(ScriptingBundleDefinition bundleDefinition)
		{
			if (string.IsNullOrEmpty(bundleDefinition.Ref))
			{
				return null;
			}

			try
			{
				return await _backend.GetCraftyScriptBundle(
					bundleDefinition.Ref,
					bundleDefinition.Hash);
			}
			catch (NoConnectionException)
			{
				// We eat no connection exceptions here since the user may not yet be logged in
			}
			catch (BackendException ex)
			{
				// Backend failures are logged and swallowed so initialisation still completes.
				Logger.Error("Failed loading script bundle.", ex);
			}

			return null;
		}

		private bool TryGetGlobalModule(string libraryName, out GlobalScriptLibrary moduleSource)
		{
			return _libraryCache.TryGetValue(libraryName, out moduleSource);
		}

		/// <summary>
		/// A later script with the same lower-cased name overwrites an earlier one.
		/// </summary>
		private void RegisterGlobalModules(CraftyScriptBundle scriptBundle)
		{
			foreach (var script in scriptBundle)
			{
				GlobalScriptLibrary moduleSource = CreateGlobalModuleSource(script.Name, script.Content);

				RegisterGlobalModule(moduleSource);
			}
		}

		private void RegisterGlobalModule(GlobalScriptLibrary moduleSource)
		{
			_libraryCache[moduleSource.Name] = moduleSource;
		}

		private IEnumerable<string> GetGlobalModuleNames()
		{
			return _libraryCache.Select(globalScriptModulePair => globalScriptModulePair.Key);
		}

		private void ClearModuleCache()
		{
			_libraryCache.Clear();
		}
	}
}
