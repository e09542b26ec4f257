using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Data;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Recurrences;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
	public abstract partial class CombinedBackendDecorator : IBackend, ICommonBackend, IMetadataBackend
	{
	}
}
