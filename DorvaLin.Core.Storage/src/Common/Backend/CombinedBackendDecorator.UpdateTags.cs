/*
 * Passes a tag update for one object, identified by type name and GUID, to the wrapped
 * CombinedBackend, with the added and removed tags and the optional token unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Property;

namespace DorvaLin.Core.Storage.Common.Backend
{
	public abstract partial class CombinedBackendDecorator : IBackend, ICommonBackend, IMetadataBackend
	{

		public async Task UpdateTags(ObjectTypeName objectTypeName, GUID gguid, IReadOnlyCollection<string> addedTags, IReadOnlyCollection<string> removedTags, CancellationToken? cancellationToken = null)
		{
			// Nothing is checked or merged here, and any exception from CombinedBackend reaches
			// the caller.
			await CombinedBackend.UpdateTags(objectTypeName, gguid, addedTags, removedTags, cancellationToken);
		}
	}
}
