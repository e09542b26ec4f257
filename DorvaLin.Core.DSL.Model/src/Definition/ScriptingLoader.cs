/*
 * Finds the first apps JSON document whose scripting section has a globalLibraries entry. Its ref
 * and hash become the library bundle of the returned scripting definition.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Constraint;
using DorvaLin.Core.DSL.Model.Scripting;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public class ScriptingLoader : IScriptingLoader
    {
        #region Public Methods

        public ScriptingDefinition Load(IEnumerable<AppsJson> definitionsJsonArrayList)
        {
            // Null documents and documents without a scripting section are skipped. The query is
            // lazy, so the loop evaluates it only up to the first match.
            var scriptingDefinition = definitionsJsonArrayList.Select(appsJson => appsJson?.Scripting)
                .Where(scripting => (scripting != null));

            foreach (var scripting in scriptingDefinition)
            {
                var globalLibraries = scripting["globalLibraries"];
                if (globalLibraries != null)
                {
                    // A missing ref or hash key reads as null. Later documents are never consulted
                    // after a match, so the earliest one in the sequence wins.
                    string reference = globalLibraries.Value<string>("ref");
                    string hash = globalLibraries.Value<string>("hash");

                    Scripting.ScriptingLibraryBundleDefinition scriptingLibraryBundleDefinition = new ScriptingLibraryBundleDefinition(reference, hash);
                    return new ScriptingDefinition(scriptingLibraryBundleDefinition);
                }
            }

            // With no globalLibraries in any document, including an empty sequence, the definition
            // carries a null bundle.
            return new ScriptingDefinition(null);
        }

        #endregion
    }
}
