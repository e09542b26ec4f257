/*
 * Contract for reading command definitions, keyed by string, from one app definition JSON token.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Command;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface ICommandLoader
    {
        #region Public Methods

        IDictionary<string, BaseCommandDefinition> LoadCommands(JToken jsonAppDefinition);

        #endregion
    }
}
