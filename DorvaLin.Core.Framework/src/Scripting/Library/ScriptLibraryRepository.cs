using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model.Scripting;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http.Exception;

namespace DorvaLin.Core.Framework.Scripting.Library
{
    /// <summary>
    /// Holds the script libraries available to every script: libraries downloaded per session plus
    /// internal libraries embedded as resources.
    /// </summary>
    public class ScriptLibraryRepository : IScriptLibraryRepository
    {
        private static readonly ILogger Logger = LogManager.Get<ScriptLibraryRepository>();

        private readonly IBackend _backend;
        private readonly IScriptingDefinitionRepository _scriptingDefinitionRepository;
        private readonly SessionAwareKeyValueCache<string, ScriptLibrarySource> _sessionLibraries;
        private readonly ISet<string> _internalLibraryNames;
        private readonly IDictionary<string, string> _knownGlobalObjectNames;

        public IEnumerable<ScriptLibrarySource> GlobalLibraries => GetGlobalLibraries();

        public ScriptLibraryRepository(IBackend backend, IScriptingDefinitionRepository scriptingDefinitionRepository, ISessionAwareCacheManager sessionAwareCacheManager)
        {
            _backend = backend;
            _scriptingDefinitionRepository = scriptingDefinitionRepository;
            _sessionLibraries = new SessionAwareKeyValueCache<string, ScriptLibrarySource>(sessionAwareCacheManager, StringComparer.OrdinalIgnoreCase);
            // Library name lookups ignore case throughout.
            _internalLibraryNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Arrays.js", "BigNumber.js", "tslib.js" };
            _knownGlobalObjectNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "arrays.js", "Arrays" },
                { "bignumber.js", "BigNumber" },
                { "dates.js", "Dates" },
            };
        }

        /// <summary>
        /// Session libraries are cleared first so a definition without global libraries leaves none
        /// from a previous session.
        /// </summary>
        public async Task InitializeAsync()
        {
            ClearSessionLibraries();

            var libraryBundleDefinition = _scriptingDefinitionRepository.GlobalDefinition?.GlobalLibraries;
            if (libraryBundleDefinition == null)
                return;

            await LoadLibraries(libraryBundleDefinition);
        }
        
        private IEnumerable<ScriptLibrarySource> GetGlobalLibraries()
        {
            // A downloaded library with the same name as an internal one shadows it, since session
            // entries are looked up first.
            var libraryNames = GetSessionLibraryNames().Union(_internalLibraryNames, StringComparer.OrdinalIgnoreCase);
            // Materialized before lookup because GetLibrarySource adds to the session cache while
            // the names are enumerated.
            return libraryNames.ToArray().Select(GetLibrarySource).Where(librarySource => librarySource != null);
        }

        private ScriptLibrarySource GetLibrarySource(string libraryName)
        {
            if (TryGetSessionLibrary(libraryName, out var librarySource))
                return librarySource;

            if (_internalLibraryNames.Contains(libraryName))
            {
                librarySource = GetInternalLibrarySource(libraryName);
                if (librarySource == null)
                    return null;

                // Cached so the embedded resource is read at most once per session.
                RegisterSessionLibrary(librarySource);
            }

            return librarySource;
        }

        private ScriptLibrarySource GetInternalLibrarySource(string libraryName)
        {
            // Resolves the stored spelling, which is the resource name that must be read.
            var internalLibraryName = _internalLibraryNames.FirstOrDefault(name => string.Equals(name, libraryName, StringComparison.OrdinalIgnoreCase));
            if (string.IsNullOrEmpty(internalLibraryName))
                return null;

            string librarySource;
            try
            {
                // Any failure reading the resource is treated as the library being absent.
                librarySource = typeof(IScriptContext).GetTypeInfo().Assembly.ReadResourceStream("Scripting.Library", internalLibraryName)?.AsString();
            }
            catch (Exception)
            {
                return null;
            }
            if (string.IsNullOrEmpty(librarySource))
                return null;

            return CreateLibrarySource(libraryName, librarySource);
        }

        private ScriptLibrarySource CreateLibrarySource(string libraryName, string librarySourceString)
        {
            // Names are stored lowercase so they match the keys of the known global object table.
            libraryName = libraryName.ToLowerInvariant();
            if (!_knownGlobalObjectNames.TryGetValue(libraryName, out var globalObjectName))
            {
                // Libraries without a known global object get an empty name, never null.
                globalObjectName = string.Empty;
            }
            return new ScriptLibrarySource(libraryName, librarySourceString, globalObjectName);
        }

        private async Task LoadLibraries(ScriptingBundleDefinition libraryBundleDefinition)
        {
            // Without a bundle reference nothing is downloaded and only internal libraries are
            // available.
            if (string.IsNullOrEmpty(libraryBundleDefinition.Ref))
                return;

            try
            {
                // The hash is sent with the reference to identify the bundle version on the
                // backend.
                var scriptLibraryList = await _backend.GetScriptLibraries(libraryBundleDefinition.Ref, libraryBundleDefinition.Hash);
                if (scriptLibraryList != null)
                    RegisterSessionLibraries(scriptLibraryList);
            }
            catch (NoConnectionException)
            {
                // Ignore, download again next start.
            }
            catch (global::LorleRix.Backend.Interface.BackendException e)
            {
                // Other backend errors are logged and swallowed, so startup continues with
                // internal libraries only.
                Logger.Error("Failed downloading scripting libraries.", e);
            }
        }

        private bool TryGetSessionLibrary(string libraryName, out ScriptLibrarySource librarySource) =>
            _sessionLibraries.TryGetValue(libraryName, out librarySource);

        private void RegisterSessionLibraries(global::LorleRix.DomainEntity.Scripting.ScriptLibraryList scriptLibraryList)
        {
            foreach (var scriptLibrary in scriptLibraryList)
            {
                var librarySource = CreateLibrarySource(scriptLibrary.Name, scriptLibrary.Content);
                RegisterSessionLibrary(librarySource);
            }
        }
        
        private void RegisterSessionLibrary(ScriptLibrarySource librarySource)
        {
            _sessionLibraries[librarySource.Name] = librarySource;
        }

        private IEnumerable<string> GetSessionLibraryNames()
        {
            return _sessionLibraries.Select(scriptLibraryPair => scriptLibraryPair.Key);
        }

        private void ClearSessionLibraries()
        {
            _sessionLibraries.Clear();
        }
    }
}
