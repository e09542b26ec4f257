/*
 * A script module that exposes each translation key of an in-app definition as an undefined
 * property, with a ScriptTranslationValue as the value. Its strategy marks one instance as reused
 * on all contexts. A definition without translations exposes no names, and every lookup falls back
 * to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Modules;

namespace DorvaLin.Core.Framework.Scripting.Translation
{
    [ScriptObjectWithUndefinedProperties]
    public class ScriptInAppTranslationsModuleObject : ScriptModuleObjectBase
    {
        public override ScriptModuleObjectReusingStrategy ReusingStrategy => ScriptModuleObjectReusingStrategy.ReusedOnAllContexts;

        private readonly InAppDefinition _inAppDefinition;

        public ScriptInAppTranslationsModuleObject(InAppDefinition inAppDefinition)
        {
            _inAppDefinition = inAppDefinition;
        }

        public override IEnumerable<string> GetUndefinedPropertyNames()
        {
            // A null translations dictionary gives an empty name list instead of null.
            return _inAppDefinition.Translations?.Keys ?? Enumerable.Empty<string>();
        }

        public override object GetUndefinedPropertyValue(string propertyName)
        {
            if (_inAppDefinition.Translations != null && _inAppDefinition.Translations.ContainsKey(propertyName))
            {
                // A new wrapper is made on every access; nothing is cached.
                return new ScriptTranslationValue(_inAppDefinition.Translations[propertyName]);
            }

            // An unknown key, or a definition without translations, falls back to the base
            // behaviour.
            return base.GetUndefinedPropertyValue(propertyName);
        }
    }
}
