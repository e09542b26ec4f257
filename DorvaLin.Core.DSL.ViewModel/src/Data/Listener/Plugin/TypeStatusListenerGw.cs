/*
 * Clears the status whenever the type changes, for Gw objects of any type. OnCreate caches the
 * type and status fields only when the object type defines both. Otherwise the fields stay null
 * and OnDataObjectSet subscribes nothing.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListenerForAllObjectTypeNamesAttribute(Backend = XrmBackend.Gw,
        EditingOnly = true)]
    public class TypeStatusListenerGw : CoreDataObjectListenerBase
    {
        private ICoreField _typeField;
        private ICoreField _statusField;

        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            var fields = coreDataObject.ObjectTypeDefinition?.Fields;
            if (fields == null ||
                !fields.ContainsKey(FieldNames.GwsType) || !fields.ContainsKey(FieldNames.GwsStatus))
            {
                return;
            }

            _typeField = coreDataObject[FieldNames.GwsType];
            _statusField = coreDataObject[FieldNames.GwsStatus];
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            if (_typeField == null)
            {
                return;
            }

            RegisterToTypeFieldChanges();
        }

        private void RegisterToTypeFieldChanges()
        {
            _typeField.ValueChanged += TypeFieldOnValueChanged;
        }

        private void TypeFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // A batched type change keeps its status. An unbatched one sets the status to null and
            // calls TriggerInputStateChanged on that field.
            if (eventArgs.Batched)
            {
                return;
            }

            _statusField.SetValue((string) null);
            _statusField.TriggerInputStateChanged();
        }
    }
}
