/*
 * Keeps the supported language codes in their given order for enumeration and in a
 * case-insensitive set for lookups; a null or empty input falls back to "en" and "de".
 */
using DorvaLin.Core.Base.Interface;
using System.Collections.Generic;
using System.Linq;
using System;

namespace DorvaLin.Core.CrossApplication
{
    public class AppLanguageRepository : IAppLanguageRepository
    {
        readonly string[] _languages;
        readonly ISet<string> _languageSet;
        
        public IEnumerable<string> Languages
        {
            get { return _languages; }
        }

        public AppLanguageRepository(IEnumerable<string> languages)
        {
            _languages = (languages ?? Enumerable.Empty<string>()).ToArray();

            if (!_languages.Any())
            {
                _languages = new[] {"en", "de"};
            }

            // Ordinal ignore-case makes SupportsLanguage("EN") true for "en"; duplicates collapse
            // here but remain in Languages.
            _languageSet = new HashSet<string>(_languages, StringComparer.OrdinalIgnoreCase);
        }

        public bool SupportsLanguage(string language)
        {
            return _languageSet.Contains(language);
        }
    }
}
