using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Journal;
using LorleRix.DomainEntity.Tagging;
using LorleRix.DomainEntity.Crafty.Icons;
using LorleRix.DomainEntity.Crafty.Scripting;

namespace DorvaLin.Core.Storage.Common.Backend
{
    /// <summary>
    /// This is a decorator for a combined backend. The methods that are not overwritten work as if they
    /// were called on the combined backend instance.
    /// </summary>
    public abstract partial class CombinedBackendDecorator:IBackend, ICommonBackend, IMetadataBackend
    {
        #region IBackend Members

        #endregion
    }
}
