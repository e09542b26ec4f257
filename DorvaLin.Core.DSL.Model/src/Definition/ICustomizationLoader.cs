using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.InApp.Customization;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Definition
{
    /// <summary>
    /// Unlike the command and object-type loaders, this one receives every definition, not one
    /// token.
    /// </summary>
    public interface ICustomizationLoader
    {
        /// <summary>
        /// Loads and merges the customization definition from the jsonApplicationDefinitions.
        /// </summary>
        ICustomizationDefinition Load(IEnumerable<AppsJson> definitionsJsonArrayList);
    }
}
