/*
 * A script object for one translation string: get returns the raw text and format fills in
 * numbered placeholders.
 */
using System.Linq;
using System.Text;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Translation
{
    public class ScriptTranslationValue : ScriptObjectBase
    {
        private readonly string _translationValue;

        public ScriptTranslationValue(string translationValue)
        {
            _translationValue = translationValue;
        }

        [ScriptObjectMethod("format")]
        public string Format(params object[] args)
        {
            // With no arguments the text is returned unchanged, placeholders included.
            if (args == null || !args.Any())
            {
                return _translationValue;
            }

            var builder = new StringBuilder(_translationValue);
            for (int i = 0; i < args.Length; i++)
            {
                // Each "{i}" is replaced everywhere it appears; "{0} of {1}" with (3, 5) gives "3
                // of 5". A null argument becomes an empty string, and placeholders without an
                // argument stay as they are.
                builder.Replace("{" + i + "}", args[i]?.ToString() ?? string.Empty);
            }

            return builder.ToString();
        }

        [ScriptObjectMethod("get")]
        public string Get()
        {
            return _translationValue;
        }
    }
}
