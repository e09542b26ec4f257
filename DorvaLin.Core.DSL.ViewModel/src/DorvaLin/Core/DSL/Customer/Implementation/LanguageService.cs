/*
 * Chooses the app's language and applies it to the backend language resolver and the system
 * display. At startup it takes the last-login language, else the device language, and falls back
 * to "en" if the app does not support it. ChooseLanguage instead checks the device language
 * against both the server's list and the app's list, and also writes the result into application
 * state. If the server call throws AnswerNotDefinedException, the language already in application
 * state is reapplied. UpdateLastLoginLanguage copies that state into the last-login record that
 * the next startup reads.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Login;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Rest.Common.Util;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.Core.DSL.Customer.Implementation
{
    public class LanguageService : ILanguageService
    {
        /// <summary>
        /// "en" is the first fallback on both paths; "de" is used only by the server-based path,
        /// after "en" has also failed.
        /// </summary>
        const string PREFERRED_DISPLAY_FALLBACK_LANGUAGE = "en";
        const string DEFAULT_FALLBACK_LANGUAGE = "de";

        private readonly IBackend _backend;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly ISystemServices _systemServices;
        private readonly ILastLoginInformation _lastLoginInformation;
        private readonly IApplicationStates _applicationStates;
        private readonly IAppLanguageRepository _appLanguageRepository;

        public LanguageService(IBackend backend, IDeviceInfoProvider deviceInfoProvider, ISystemServices systemServices, ILastLoginInformation lastLoginInformation, IApplicationStates applicationStates, IAppLanguageRepository appLanguageRepository)
        {
            _backend = backend;
            _deviceInfoProvider = deviceInfoProvider;
            _systemServices = systemServices;
            _lastLoginInformation = lastLoginInformation;
            _applicationStates = applicationStates;
            _appLanguageRepository = appLanguageRepository;
        }

        /// <summary>
        /// Checks only the app repository, not the server, and does not write application state, so
        /// UpdateLastLoginLanguage will not see this choice. The "en" fallback is applied without
        /// checking it.
        /// </summary>
        public void InitializeStartupLanguage()
        {
            string language = _lastLoginInformation.Language.Value;
            if (string.IsNullOrEmpty(language))
            {
                language = _deviceInfoProvider.DeviceLanguage;
            }

            // Example: the last-login language is empty, the device reports "fr" and the
            // repository does not support "fr", so "en" is applied.
            if (_appLanguageRepository.SupportsLanguage(language) == false)
            {
                language = PREFERRED_DISPLAY_FALLBACK_LANGUAGE;
            }

            ApplyBackendLanguage(language);
            ApplyDisplayLanguage(language);
        }

        /// <summary>
        /// Only AnswerNotDefinedException is caught; any other failure of the server call reaches
        /// the caller, and no language is applied.
        /// </summary>
        public async Task ChooseLanguage()
        {
            try
            {
                ServerSupportedLanguageList list = await _backend.GetServerSupportedLanguages();
                ApplyLanguageBasedOnServerLanguages(list);
            }
            catch (AnswerNotDefinedException)
            {
                ApplyLastKnownLanguage();
            }
        }

        /// <summary>
        /// Copies whatever ApplyLanguage last stored. Calling this before ChooseLanguage finishes
        /// saves the previous language instead.
        /// </summary>
        public void UpdateLastLoginLanguage()
        {
            _lastLoginInformation.Language.Value = _applicationStates.Language.Value;
        }


        void ApplyLanguageBasedOnServerLanguages(ServerSupportedLanguageList serverSupportedLanguages)
        {
            // Device language first, then "en", then "de". "de" is applied without being checked.
            // Example: the device reports "fr" and the server lists only "de", so "fr" and "en"
            // both fail and "de" is used.
            string language = _deviceInfoProvider.DeviceLanguage;

            if (!IsLanguageSupportedByServerAndApp(serverSupportedLanguages, language))
            {
                language = PREFERRED_DISPLAY_FALLBACK_LANGUAGE;
                if (!IsLanguageSupportedByServerAndApp(serverSupportedLanguages, language))
                {
                    language = DEFAULT_FALLBACK_LANGUAGE;
                }
            }

            ApplyLanguage(language);
        }

        void ApplyLastKnownLanguage()
        {
            // The stored value is reapplied as is, with no support check against the server or the
            // app.
            var language = _applicationStates.Language.Value;
            ApplyLanguage(language);
        }

        /// <summary>
        /// Unlike startup, this path also stores the language in application state, which is where
        /// UpdateLastLoginLanguage reads it.
        /// </summary>
        void ApplyLanguage(string language)
        {
            ApplyBackendLanguage(language);
            ApplyDisplayLanguage(language);
            ApplyLanguageUserSetting(language);
        }

        void ApplyBackendLanguage(string language)
        {
            // The language is set on the resolver's static Current instance, not on an injected
            // dependency.
            var backendLanguageResolver = BackendLanguageResolver.Current;
            backendLanguageResolver.Language = language;
        }

        void ApplyDisplayLanguage(string language)
        {
            _systemServices.SetLanguage(language);
        }

        void ApplyLanguageUserSetting(string language)
        {
            _applicationStates.Language.Value = language;
        }

        bool IsLanguageSupportedByServerAndApp(ServerSupportedLanguageList serverSupportedLanguages, string language)
        {
            // Server keys are compared ignoring case, but the app repository receives the language
            // exactly as given.
            return
                serverSupportedLanguages.Any(supportedLanguage => supportedLanguage.Key.Equals(language, StringComparison.OrdinalIgnoreCase)) 
                && _appLanguageRepository.SupportsLanguage(language);
        }

    }
}
