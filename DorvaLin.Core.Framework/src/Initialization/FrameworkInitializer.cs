/*
 * Runs the framework's startup sequence and turns any failure into a
 * FrameworkInitializationException. App definitions are loaded first and the startup navigation is
 * checked before anything else starts. Six initialization tasks then start together and are
 * awaited as a group. Two of them take the loaded definitions. The server theme is applied only
 * after all six have finished. The definition modifier service is notified at fixed points along
 * the way: after definitions load, after object types are extended, and after property-based
 * settings load.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Setting.Server.Property;
using DorvaLin.Core.Base.Theming;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.InApp.Settings;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting.Library;
using DorvaLin.Core.Framework.Scripting.Modules;

namespace DorvaLin.Core.Framework.Initialization
{
    public class FrameworkInitializer
    {
        private readonly CraftyDefinitionsInitializer _craftyDefinitionsInitializer;
        private readonly MetadataInitializer _metadataInitializer;
        private readonly INavigationDecisionService _navigationDecisionService;
        private readonly IServerSettingsPropertyLoader _serverSettingsPropertyLoader;
        private readonly IDefinitionRepository _definitionRepository;
        private readonly IGlobalScriptLibraryRepository _globalScriptLibraryRepository;
        private readonly IScriptModuleRepository _scriptModuleRepository;
        private readonly IVirtualFieldHandlerRepository _virtualFieldHandlerRepository;
        private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;
        private readonly IDefinitionModifierService _definitionModifierService;
        private readonly IInAppSettingsRepository _inAppSettingsRepository;
        private readonly IFeatureSet _featureSet;

        /// <summary>
        /// Stores every collaborator as given, without null checks, so a missing dependency shows
        /// up only when InitializeAsync reaches it and is then wrapped like any other failure.
        /// </summary>
        public FrameworkInitializer(
            CraftyDefinitionsInitializer craftyDefinitionsInitializer,
            MetadataInitializer metadataInitializer,
            INavigationDecisionService navigationDecisionService,
            IServerSettingsPropertyLoader serverSettingsPropertyLoader,
            IDefinitionRepository definitionRepository,
            IGlobalScriptLibraryRepository globalScriptLibraryRepository,
            IScriptModuleRepository scriptModuleRepository,
            IVirtualFieldHandlerRepository virtualFieldHandlerRepository,
            ICorePermissionOwnerRepository corePermissionOwnerRepository,
            IDefinitionModifierService definitionModifierService,
            IInAppSettingsRepository inAppSettingsRepository,
            IFeatureSet featureSet)
        {
            _craftyDefinitionsInitializer = craftyDefinitionsInitializer;
            _metadataInitializer = metadataInitializer;
            _navigationDecisionService = navigationDecisionService;
            _serverSettingsPropertyLoader = serverSettingsPropertyLoader;
            _definitionRepository = definitionRepository;
            _globalScriptLibraryRepository = globalScriptLibraryRepository;
            _scriptModuleRepository = scriptModuleRepository;
            _virtualFieldHandlerRepository = virtualFieldHandlerRepository;
            _corePermissionOwnerRepository = corePermissionOwnerRepository;
            _inAppSettingsRepository = inAppSettingsRepository;
            _definitionModifierService = definitionModifierService;
            _featureSet = featureSet;
        }

        /// <summary>
        /// Needs to be awaited once during startup. It completes only if the definitions, all six
        /// parallel tasks and the theme step all succeed.
        /// </summary>
        public async Task InitializeAsync()
        {
            try
            {
                // Load crafty definitions
                CraftyDefinitions definitions = await LoadDefinitionsAsync();

                // All six tasks start before any is awaited, so their work may overlap. If several
                // fail, awaiting WhenAll rethrows only the first exception. That exception is then
                // rethrown as is or wrapped by the handlers below.
                await Task.WhenAll(
                    InitializeMetadataAsync(definitions),
                    InitializePermissionOwnersAsync(),
                    InitializePropertyBasedSettingsAsync(definitions),
                    InitializeGlobalScriptLibrariesAsync(),
                    InitializeScriptModulesAsync(),
                    InitializeInAppSettingsAsync()
                );

                // Runs last, and only when every parallel task has succeeded. A failure anywhere
                // earlier therefore leaves the theme unchanged.
                UpdateTheme();
            }
            catch (FrameworkInitializationException)
            {
                // Rethrows without wrapping, which keeps the stack trace and stops the navigation
                // check's own exception from being nested inside a second one.
                throw;
            }
            catch (Exception exception)
            {
                // Wraps any other exception, including a NullReferenceException from a null
                // dependency, and keeps the cause as the inner exception.
                throw new FrameworkInitializationException("Framework initialization failed.", exception);
            }
        }

        /// <summary>
        /// If the navigation check fails, the modifier is never told that definitions loaded and
        /// none of the parallel tasks start.
        /// </summary>
        private async Task<CraftyDefinitions> LoadDefinitionsAsync()
        {
            // Load crafty definitions
            CraftyDefinitions definitions = await _craftyDefinitionsInitializer.InitializeAsync();

            // Check navigation
            if (!_navigationDecisionService.StartupNavigationAvailable())
            {
                throw new FrameworkInitializationException("No startup navigation found in app definitions.");
            }

            // Notify the definition modifier
            _definitionModifierService.OnAppDefinitionsLoaded(definitions);

            return definitions;
        }

        private async Task InitializePermissionOwnersAsync()
        {
            // Load permission owners
            await _corePermissionOwnerRepository.InitializeAsync();
        }

        /// <summary>
        /// Extends the object type definitions only after the metadata initializer's task has
        /// completed. The modifier is notified only after that extension.
        /// </summary>
        private async Task InitializeMetadataAsync(CraftyDefinitions definitions)
        {
            // Load metadata
            await _metadataInitializer.InitializeAsync();

            _virtualFieldHandlerRepository.ExtendObjectTypeDefinitions(definitions.ObjectTypeDefinitions);

            // Notify the definition modifier
            _definitionModifierService.OnObjectTypesLoaded(definitions, definitions);
        }

        /// <summary>
        /// Object type names and accessed property groups come from the definition repository
        /// rather than the definitions parameter. When no global scripting definition exists, an
        /// empty group list is passed instead of null.
        /// </summary>
        private async Task InitializePropertyBasedSettingsAsync(CraftyDefinitions definitions)
        {
            // Load settings based on properties
            await _serverSettingsPropertyLoader.LoadSettingsAsync(
                _definitionRepository.ObjectTypes.ObjectTypeNames,
                _definitionRepository.Scripting.GlobalDefinition?.AccessedPropertyGroups ?? Array.Empty<string>());

            // Notify the definition modifier
            _definitionModifierService.OnSettingsLoaded(definitions);
        }

        private async Task InitializeGlobalScriptLibrariesAsync()
        {
            // Load global script libraries
            await _globalScriptLibraryRepository.InitializeAsync();
        }

        private async Task InitializeScriptModulesAsync()
        {
            // Load script modules
            await _scriptModuleRepository.InitializeAsync();
        }

        private async Task InitializeInAppSettingsAsync()
        {
            // Load AppSettings repository
            await _inAppSettingsRepository.InitializeAsync();
        }

        /// <summary>
        /// Reads the duotone icon feature flag and the customized header color. When no
        /// customization is present, a null header color is passed through to
        /// Theme.ApplyServerTheme.
        /// </summary>
        private void UpdateTheme()
        {
            bool duotonesAvailable = _featureSet.DuotoneIcons.IsAvailable;
            Theme.ApplyServerTheme(duotonesAvailable, _definitionRepository.Customization?.HeaderColor);
        }
    }
}
