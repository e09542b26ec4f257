/*
 * Chooses the language code used for backend requests. An explicit non-empty override wins.
 * Otherwise the current UI culture's two-letter ISO name is used if it is in the supported set,
 * and "en" is used if it is not.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LorleRix.Backend
{
    public class BackendLanguageResolver
    {
        public static BackendLanguageResolver Current { get; } = new BackendLanguageResolver();

        private const string DEFAULT_LANGUAGE = "en";
        private HashSet<string> _supportedLanguageSet;
        private string _language;

        public IEnumerable<string> SupportedLanguages
        {
            // Replaces the whole set, with case-insensitive lookups.
            set { _supportedLanguageSet = new HashSet<string>(value, StringComparer.OrdinalIgnoreCase); }
        }

        public String Language
        {
            get
            {
                if (!String.IsNullOrEmpty(_language))
                {
                    return _language;
                }

                return ResolveLanguage();
            }
            // Setting null or empty restores culture-based resolution on the next read.
            set { _language = value; }
        }

        public BackendLanguageResolver()
        {
            // Until this is replaced, every culture resolves to "en".
            SupportedLanguages = new[] { DEFAULT_LANGUAGE };
        }

        /// <summary>
        /// Evaluated on every read, so culture changes apply at once: de-DE gives "de" only if "de"
        /// is supported.
        /// </summary>
        private string ResolveLanguage()
        {
            var twoLetterISOLanguageName = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

            if (!_supportedLanguageSet.Contains(twoLetterISOLanguageName))
            {
                return DEFAULT_LANGUAGE;
            }

            return twoLetterISOLanguageName;
        }
    }
}
