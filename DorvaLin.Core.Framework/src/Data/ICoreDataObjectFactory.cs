/*
 * Creates data object wrappers: complete, partial, new or cloned for editing, dependent ones tied
 * to a parent, and mass-data lists from a domain list or empty. The object type is optional for
 * dependent, partial and mass-data creation.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data
{
    public interface ICoreDataObjectFactory
    {
        ICoreDataObject Create(IDataObject completeDataObject, ObjectType objectType);

        ICoreDataObject CreateNewForEditing(ObjectType objectType);

        /// <summary>
        /// Like the previous overload, but starts the new object with preset field values.
        /// </summary>
        ICoreDataObject CreateNewForEditing(ObjectType objectType, DataObjectFieldValues presetFieldValues);

        ICoreDataObject CloneForEditing(ICoreDataObject originalCoreDataObject);

        /// <summary>
        /// isNew tells the factory whether the wrapped dependent object is new.
        /// </summary>
        IDependentCoreDataObject CreateDependent(
            ICoreDataObject parentCoreDataObject, IDataObject dependentDataObjectToWrap, bool isNew,
            ObjectType objectType = null);

        IDependentCoreDataObject CloneDependentForEditing(IDependentCoreDataObject originalDependentCoreDataObject);

        ICoreDataObject CreatePartial(IDataObject partialDataObject, ObjectType objectType = null);

        ICoreMassData CreateEmptyCoreMassData();

        ICoreMassData CreateCoreMassData(IDataObjectList dataObjectListToWrap, ObjectType objectType = null);
    }
}
