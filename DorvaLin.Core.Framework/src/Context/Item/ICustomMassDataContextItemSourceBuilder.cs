/*
 * Configures the sources of a custom mass data item: data objects by Gguid, plain or pageable
 * source delegates, and data objects to exclude by Gguid. Each method returns a builder, so calls
 * can be chained.
 */
using LorleRix.DomainEntity;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface ICustomMassDataContextItemSourceBuilder
    {
        ICustomMassDataContextItemSourceBuilder AddDataObjects(IEnumerable<GUID> gguids);

        ICustomMassDataContextItemSourceBuilder AddDataSource(
            CustomMassDataContextItemSourceDelegate source);

        ICustomMassDataContextItemSourceBuilder AddPageableDataSource(
            CustomMassDataContextItemPageableSourceDelegate source);

        ICustomMassDataContextItemSourceBuilder AddExcludedDataObjects(IEnumerable<GUID> gguids);
    }
}
