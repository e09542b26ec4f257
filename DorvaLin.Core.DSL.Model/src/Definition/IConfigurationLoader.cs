/*
 * Contract for producing one configuration definition from a list of apps JSON documents.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.InApp.Configuration;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface IConfigurationLoader
    {
        IConfigurationDefinition Load(IList<AppsJson> definitionsJsonArrayList);
    }
}
