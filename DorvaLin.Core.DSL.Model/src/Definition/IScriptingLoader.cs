/*
 * Contract for producing one scripting definition from a sequence of apps JSON documents.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Scripting;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface IScriptingLoader
    {
        #region Public Methods

        ScriptingDefinition Load(IEnumerable<AppsJson> definitionsJsonArrayList);

        #endregion
    }
}
