/*
 * Contract for reading object type definitions from one app definition JSON token, returned as a
 * concrete Dictionary keyed by ObjectType.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface IObjectTypeLoader
    {
        #region Public Methods

        Dictionary<ObjectType, ObjectTypeDefinition> LoadObjectTypes(JToken jsonAppDefinition);

        #endregion
    }

}
