/*
 * Before an opportunity is saved on the Open backend, removes the Gguid field from each
 * not-yet-persisted dependent object in dirty dependent collections, then continues with the base
 * save hook.
 */
using System.Linq;
using System.Threading.Tasks;

using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;

using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("GWOPPORTUNITY", EditingOnly = true, Backend = XrmBackend.Open)]
    public class OpportunityRemoveTransientPositionGuidListenerOpen : CoreDataObjectListenerBase
    {
        public override Task OnBeforeSave(ICoreDataObject coreDataObject)
        {
            var transientPositions = coreDataObject.DependentObjects.DirtyDependentObjectCollections.SelectMany(dependentObjects => dependentObjects.GetObjects(false).Where(item => !item.IsPersisted));
            foreach (var position in transientPositions)
            {
                // The field itself is removed from the wrapped data object, not merely set to
                // null.
                position.WrappedDataObject.RemoveField(FieldNames.Gguid);
            }

            return base.OnBeforeSave(coreDataObject);
        }
    }
}
