/*
 * Keeps the address's standard e-mail selection in step with the e-mail fields while an address is
 * being edited. MapValues builds a lookup from each e-mail field name to the selection value that
 * points at it, taken from the possible values of the standard e-mail field. OnFieldChanged then
 * uses that lookup on every e-mail field change. It clears the selection when the selected e-mail
 * is emptied, or fills an empty selection with the field just given a value. Each change made this
 * way shows a notification naming the standard e-mail field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Layout;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using FieldNames = LorleRix.DomainEntity.FieldNames.Address;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("ADDRESS", EditingOnly = true)]
    public class AddressStandardEmailListener : AddressFieldListenerBase
    {
        /// <summary>
        /// Keyed by e-mail field name, valued by the selection value that refers to that field;
        /// null until MapValues has run, so OnFieldChanged depends on MapValues being called first.
        /// </summary>
        private Dictionary<string, string> _emailValues;

        public AddressStandardEmailListener(IWindowManager windowManager) : base(windowManager)
        {
        }

        protected override void SubscribeToFieldChanges()
        {
            ListenToAllField(FieldNames.Email.AllFieldNames, OnFieldChanged);
        }

        protected override void UnSubscribeToFieldChanges()
        {
            RemoveListenerFromAllFields(FieldNames.Email.AllFieldNames, OnFieldChanged);
        }

        public override IEnumerable<FieldName> FieldNamesToWrite => new List<FieldName>
        {
            FieldNames.StandardEmailIndex
        };

        /// <summary>
        /// Rebuilds the lookup from the standard e-mail field's definition, so the selection's
        /// possible values decide which e-mail fields are tracked.
        /// </summary>
        protected override void MapValues()
        {
            MapEmailValuesToDisplayValues(Address[FieldNames.StandardEmailIndex]);
        }

        private void MapEmailValuesToDisplayValues(ICoreField coreField)
        {
            // A fresh dictionary each call drops entries from any earlier mapping instead of
            // merging with them.
            _emailValues = new Dictionary<string, string>();
            foreach (IPossibleValue possibleValue in coreField.Definition.PossibleValues)
            {
                // Only numeric database values name an e-mail slot; for example "2" maps to the
                // field name for e-mail index 2, and a non-numeric value is skipped.
                if (int.TryParse(possibleValue.GetDatabaseValue<string>(), out int fieldNameIndex))
                {
                    var fieldName = FieldNames.Email.Index(fieldNameIndex);
                    var displayValue = possibleValue.GetDatabaseValue<string>();
                    // The value stored is the same database text that was parsed, so it can be
                    // compared directly with the selection field's value; Dictionary.Add throws if
                    // two possible values resolve to the same field name, such as "2" and "02".
                    _emailValues.Add((string) fieldName, displayValue);
                }
            }
        }

        private void OnFieldChanged(object sender, ValueChangedEventArgs eventargs)
        {
            var modifiedCoreField = sender as ICoreField;
            // Changes to e-mail fields that no selection value refers to are ignored.
            if (!_emailValues.ContainsKey((string) eventargs.FieldName))
            {
                return;
            }

            // True when the current selection points at the field that just changed.
            var standardEmailChanged = Address[FieldNames.StandardEmailIndex].GetValue<string>() == _emailValues[(string) eventargs.FieldName];
            var wasEmpty = string.IsNullOrEmpty(eventargs.GetOldValue<string>());
            var isEmpty = string.IsNullOrEmpty(modifiedCoreField?.DisplayValue);
            // The selected e-mail going from non-empty to empty clears the selection; for example,
            // with "1" selected, emptying e-mail 1 sets it to "".
            if (standardEmailChanged && !wasEmpty && isEmpty)
            {
                RemoveStandardEmailAddress();
                return;
            }

            // Only an empty selection is filled, so an existing choice is never moved to another
            // e-mail field.
            if (string.IsNullOrEmpty(Address[FieldNames.StandardEmailIndex].GetValue<string>()))
            {
                if (!string.IsNullOrEmpty(modifiedCoreField?.DisplayValue))
                {
                    SetStandardEmailAddress(eventargs.FieldName);
                }
            }
        }

        private void SetStandardEmailAddress(FieldName modifiedFieldName)
        {
            Address[FieldNames.StandardEmailIndex].SetValue(_emailValues[(string) modifiedFieldName]);
            ShowNotification(Address[FieldNames.StandardEmailIndex].Caption);
        }

        private void RemoveStandardEmailAddress()
        {
            Address[FieldNames.StandardEmailIndex].SetValue("");
            ShowNotification(Address[FieldNames.StandardEmailIndex].Caption);
        }

        /// <summary>
        /// Uses only the first changed field name; an empty list passes null to string.Format,
        /// which leaves that placeholder blank.
        /// </summary>
        protected override string AssembleNotificationMessage(List<string> changedFields)
        {
            return string.Format(Base.Resource.Strings.Strings.NotificationSingleFieldChanged, changedFields.FirstOrDefault());
        }
    }
}
