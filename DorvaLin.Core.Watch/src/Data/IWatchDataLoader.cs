/*
 * Declares asynchronous loading of mass data, either from a context item definition or for an
 * object type between a start and an end.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Watch.Data
{
    public interface IWatchDataLoader
    {
        Task<ICoreMassData> LoadMassDataAsync(MassDataContextItemDefinition definition, int count = 10, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Count defaults to 10 and the token to null; this overload also takes ordering, extra
        /// fields and an optional team filter.
        /// </summary>
        Task<ICoreMassData> LoadMassDataIntervalAsync(ObjectType objectType, DateTime start, DateTime end, string orderBy, IReadOnlyCollection<FieldName> additionalFields, int count = 10, TeamFilter teamFilter = null, CancellationToken? cancellationToken = null);
    }
}
