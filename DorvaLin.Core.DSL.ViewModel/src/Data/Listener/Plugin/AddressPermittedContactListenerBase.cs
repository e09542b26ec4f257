/*
 * Adds contact methods to an address's permitted-contact field as the user fills in contact data,
 * and tells the user which ones were added. When a data object is set and the feature flag allows
 * it, setup passes on to the base class. MapValues reads the field's possible values into an
 * index-keyed map, and the subscribe hook attaches handlers to the fax, email, phone, mobile,
 * street-address and post-box fields. Each handler checks its own field or field group for content
 * and then calls AddTypeAsPermittedContactMethod with the matching map entry, which merges any new
 * methods into the field's suggested value and raises a notification. Handlers for the indexed
 * address and post-box fields are kept in lists so the very same delegates can be detached again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    /// <summary>
    /// Subclasses supply the handling for phone fields 2 and 3; all other contact fields are wired
    /// here.
    /// </summary>
    public abstract class AddressPermittedContactListenerBase : AddressFieldListenerBase
    {
        /// <summary>
        /// Gate checked in OnDataObjectSet; when the feature is unavailable the base setup is
        /// skipped.
        /// </summary>
        private readonly IFeatureSet _featureSet;

        /// <summary>
        /// One list per indexed field group; entry k holds the handler created for field index k+1,
        /// so RemoveListeners can detach the same delegate instance that was attached, since a
        /// newly built lambda would not match it.
        /// </summary>
        private readonly List<ValueChangedEventHandler> _townEventHandlerList = new List<ValueChangedEventHandler>();
        private readonly List<ValueChangedEventHandler> _zipEventHandlerList = new List<ValueChangedEventHandler>();
        private readonly List<ValueChangedEventHandler> _streetEventHandlerList = new List<ValueChangedEventHandler>();
        private readonly List<ValueChangedEventHandler> _POBoxTownEventHandlerList = new List<ValueChangedEventHandler>();
        private readonly List<ValueChangedEventHandler> _POBoxZipEventHandlerList = new List<ValueChangedEventHandler>();
        private readonly List<ValueChangedEventHandler> _POBoxEventHandlerList = new List<ValueChangedEventHandler>();

        /// <summary>
        /// Keys into PossiblePermittedContacts, which is keyed by position in the field's
        /// possible-values list, so each handler relies on that list holding its method at this
        /// position.
        /// </summary>
        protected const int EMAIL = 0;
        protected const int MAIL = 1;
        protected const int FAX = 2;
        protected const int PHONE = 3;
        protected const int SMS_MOBILE = 4;

        protected AddressPermittedContactListenerBase(IWindowManager windowManager, IFeatureSet featureSet) : base(windowManager)
        {
            _featureSet = featureSet;
        }

        /// <summary>
        /// Receives changes of phone fields 2 and 3, which are kept apart from the other phone
        /// fields in both subscribe and unsubscribe.
        /// </summary>
        protected abstract void OnMobileFieldChanged(object sender, ValueChangedEventArgs eventargs);   

        /// <summary>
        /// Position-to-database-value map rebuilt by MapPermittedContactValues; IsMapValid accepts
        /// it only with exactly five entries, one per constant above.
        /// </summary>
        protected Dictionary<int, string>  PossiblePermittedContacts { get; private set; }

        /// <summary>
        /// This listener writes only the permitted-contact field.
        /// </summary>
        public override IEnumerable<FieldName> FieldNamesToWrite => new List<FieldName> { FieldNames.Address.PermittedContactMethod };

        /// <summary>
        /// With the feature off the base call is skipped, so the object gets none of this
        /// listener's base setup.
        /// </summary>
        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            if (!_featureSet.AutomaticallyAddPermittedContactMethods.IsAvailable)
            {
                return;
            }
            base.OnDataObjectSet(coreDataObject);
        }

        protected override void MapValues()
        {
            MapPermittedContactValues(Address[FieldNames.Address.PermittedContactMethod]);
        }

        /// <summary>
        /// A list of four or six possible values fails here, even if its first five line up with
        /// the constants.
        /// </summary>
        internal override bool IsMapValid()
        {
            return PossiblePermittedContacts.Count == 5;
        }

        protected override void SubscribeToFieldChanges()
        {
            ListenToAllField(FieldNames.Address.Fax.AllFieldNames, OnFaxFieldChanged);
            ListenToAllField(FieldNames.Address.Email.AllFieldNames, OnEmailFieldChanged);

            // Phone fields 2 and 3 are split off so they reach OnMobileFieldChanged instead of
            // OnPhoneFieldChanged; UnSubscribeToFieldChanges builds the same split so each handler
            // is removed from the fields it was added to.
            var secondAndThirdPhoneFields = new List<FieldName>
            {
                FieldNames.Address.Phone.Index(2),
                FieldNames.Address.Phone.Index(3)
            };
            var allPhoneFieldsButSecondAndThird = FieldNames.Address.Phone.AllFieldNames.Except(secondAndThirdPhoneFields);
            ListenToAllField(allPhoneFieldsButSecondAndThird, OnPhoneFieldChanged);
            ListenToAllField(secondAndThirdPhoneFields, OnMobileFieldChanged);

            ListenToAllAddressRelatedFields();
            ListenToAllPoBoxRelatedFields();
        }

        protected override void UnSubscribeToFieldChanges()
        {
            RemoveListenerFromAllFields(FieldNames.Address.Fax.AllFieldNames, OnFaxFieldChanged);
            RemoveListenerFromAllFields(FieldNames.Address.Email.AllFieldNames, OnEmailFieldChanged);

            var secondAndThirdPhoneFields = new List<FieldName>
            {
                FieldNames.Address.Phone.Index(2),
                FieldNames.Address.Phone.Index(3)
            };
            var allPhoneFieldsButSecondAndThird = FieldNames.Address.Phone.AllFieldNames.Except(secondAndThirdPhoneFields);
            RemoveListenerFromAllFields(allPhoneFieldsButSecondAndThird, OnPhoneFieldChanged);
            RemoveListenerFromAllFields(secondAndThirdPhoneFields, OnMobileFieldChanged);

            RemoveListenerFromAllAddressRelatedFields();
            RemoveListenerFromPoBoxRelatedFields();
        }

        /// <summary>
        /// A fresh map replaces any earlier one, so mapping again does not make Add fail on
        /// duplicate keys. Example: possible values in the order A, B, C give {0:A, 1:B, 2:C}.
        /// </summary>
        private void MapPermittedContactValues(ICoreField coreField)
        {
            PossiblePermittedContacts = new Dictionary<int, string>();
            var possibleValues = coreField.Definition.PossibleValues;
            for (var i = 0; i < possibleValues.Count; i++)
            {
                var possibleValue = possibleValues.GetByIndex(i).GetDatabaseValue<string>();
                PossiblePermittedContacts.Add(i, possibleValue);
            }
        }

        /// <summary>
        /// Only a field that now has content adds the method; clearing a fax field removes nothing.
        /// </summary>
        private void OnFaxFieldChanged(object sender, ValueChangedEventArgs eventargs)
        {
            if (!FieldHasValue(sender))
            {
                return;
            }
            AddTypeAsPermittedContactMethod(PossiblePermittedContacts[FAX]);
        }

        private void OnEmailFieldChanged(object sender, ValueChangedEventArgs eventargs)
        {
            if (!FieldHasValue(sender))
            {
                return;
            }
            AddTypeAsPermittedContactMethod(PossiblePermittedContacts[EMAIL]);
        }

        private void OnPhoneFieldChanged(object sender, ValueChangedEventArgs eventargs)
        {
            if (!FieldHasValue(sender))
            {
                return;
            }
            AddTypeAsPermittedContactMethod(PossiblePermittedContacts[PHONE]);
        }
        
        private void ListenToAllAddressRelatedFields()
        {
            ListenToAddressRealtedChange(FieldNames.Address.Town, _townEventHandlerList);
            ListenToAddressRealtedChange(FieldNames.Address.Zip, _zipEventHandlerList);
            ListenToAddressRealtedChange(FieldNames.Address.Street, _streetEventHandlerList);
        }

        private void ListenToAllPoBoxRelatedFields()
        {
            ListenToPOBoxRealtedChange(FieldNames.Address.POBoxTown, _POBoxTownEventHandlerList);
            ListenToPOBoxRealtedChange(FieldNames.Address.POBoxZip, _POBoxZipEventHandlerList);
            ListenToPOBoxRealtedChange(FieldNames.Address.POBox, _POBoxEventHandlerList);
        }

        /// <summary>
        /// Field indexes run from 1 to MaxFieldIndex inclusive; each index gets its own closure so
        /// the handler knows which town, zip and street triple to check.
        /// </summary>
        private void ListenToAddressRealtedChange(IndexedFieldName fieldName, List<ValueChangedEventHandler> listOfListeners)
        {
            for (var i = 1; i <= fieldName.MaxFieldIndex; ++i)
            {
                // The handler is stored before it is attached, keeping its list position equal to
                // the field index minus one.
                var valueChangedEventHandler = CreateAddressFieldChangeListener(i);
                listOfListeners.Add(valueChangedEventHandler);
                ListenToFieldChanges(fieldName.Index(i), valueChangedEventHandler);
            }
        }

        private void ListenToPOBoxRealtedChange(IndexedFieldName fieldName, List<ValueChangedEventHandler> listOfListeners)
        {
            for (var i = 1; i <= fieldName.MaxFieldIndex; ++i)
            {
                var valueChangedEventHandler = CreatePoBoxFieldChangeListener(i);
                listOfListeners.Add(valueChangedEventHandler);
                ListenToFieldChanges(fieldName.Index(i), valueChangedEventHandler);
            }
        }

        private void RemoveListenerFromAllAddressRelatedFields()
        {
            RemoveListeners(FieldNames.Address.Town, _townEventHandlerList);
            RemoveListeners(FieldNames.Address.Zip, _zipEventHandlerList);
            RemoveListeners(FieldNames.Address.Street, _streetEventHandlerList);
        }

        private void RemoveListenerFromPoBoxRelatedFields()
        {
            RemoveListeners(FieldNames.Address.POBoxTown, _POBoxTownEventHandlerList);
            RemoveListeners(FieldNames.Address.POBoxZip, _POBoxZipEventHandlerList);
            RemoveListeners(FieldNames.Address.POBox, _POBoxEventHandlerList);
        }

        /// <summary>
        /// Handlers are looked up by position i-1, matching the order they were added.
        /// ElementAtOrDefault yields null for a missing position, so a call without a prior
        /// subscribe, or with a shorter list, skips those indexes instead of throwing. Clearing
        /// afterwards keeps a later subscribe from appending to stale handlers.
        /// </summary>
        private void RemoveListeners(IndexedFieldName fieldName, List<ValueChangedEventHandler> listOfListeners)
        {
            for (var i = 1; i <= fieldName.MaxFieldIndex; ++i)
            {
                var index = i - 1;
                if (listOfListeners.ElementAtOrDefault(index) == null)
                {
                    continue;
                }
                DoNotListenToFieldChanges(fieldName.Index(i), listOfListeners[index]);
            }
            listOfListeners.Clear();
        }

        private ValueChangedEventHandler CreateAddressFieldChangeListener(int index)
        {
            return (s, e) => OnAddressRelatedFieldChanged(index);
        }

        /// <summary>
        /// Mail is added only when all three parts of the same index are filled; whitespace counts
        /// as empty. Example: town and zip filled at index 2 but street " " at index 2 adds nothing
        /// until that street gets text.
        /// </summary>
        private void OnAddressRelatedFieldChanged(int index)
        {
            var townFieldValueExists = !string.IsNullOrWhiteSpace(Address[FieldNames.Address.Town.Index(index)].GetValue<string>());
            var zipCodeFieldValueExists = !string.IsNullOrWhiteSpace(Address[FieldNames.Address.Zip.Index(index)].GetValue<string>());
            var streetFieldValueExists = !string.IsNullOrWhiteSpace(Address[FieldNames.Address.Street.Index(index)].GetValue<string>());
            if (!(townFieldValueExists && streetFieldValueExists && zipCodeFieldValueExists))
            {
                return;
            }
            AddTypeAsPermittedContactMethod(PossiblePermittedContacts[MAIL]);
        }

        private ValueChangedEventHandler CreatePoBoxFieldChangeListener(int index)
        {
            return (s, e) => OnPoBoxRelatedFieldChanged(index);
        }

        /// <summary>
        /// Same rule as for street addresses, with the post box taking the street's place.
        /// </summary>
        private void OnPoBoxRelatedFieldChanged(int index)
        {
            var townFieldValueExists = !string.IsNullOrWhiteSpace(Address[FieldNames.Address.POBoxTown.Index(index)].GetValue<string>());
            var zipCodeFieldValueExists = !string.IsNullOrWhiteSpace(Address[FieldNames.Address.POBoxZip.Index(index)].GetValue<string>());
            var poBoxFieldValueExists = !string.IsNullOrWhiteSpace(Address[FieldNames.Address.POBox.Index(index)].GetValue<string>());
            if (!(townFieldValueExists && poBoxFieldValueExists && zipCodeFieldValueExists))
            {
                return;
            }
            AddTypeAsPermittedContactMethod(PossiblePermittedContacts[MAIL]);
        }

        /// <summary>
        /// Without any right on the field, or with no suggested-value object to write to, the call
        /// does nothing. Otherwise each requested database value is resolved to a possible value,
        /// only those not already present are kept, and the field is set to the old list united
        /// with them. The notification lists the display names of just the added methods; when
        /// nothing is new there is neither a write nor a notification.
        /// </summary>
        protected void AddTypeAsPermittedContactMethod(params string[] newValues)
        {
            var field = Address[FieldNames.Address.PermittedContactMethod];
            if (field.Right <= FieldRight.NoRight)
            {
                return;
            }
            var suggestedValue = field.GetValue<ISuggestedValue>();
            if (suggestedValue == null)
            {
                return;
            }
            // A null values list counts as no methods yet. Every requested method is then new.
            var oldContactMethods = suggestedValue.Values?.ToList();
            var addedMethods = NewAllowedContactMethods(newValues, oldContactMethods);
            if (addedMethods.Count == 0)
            {
                return;
            }
            // Union keeps the existing entries first and appends the new methods; with no old list
            // the new ones stand alone.
            suggestedValue.Set(oldContactMethods?.Union(addedMethods) ?? addedMethods);
            ShowNotification(addedMethods.Select(addedValue => addedValue.GetDisplayValue<string>()).ToList());
        }

        /// <summary>
        /// New values are checked only against the existing list, not against each other.
        /// </summary>
        private List<IPossibleValue> NewAllowedContactMethods(string[] newValues, List<IPossibleValue> oldContactMethods)
        {
            var addedContactMethods = new List<IPossibleValue>();
            foreach (var v in newValues)
            {
                var newValue = NewContactMethodPossibleValue(v);
                if (oldContactMethods == null || !oldContactMethods.Contains(newValue))
                {
                    addedContactMethods.Add(newValue);
                }
            }
            return addedContactMethods;
        }

        /// <summary>
        /// Matching is by database value ignoring case, so "fax" and "FAX" find the same possible
        /// value; with no definition, no possible values or no match the result is null.
        /// </summary>
        private IPossibleValue NewContactMethodPossibleValue(string newValue)
        {
            var definition = Address[FieldNames.Address.PermittedContactMethod].Definition;
            var possibleValues = definition?.PossibleValues;
            return possibleValues?.FirstOrDefault(value => string.Equals(newValue, value.GetDatabaseValue<string>(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Example: added methods shown as Fax and Email are joined as "Fax, Email" and placed into
        /// the resource format string.
        /// </summary>
        protected override string AssembleNotificationMessage(List<string> changedFields)
        {
            return string.Format(Strings.NotificationPermittedContactMethodAdded, string.Join(", ", changedFields));
        }
    }
}
