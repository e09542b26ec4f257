/*
 * Keeps a time record in step with its direct parent in the project-management hierarchy. OnCreate
 * hooks that hierarchy's ParentsChanged event, and each change writes the new parent's object type
 * name and guid into the record. Unbatched changes also carry the keyword over from the parent
 * caption. They also hand SetTypeAsync to ExecuteDeferral, which copies a parent task's type onto
 * the record.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListenerAttribute("ITDTIME",
        EditingOnly = true)]
    public class TimeRecordPrimaryLinkListener : CoreDataObjectListenerBase
    {
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ISpecialHierarchyProvider _specialHierarchyProvider;

        public TimeRecordPrimaryLinkListener(IDataObjectRepository dataObjectRepository,
            ISpecialHierarchyProvider specialHierarchyProvider)
        {
            _dataObjectRepository = dataObjectRepository;
            _specialHierarchyProvider = specialHierarchyProvider;
        }

        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            // Records without the project-management hierarchy get no subscription, so none of the
            // parent logic runs for them.
            if (coreDataObject.Hierarchies.TryGetHierarchy(_specialHierarchyProvider.ProjectManagementHierarchyId, out ICoreHierarchy hierarchy))
            {
                hierarchy.ParentsChanged += OnParentsChanged;
            }
        }

        private void OnParentsChanged(ICoreHierarchy hierarchy, CoreHierarchicalParentsChangedEventArgs eventArgs)
        {
            var coreDataObject = eventArgs.CoreDataObject;
            // The direct parent is the last entry of NewParents. A null or empty list yields null,
            // and null is then written into both parent fields.
            var newDirectParent = eventArgs.NewParents?.LastOrDefault();
            SetPrimaryParentInformation(coreDataObject, newDirectParent);

            // A batched change stops after the parent link is written, so keyword and type are
            // only touched for an unbatched parent change.
            if (eventArgs.Batched)
            {
                return;
            }

            var previousDirectParent = eventArgs.PreviousParents?.LastOrDefault();
            SetKeyword(coreDataObject, newDirectParent, previousDirectParent);


            eventArgs.ExecuteDeferral(() => SetTypeAsync(coreDataObject, newDirectParent));
        }

        private static void SetKeyword(ICoreDataObject coreDataObject,
            ICoreHierarchicalParent newDirectParent,
            ICoreHierarchicalParent previousDirectParent)
        {
            var oldKeyword = coreDataObject[FieldNames.Keyword].GetValue<string>();
            var oldParentDescription = previousDirectParent?.Caption;
            var newParentDescription = newDirectParent?.Caption;

            // The keyword follows the parent only while it still equals the old parent's caption,
            // so a typed-in keyword survives. Example: keyword "Alpha", old caption "Alpha" and
            // new caption "Beta" give "Beta". With no previous parent and no keyword, both sides
            // are null and also match. A blank new caption leaves the keyword as it is.
            if (oldKeyword == oldParentDescription && !string.IsNullOrWhiteSpace(newParentDescription))
            {
                coreDataObject[FieldNames.Keyword].SetValue(newParentDescription);
            }
        }

        private void SetPrimaryParentInformation(ICoreDataObject coreDataObject, ICoreHierarchicalParent newDirectParent)
        {
            coreDataObject[FieldNames.TimeRecord.ParentTableName].SetValue<ObjectTypeName>(newDirectParent?.ObjectType.Name);
            coreDataObject[FieldNames.TimeRecord.ParentGuid].SetValue<GUID>(newDirectParent?.Guid);
        }

        private async Task SetTypeAsync(ICoreDataObject coreDataObject, ICoreHierarchicalParent newDirectParent)
        {
            try
            {
                // Only task parents are looked up, and a null parent fails this comparison. The
                // task's type is copied only when it is non-empty and listed in this record's
                // Types. A BackendException from the lookup leaves the type unchanged.
                if (newDirectParent?.ObjectType.Name == ObjectTypeNames.Task)
                {
                    var task = await _dataObjectRepository.GetAsync(newDirectParent.ObjectType, newDirectParent.Guid);
                    var taskType = task.TypeStatus.Type;
                    if (!string.IsNullOrEmpty(taskType) && coreDataObject.TypeStatus.Types.Contains(taskType))
                    {
                        coreDataObject.TypeStatus.Type = taskType;
                    }
                }
            }
            catch (BackendException)
            {
            }
        }
    }
}
