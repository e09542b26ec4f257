/*
 * Answers, per object type name, whether it is editable and whether it is supported for data
 * objects or views.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.OpenSync
{
    public interface IOpenSyncConfiguration
    {
        bool IsEditable(ObjectTypeName objectTypeName);

        bool IsSupportedObjectTypeNameForDataObjects(ObjectTypeName objectTypeName);

        bool IsSupportedObjectTypeNameForViews(ObjectTypeName objectTypeName);
    }
}
