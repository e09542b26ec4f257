/*
 * Makes GWDISTRIBUTION records writable only when their list type is the backend's native
 * distribution-list type.
 */
using System;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Services.DistributionLists;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("GWDISTRIBUTION")]
    public class DistributionListWritableListener : CoreDataObjectListenerBase
    {
        private readonly IBackendDistributionListHandler _backendDistributionListHandler;

        public DistributionListWritableListener(IBackendDistributionListHandler backendDistributionListHandler)
        {
            _backendDistributionListHandler = backendDistributionListHandler;
        }

        public override bool OnWritableQueried(ICoreDataObject coreDataObject)
        {
            // Compares the Type field's display value, not its stored key, using string equality
            // from the handler's NativeDistributionListType.
            var type = coreDataObject[LorleRix.DomainEntity.FieldNames.EmailDistributionList.Type].DisplayValue;
            return _backendDistributionListHandler.NativeDistributionListType.Equals(type);
        }
    }
}
