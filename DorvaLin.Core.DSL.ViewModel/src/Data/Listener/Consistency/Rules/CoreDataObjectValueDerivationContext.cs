/*
 * Supplies derivation input straight from a data object's current field values, with no previous
 * value; the derived-value rules use it when they apply themselves to a new object at
 * registration.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules
{
    using DorvaLin.Core.Framework.Data;
    using LorleRix.DomainEntity;

    
    public class CoreDataObjectValueDerivationContext : IValueDerivationContext
    {
        public ICoreDataObject CoreDataObject { get; }

        public FieldName SourceFieldName { get; } = (FieldName) string.Empty;

        public bool HasOldValue => false;

        public CoreDataObjectValueDerivationContext(ICoreDataObject coreDataObject)
        {
            CoreDataObject = coreDataObject;
        }


        public T GetOldValue<T>()
        {
            // HasOldValue is false here, so callers get the type's default, such as null for
            // DateTime?.
            return default(T);
        }


        public T GetValue<T>(FieldName fieldName)
        {
            return CoreDataObject[fieldName].GetValue<T>();
        }
    }
}
