/*
 * For the Open backend, strips three fields from the wrapped data object when it is set and again
 * before saving, so those values are absent from the save. Before saving it also fills an empty
 * OpportunityGuid from the parent's GGUID, then removes the fields and hands on to the base save
 * step.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.Backend.Server;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("GWOPPORTUNITYPOS", Backend = XrmBackend.Open, EditingOnly = true)]
    public class OpportunityPositionModifyFieldsListenerOpen : CoreDataObjectListenerBase
    {
        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            RemoveFieldsNotAcceptedByTheServer(coreDataObject);
        }

        public override Task OnBeforeSave(ICoreDataObject coreDataObject)
        {
            SetOpportunityGuid(coreDataObject);

            RemoveFieldsNotAcceptedByTheServer(coreDataObject);

            return base.OnBeforeSave(coreDataObject);
        }

        void SetOpportunityGuid(ICoreDataObject coreDataObject)
        {
            // Only fills the field when the position has a parent with a GGUID and no opportunity
            // GUID yet, so an existing value is never overwritten.
            if(coreDataObject is IDependentCoreDataObject positionCoreDataObject &&
               positionCoreDataObject.Parent?.GGUID != null &&
               coreDataObject[FieldNames.OpportunityPosition.OpportunityGuid].GetValue<GUID>() == null)
            {
                coreDataObject[FieldNames.OpportunityPosition.OpportunityGuid].SetValue(positionCoreDataObject.Parent.GGUID);
            }
        }

        void RemoveFieldsNotAcceptedByTheServer(ICoreDataObject coreDataObject)
        {
            // Running this again before save also drops any of these fields set after the object
            // was loaded.
            coreDataObject.WrappedDataObject.RemoveField(FieldNames.ForeignEditPermission);
            coreDataObject.WrappedDataObject.RemoveField(FieldNames.OpportunityPosition.IsGroup);
            coreDataObject.WrappedDataObject.RemoveField(FieldNames.OpportunityPosition.PositionInGroup);
        }
    }
}
