/*
 * Computes the default icon of tasks on the Open backend. Milestones get the object-type icon with
 * the milestone variant, and all other tasks get the plain object-type icon. The milestone flag is
 * declared as the handler's only dependency.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public sealed class TaskIconFieldHandlerOpen : ComputedFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Task;
        public override FieldName FieldName => FieldNames.DefaultIcon;

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // A null milestone flag counts as false.
            return dependentFields.GetValue<bool?>(FieldNames.Task.IsMilestone) == true
                ? CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName, "milestone")
                : CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName, null);
        }

        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FieldNames.Task.IsMilestone);
    }
}
