/*
 * Resolves "$"-prefixed values to strings from the Strings resources in the current UI culture.
 */
using System;
using System.Globalization;
using System.Resources;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.Model.Common
{
    public static class TranslationUtils
    {
        private static readonly ResourceManager ResourceManager = new ResourceManager(typeof(Strings));

        public static bool TryGetTranslationValue(string value, out string translationValue)
        {
            translationValue = null;

            // Null or unprefixed values leave translationValue null, so the method returns false.
            if (value?.StartsWith("$", StringComparison.Ordinal) == true)
            {
                // A missing resource key gives an empty string, so the method still returns true.
                translationValue = ResourceManager.GetString(value.Substring(1),
                    CultureInfo.CurrentUICulture) ?? string.Empty;
            }

            return translationValue != null;
        }
    }
}
