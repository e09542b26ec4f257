/*
 * Resolves which language the app uses and pushes it to the backend resolver, the system display
 * language and the stored application states. Product languages come first and give an early pick
 * from the last-used or device language. Server languages come later and trigger a fuller
 * resolution that also honours a settings override and falls back to "en", then "de". SetLanguage
 * stores a user choice in settings and applies it, while ExecuteWithLanguageAsync runs an action
 * under a temporary language and restores the earlier one afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.CrossApp.Core.Services;
using DorvaLin.Core.Base.Setting;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public class LanguageService : DorvaLin.CrossApp.Core.Services.ILanguageService
    {
        private const string PREFERRED_DISPLAY_FALLBACK_LANGUAGE = "en";
        private const string DEFAULT_FALLBACK_LANGUAGE = "de";

        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly ISystemServices _systemServices;
        private readonly IApplicationStates _applicationStates;
        private readonly ISettings _settings;

        /// <summary>
        /// Stays null until InitializeWithProductLanguages runs. IsLanguageSupportedByServerAndApp
        /// treats null as unsupported, so a server resolution that runs before it always ends on
        /// "de".
        /// </summary>
        private HashSet<string> _productLanguages;
        private IReadOnlyCollection<ServerSupportedLanguage> _serverLanguages;

        public LanguageService(IDeviceInfoProvider deviceInfoProvider, ISystemServices systemServices, IApplicationStates applicationStates, ISettings settings)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _systemServices = systemServices;
            _applicationStates = applicationStates;
            _settings = settings;
        }

        /// <summary>
        /// Gives an empty sequence until server languages are set, so callers can enumerate without
        /// a null check.
        /// </summary>
        public IEnumerable<ServerSupportedLanguage> SupportedLanguages => _serverLanguages ?? new ServerSupportedLanguage[0];

        public void InitializeWithProductLanguages(IEnumerable<string> productLanguages)
        {
            // The comparer ignores case, so a last-used "DE" matches a product entry "de".
            _productLanguages = new HashSet<string>(productLanguages, StringComparer.OrdinalIgnoreCase);

            var language = _applicationStates.LastUsedLanguage.Value;

            if (string.IsNullOrEmpty(language))
            {
                language = _deviceInfoProvider.DeviceLanguage;
            }

            // Example: last-used is empty, device is "fr" and products are {"en","de"}, so "en" is
            // used.
            if (!_productLanguages.Contains(language))
            {
                language = PREFERRED_DISPLAY_FALLBACK_LANGUAGE;
            }

            // The application states are not written here, so LastUsedLanguage keeps its stored
            // value until a later ApplyLanguage call.
            ApplyBackendLanguage(language);
            ApplyDisplayLanguage(language);
        }

        public void InitializeWithServerLanguages(IReadOnlyCollection<ServerSupportedLanguage> serverLanguages)
        {
            _serverLanguages = serverLanguages;

            ApplyLanguageBasedOnServerLanguages(_serverLanguages);
        }

        public void SetLanguage(bool automaticLanguage, string languageOverride)
        {
            _settings.FollowDeviceLanguage.Value = automaticLanguage;
            _settings.LanguageOverride.Value = languageOverride;

            // With automaticLanguage true the override is still saved to settings but not applied.
            // Neither path checks the language against the product or server lists.
            var language = automaticLanguage ? _deviceInfoProvider.DeviceLanguage : languageOverride;

            ApplyLanguage(language);
        }

        public async Task ExecuteWithLanguageAsync(bool automaticLanguage, string languageOverride, Func<Task> func)
        {
            // remember original language
            var followDeviceLanguageOld = _settings.FollowDeviceLanguage.Value;
            var languageOverrideOld = _settings.LanguageOverride.Value;
            var languageOld = _applicationStates.Language.Value;
            try
            {
                // set new language
                SetLanguage(automaticLanguage, languageOverride);
                await func();
            }
            finally
            {
                // reset original language
                if (followDeviceLanguageOld || !string.IsNullOrEmpty(languageOverrideOld))
                {
                    SetLanguage(followDeviceLanguageOld, languageOverrideOld);
                }
                else
                {
                    // the original language came from app state or a fallback, not from settings
                    _settings.FollowDeviceLanguage.Value = followDeviceLanguageOld;
                    // Example: the old settings were false and "", and the state language was
                    // "fr". Those settings are written back as they were, and "fr" is reapplied
                    // from the saved state.
                    _settings.LanguageOverride.Value = languageOverrideOld;
                    ApplyLanguage(languageOld);
                }
            }
        }

        /// <summary>
        /// The app-state language is tried first, then the device language. A settings override
        /// replaces either one before validation. Example: state is empty, device is "fr", there is
        /// no override, and both lists are {"en","de"}. "fr" fails the check and "en" passes, so
        /// "en" is applied.
        /// </summary>
        private void ApplyLanguageBasedOnServerLanguages(IReadOnlyCollection<ServerSupportedLanguage> serverLanguages)
        {
            // try app state language first
            var language = _applicationStates.Language.Value;
            if (string.IsNullOrEmpty(language))
            {
                // try device language second
                language = _deviceInfoProvider.DeviceLanguage;
            }
            if (TryGetLanguageOverride(out var languageOverride))
            {
                // try explicit language override
                language = languageOverride;
            }

            if (!IsLanguageSupportedByServerAndApp(serverLanguages, language))
            {
                // try english as the preferred fallback, then german
                language = PREFERRED_DISPLAY_FALLBACK_LANGUAGE;

                if (!IsLanguageSupportedByServerAndApp(serverLanguages, language))
                {
                    // "de" is applied without a support check, so this branch always yields a
                    // language.
                    language = DEFAULT_FALLBACK_LANGUAGE;
                }
            }

            ApplyLanguage(language);
        }

        /// <summary>
        /// The backend is set first, then the display, and the states are written last. Both states
        /// get the value, so the next server resolution starts from it.
        /// </summary>
        private void ApplyLanguage(string language)
        {
            ApplyBackendLanguage(language);
            ApplyDisplayLanguage(language);
            ApplyLanguageStates(language);
        }

        private void ApplyBackendLanguage(string language) => BackendLanguageResolver.Current.Language = language;
        private void ApplyDisplayLanguage(string language) => _systemServices.SetLanguage(language);

        private void ApplyLanguageStates(string language)
        {
            _applicationStates.LastUsedLanguage.Value = language;
            _applicationStates.Language.Value = language;
        }

        /// <summary>
        /// Both lists must contain the language, and both comparisons ignore case.
        /// </summary>
        private bool IsLanguageSupportedByServerAndApp(IEnumerable<ServerSupportedLanguage> serverLanguages, string language) =>
            serverLanguages.Any(supportedLanguage => supportedLanguage.Key.Equals(language, StringComparison.OrdinalIgnoreCase))
            && _productLanguages != null && _productLanguages.Contains(language);

        /// <summary>
        /// Tries to get the language set in settings.
        /// Language override is used if FollowDeviceLanguage is false and LanguageOverride is not null nor empty;
        /// otherwise, there is no language set in settings
        /// </summary>
        private bool TryGetLanguageOverride(out string languageOverride)
        {
            if (!_settings.FollowDeviceLanguage.Value && !string.IsNullOrEmpty(_settings.LanguageOverride.Value))
            {
                languageOverride = _settings.LanguageOverride.Value;
                return true;
            }

            languageOverride = null;
            return false;
        }
    }
}
