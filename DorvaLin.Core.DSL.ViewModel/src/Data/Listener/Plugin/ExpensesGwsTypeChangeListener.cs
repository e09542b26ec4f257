/*
 * Keeps an expense's keyword in step with its GWS type: when the type field changes outside a
 * batch, a keyword that begins with the old type and a space gets that prefix replaced by the new
 * type. OnDataObjectSet hooks the type field's change event and caches the keyword field that the
 * handler later reads and rewrites.
 */
using System;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("ITDSPESEN", EditingOnly = true)]
    public class ExpensesGwsTypeChangeListener : CoreDataObjectListenerBase
    {
        private ICoreField _gwsTypeField;
        private ICoreField _keywordField;

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            RegisterToGwsTypeFieldChanges(coreDataObject);
            _keywordField = coreDataObject[FieldNames.Keyword];
        }

        private void RegisterToGwsTypeFieldChanges(ICoreDataObject coreDataObject)
        {
            // Only the first call subscribes, so the handler is never attached twice to the type
            // field.
            if (_gwsTypeField == null)
            {
                _gwsTypeField = coreDataObject[FieldNames.GwsType];
                _gwsTypeField.ValueChanged += GwsTypeFieldOnValueChanged;
            }
        }

        private void GwsTypeFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (eventArgs.Batched)
            {
                return;
            }
            var oldGwsType = eventArgs.GetOldValue<string>();
            UpdateKeyword(oldGwsType);
        }

        private void UpdateKeyword(string oldGwsType)
        {
            var gwsType = _gwsTypeField?.GetValue<string>();
            var keyword = _keywordField?.GetValue<string>();
            if (string.IsNullOrEmpty(gwsType) || string.IsNullOrEmpty(keyword))
            {
                return;
            }
            // Example: old "Taxi", new "Train", keyword "taxi to airport" matches ignoring case
            // and becomes "Train to airport"; the required space keeps a keyword like "Taxicab
            // ride" from matching.
            if (keyword.StartsWith(oldGwsType + " ", StringComparison.CurrentCultureIgnoreCase))
            {
                _keywordField.SetValue(gwsType + keyword.Substring(oldGwsType.Length));
            }
        }
    }
}
