namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules
{
    using DorvaLin.Core.Framework.Data;
    using LorleRix.DomainEntity;


    /// <summary>
    /// Context for a pass triggered by a change of a source field: the changed field is the source
    /// and its old value comes from the change event, when the event carries one.
    /// </summary>
    public class ValueChangedValueDerivationContext : IValueDerivationContext
    {
        private readonly ValueChangedEventArgs _eventArgs;

        public ICoreDataObject CoreDataObject => _eventArgs.CoreDataObject;

        public FieldName SourceFieldName => _eventArgs.FieldName;

        public bool HasOldValue => _eventArgs.HasOldValue;

        public ValueChangedValueDerivationContext(ValueChangedEventArgs eventArgs)
        {
            _eventArgs = eventArgs;
        }


        public T GetOldValue<T>()
        {
            return _eventArgs.GetOldValue<T>();
        }


        public T GetValue<T>(FieldName fieldName)
        {
            return CoreDataObject[fieldName].GetValue<T>();
        }
    }
}
