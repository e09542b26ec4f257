/*
 * Contract for building one app network definition from a sequence of apps JSON documents.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.InApp.Network;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface IAppNetworkLoader
    {
        #region Public Methods

        AppNetworkDefinition LoadAppNetwork(IEnumerable<AppsJson> appsJsons);

        #endregion
    }
}
