/*
 * Picks the language to send to the backend. An explicitly set Language wins; otherwise the
 * current UI culture's two-letter code is used if it is in the supported set, and "en" if it is
 * not. A shared instance is available through Current.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace LorleRix.Backend.Rest.Common.Util
{
    public class BackendLanguageResolver
    {
        private const string DEFAULT_LANGUAGE = "en";
        private HashSet<string> _supportedLanguageSet;
        private string _language;

        public static BackendLanguageResolver Current { get; } = new BackendLanguageResolver();

        public BackendLanguageResolver()
        {
            SupportedLanguages = new []{DEFAULT_LANGUAGE};
        }

        public IEnumerable<string> SupportedLanguages
        {
            set
            {
                // Replaces the whole set and compares entries case-insensitively. A null value
                // makes the HashSet constructor throw ArgumentNullException.
                _supportedLanguageSet = new HashSet<string>(value, StringComparer.OrdinalIgnoreCase);
            }
        }

        public string Language
        {
            get
            {
                // A null or empty stored value counts as unset. With UI culture de-DE and
                // supported {en, de} the result is de; with only {en} it is en.
                return string.IsNullOrEmpty(_language)
                    ? ResolveLanguage()
                    : _language;
            }
            set
            {
                _language = value;
            }
        }

        private string ResolveLanguage()
        {
            var language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return _supportedLanguageSet.Contains(language)
                ? language
                : DEFAULT_LANGUAGE;
        }
    }
}
