using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    /// <summary>
    ///   Address utilities.
    /// </summary>
    public static class AddressUtil
    {
        #region Enums

        /// <summary>
        ///   Determines the address type.
        /// </summary>
        public enum AddressType
        {
            /// <summary>
            ///   Single contact person without company.
            /// </summary>
            SingleContact,

            /// <summary>
            ///   Contact person with Company.
            /// </summary>
            ContactPerson,

            /// <summary>
            ///   Company.
            /// </summary>
            Company
        }

        private enum AddressContactMethod
        {
            Phone,
            MobilePhone,
            Mail
        }

        #endregion

        #region Constants

        private const int GW_CONTACT_METHOD_PHONE_POSSIBLE_VALUE_INDEX = 3;
        private const int GW_CONTACT_METHOD_MAIL_POSSIBLE_VALUE_INDEX = 0;
        private const string SW_CONTACT_METHOD_PHONE_DISPLAY_ID = "Phone";
        private const string SW_CONTACT_METHOD_MOBILE_PHONE_DISPLAY_ID = "MobilePhone";
        private const string SW_CONTACT_METHOD_MAIL_DISPLAY_ID = "Email";

        #endregion

        #region Methods Impl

        /// <summary>
        ///   Gets the address type.
        /// </summary>
        /// <param name="coreDataObject">The address data object.</param>
        /// <returns>The address type.</returns>
        public static AddressType GetAddressType(this ICoreDataObject coreDataObject)
        {
            return GetAddressType(
                fieldName => ContainsField(coreDataObject.ObjectTypeDefinition, fieldName),
                fieldName => GetFieldValue<bool?>(coreDataObject, fieldName),
                fieldName => GetFieldValue<string>(coreDataObject, fieldName));
        }

        /// <summary>
        ///   Gets the address type.
        /// </summary>
        /// <param name="dataObject">The address data object.</param>
        /// <param name="objectTypeDefinition">The address data object type definition.</param>
        /// <returns>The address type.</returns>
        public static AddressType GetAddressType(IDataObject dataObject, IObjectTypeDefinition objectTypeDefinition)
        {
            return GetAddressType(
                fieldName => ContainsField(objectTypeDefinition, fieldName),
                fieldName => GetFieldValue<bool?>(dataObject, fieldName),
                fieldName => GetFieldValue<string>(dataObject, fieldName));
        }

        /// <summary>
        ///   Gets the address type.
        /// </summary>
        /// <param name="dependentFields">The address dependent fields.</param>
        /// <returns>The address type.</returns>
        public static AddressType GetAddressType(IDependentFields dependentFields)
        {
            return GetAddressType(
                fieldName => ContainsField(dependentFields, fieldName),
                fieldName => GetFieldValue<bool?>(dependentFields, fieldName),
                fieldName => GetFieldValue<string>(dependentFields, fieldName));
        }

        private static AddressType GetAddressType(
            Func<FieldName, bool> fieldExistsFunc,
            Func<FieldName, bool?> getBoolFieldFunc,
            Func<FieldName, string> getStringFieldFunc)
        {
            // Schemas with both IsCompany and IsContact flags take priority over the
            // IsOrganisation schema. A missing value in either flag counts as true.
            if (fieldExistsFunc(FieldNames.Address.IsCompany) && fieldExistsFunc(FieldNames.Address.IsContact))
            {
                var isCompany = getBoolFieldFunc(FieldNames.Address.IsCompany).GetValueOrDefault(true);
                var isContact = getBoolFieldFunc(FieldNames.Address.IsContact).GetValueOrDefault(true);
                // IsCompany false wins over IsContact, so a record with both flags false is a
                // ContactPerson.
                if (!isCompany)
                {
                    return AddressType.ContactPerson;
                }

                if (!isContact)
                {
                    return AddressType.Company;
                }

                // Both flags true, or both unset, gives a standalone contact.
                return AddressType.SingleContact;
            }

            if (fieldExistsFunc(FieldNames.Address.IsOrganisation))
            {
                // A missing IsOrganisation value counts as false, so the record is then classified
                // by its primary organisation.
                var isOrganisation = getBoolFieldFunc(FieldNames.Address.IsOrganisation).GetValueOrDefault();
                if (isOrganisation)
                {
                    return AddressType.Company;
                }

                // A person counts as a ContactPerson only when the PrimaryOrganisation field
                // exists and is non-empty; otherwise it is a SingleContact.
                if (fieldExistsFunc(FieldNames.Address.PrimaryOrganisation) &&
                    !string.IsNullOrEmpty(getStringFieldFunc(FieldNames.Address.PrimaryOrganisation)))
                {
                    return AddressType.ContactPerson;
                }

                return AddressType.SingleContact;
            }

            // Records with neither flag schema default to SingleContact.
            return AddressType.SingleContact;
        }

        /// <summary>
        ///   Gets Address information depending on <see cref="AddressType" />.
        /// </summary>
        /// <param name="coreDataObject">The address data object.</param>
        /// <returns>The Address information.</returns>
        public static string GetAddressInfo(ICoreDataObject coreDataObject)
        {
            var caption = coreDataObject[(FieldName) "CAPTION"].GetValue<string>();
            var description = coreDataObject[(FieldName) "DESCRIPTION"].GetValue<string>();

            // Companies show only the caption; for other types the description is appended when
            // present. For example, "Smith" and "Sales" give "Smith, Sales".
            if (GetAddressType(coreDataObject) == AddressType.Company || string.IsNullOrEmpty(description))
            {
                return caption ?? string.Empty;
            }

            // The filter drops a null or empty caption, so the result is never left with a leading
            // ", ".
            return string.Join(", ", new[] {caption, description}.Where(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>
        ///   Gets company name.
        /// </summary>
        /// <param name="coreDataObject">The address data object.</param>
        /// <returns>The company name.</returns>
        public static string GetCompanyName(ICoreDataObject coreDataObject)
        {
            return GetCompanyName(
                fieldName => ContainsField(coreDataObject.ObjectTypeDefinition, fieldName),
                fieldName => GetFieldValue<string>(coreDataObject, fieldName));
        }

        /// <summary>
        ///   Gets company name.
        /// </summary>
        /// <param name="dataObject">The address data object.</param>
        /// <param name="objectTypeDefinition">The address data object type definition.</param>
        /// <returns>The company name.</returns>
        public static string GetCompanyName(IDataObject dataObject, IObjectTypeDefinition objectTypeDefinition)
        {
            return GetCompanyName(
                fieldName => ContainsField(objectTypeDefinition, fieldName),
                fieldName => GetFieldValue<string>(dataObject, fieldName));
        }

        /// <summary>
        ///   Gets company name.
        /// </summary>
        /// <param name="dependentFields">The address dependent fields.</param>
        /// <returns>The company name.</returns>
        public static string GetCompanyName(IDependentFields dependentFields)
        {
            return GetCompanyName(
                fieldName => ContainsField(dependentFields, fieldName),
                fieldName => GetFieldValue<string>(dependentFields, fieldName));
        }

        private static string GetCompanyName(Func<FieldName, bool> fieldExistsFunc, Func<FieldName, string> getStringFieldFunc)
        {
            // With no CompanyName field, the result is empty even if CompanyName2 exists.
            if (!fieldExistsFunc(FieldNames.Address.CompanyName))
            {
                return string.Empty;
            }

            var company = (getStringFieldFunc(FieldNames.Address.CompanyName) ?? string.Empty).Trim();
            if (fieldExistsFunc(FieldNames.Address.CompanyName2))
            {
                // The two parts are joined by a space and the whole is trimmed again, so an empty
                // second part leaves no trailing space. For example, "Acme" and "" give "Acme".
                company = $"{company} {getStringFieldFunc(FieldNames.Address.CompanyName2) ?? string.Empty}".Trim();
            }

            return company;
        }

        /// <summary>
        /// Confirms making phone call if required.
        /// </summary>
        /// <param name="dialogManager">The dialog manager.</param>
        /// <param name="coreDataObject">The address data object.</param>
        /// <param name="phoneFieldName">The phone field name.</param>
        /// <returns>Confirmation result.</returns>
        public static async Task<bool> ConfirmToMakePhoneCallAsync(IDialogManager dialogManager, ICoreDataObject coreDataObject, FieldName phoneFieldName)
        {
            var contactMethod = GetContactMethodForPhoneField(coreDataObject, phoneFieldName);
            return await GetConfirmationResultAsync(dialogManager, coreDataObject, contactMethod);
        }

        /// <summary>
        /// Confirms composing email if required.
        /// </summary>
        /// <param name="dialogManager">The dialog manager.</param>
        /// <param name="coreDataObject">The address data object.</param>
        /// <returns>Confirmation result.</returns>
        public static async Task<bool> ConfirmToComposeEmailAsync(IDialogManager dialogManager, ICoreDataObject coreDataObject)
        {
            return await GetConfirmationResultAsync(dialogManager, coreDataObject, AddressContactMethod.Mail);
        }

        /// <summary>
        /// Gets contact method that corresponds to the given phone field.
        /// </summary>
        /// <param name="coreDataObject">The address data object.</param>
        /// <param name="fieldName">The phone field name.</param>
        /// <returns>The contact method.</returns>
        private static AddressContactMethod GetContactMethodForPhoneField(ICoreDataObject coreDataObject, FieldName fieldName)
        {
            // A null or empty field name falls back to Phone and is never indexed, so the
            // last-character lookup below cannot run on an empty string.
            if (string.IsNullOrEmpty(fieldName?.ToString()))
            {
                return AddressContactMethod.Phone;
            }

            var suggestedValue = coreDataObject[FieldNames.Address.PermittedContactMethod].GetValue<ISuggestedValue>();
            // If the permitted-method list has no "MobilePhone" entry, every phone field is
            // treated as a plain phone, so no mobile-specific check or message is used.
            if (suggestedValue?.PossibleValues?.FindByDisplayId(SW_CONTACT_METHOD_MOBILE_PHONE_DISPLAY_ID) == null)
            {
                return AddressContactMethod.Phone;
            }

            bool isMobilePhoneField;
            // Only the last character of the field name is checked: a name ending in '2', '3' or
            // '9' counts as a mobile phone field, and any other ending counts as a landline.
            var lastFieldChar = fieldName.ToString()[fieldName.ToString().Length - 1];
            switch (lastFieldChar)
            {
                case '2': // Second phone in GW, second mobile phone in SW.
                case '3': // Third phone in GW, third mobile phone in SW.
                case '9': // Mobile phone in GW, first mobile phone in SW.
                    isMobilePhoneField = true;
                    break;
                default:
                    isMobilePhoneField = false;
                    break;
            }

            if (!isMobilePhoneField)
            {
                return AddressContactMethod.Phone;
            }

            return AddressContactMethod.MobilePhone;
        }

        /// <summary>
        /// Gets confirmation result.
        /// </summary>
        /// <param name="dialogManager">The dialog manager.</param>
        /// <param name="coreDataObject">The address data object.</param>
        /// <param name="contactMethod">The contact method for comparing it with the available contact methods.</param>
        /// <returns>Confirmation result.</returns>
        private static async Task<bool> GetConfirmationResultAsync(IDialogManager dialogManager, ICoreDataObject coreDataObject, AddressContactMethod contactMethod)
        {
            // When no interaction is required the action is confirmed without showing a dialog.
            if (!IsUserInteractionRequired(contactMethod, coreDataObject, out var message))
            {
                return true;
            }

            return await GetDialogResultAsync(dialogManager, message);
        }

        /// <summary>
        /// Determines whether to show a dialog, and if it should be shown, gets its message according to the contact method.
        /// </summary>
        /// <param name="contactMethod">The contact method.</param>
        /// <param name="coreDataObject">The address data object.</param>
        /// <param name="message">The message.</param>
        /// <returns>True if a dialog should be shown; otherwise, false.</returns>
        private static bool IsUserInteractionRequired(AddressContactMethod contactMethod, ICoreDataObject coreDataObject, out string message)
        {
            // This holds the Deactivated flag; when it is true a dialog is
            // always needed, even if the method is permitted.
            var isDeactivated = coreDataObject[FieldNames.Address.Deactivated].GetValue<bool>();
            var isContactMethodAllowed = IsContactMethodAllowed(coreDataObject, contactMethod);
            if (!isDeactivated && isContactMethodAllowed)
            {
                message = null;
                return false;
            }

            switch (contactMethod)
            {
                case AddressContactMethod.Phone:
                    // The message depends on whether the contact is deactivated, the method is not
                    // permitted, or both. The neither case returned earlier, so one of these three
                    // always applies here.
                    message = isDeactivated
                        ? isContactMethodAllowed
                            ? Strings.AddressContactPhoneCallContactDeactivatedMessage
                            : Strings.AddressContactPhoneCallContactDeactivatedAndContactTypeNotPermittedMessage
                        : Strings.AddressContactPhoneCallContactTypeNotPermittedMessage;
                    break;
                case AddressContactMethod.MobilePhone:
                    // A deactivated contact whose mobile method is permitted gets the same
                    // deactivated message as a landline call; only the not-permitted variants are
                    // mobile-specific.
                    message = isDeactivated
                        ? isContactMethodAllowed
                            ? Strings.AddressContactPhoneCallContactDeactivatedMessage
                            : Strings.AddressContactMobilePhoneCallContactDeactivatedAndContactTypeNotPermittedMessage
                        : Strings.AddressContactMobilePhoneCallContactTypeNotPermittedMessage;
                    break;
                case AddressContactMethod.Mail:
                    message = isDeactivated
                        ? isContactMethodAllowed
                            ? Strings.AddressContactEmailContactDeactivatedMessage
                            : Strings.AddressContactEmailContactDeactivatedAndContactTypeNotPermittedMessage
                        : Strings.AddressContactEmailContactTypeNotPermittedMessage;
                    break;
                default:
                    message = null;
                    break;
            }

            // A dialog is requested only when a message was chosen; an unknown contact method
            // yields no message and the action goes ahead.
            return !string.IsNullOrEmpty(message);
        }

        /// <summary>
        /// Determines whether the given contact method is allowed for current contact.
        /// </summary>
        /// <param name="coreDataObject">The address data object.</param>
        /// <param name="contactMethod">The contact method.</param>
        /// <returns>True if the given contact method is allowed for current contact; otherwise, false.</returns>
        private static bool IsContactMethodAllowed(ICoreDataObject coreDataObject, AddressContactMethod contactMethod)
        {
            var suggestedValue = coreDataObject[FieldNames.Address.PermittedContactMethod].GetValue<ISuggestedValue>();
            // A missing field or a null value list means no restriction is recorded, so every
            // method is allowed; an empty but present list means nothing was permitted.
            if (suggestedValue?.Values == null)
            {
                return true;
            }

            if (!suggestedValue.Values.Any())
            {
                return false;
            }

            int? possibleValueIndex;
            // The schema is told apart by the possible values: if any possible value has a display
            // id, permission is matched by display id; otherwise it is matched by position in the
            // possible-value list.
            if (suggestedValue.PossibleValues.Any(possibleValue => !string.IsNullOrEmpty(possibleValue.DisplayId)))
            {
                var allowedDisplayIdForCurrentAction =
                    contactMethod == AddressContactMethod.Mail ? SW_CONTACT_METHOD_MAIL_DISPLAY_ID :
                    contactMethod == AddressContactMethod.Phone ? SW_CONTACT_METHOD_PHONE_DISPLAY_ID :
                    contactMethod == AddressContactMethod.MobilePhone ? SW_CONTACT_METHOD_MOBILE_PHONE_DISPLAY_ID :
                    null;

                if (string.IsNullOrEmpty(allowedDisplayIdForCurrentAction))
                {
                    return true;
                }

                // Display ids are compared ignoring case, so "email" in the stored values matches
                // the "Email" constant.
                return suggestedValue.Values.Any(possibleValue => string.Equals(possibleValue.DisplayId, allowedDisplayIdForCurrentAction, StringComparison.OrdinalIgnoreCase));
            }

            // Without display ids, Phone and MobilePhone share index 3 and Mail uses index 0, so a
            // mobile call is allowed exactly when a landline call is.
            possibleValueIndex =
                contactMethod == AddressContactMethod.Mail ? GW_CONTACT_METHOD_MAIL_POSSIBLE_VALUE_INDEX :
                contactMethod == AddressContactMethod.Phone ? GW_CONTACT_METHOD_PHONE_POSSIBLE_VALUE_INDEX :
                contactMethod == AddressContactMethod.MobilePhone ? GW_CONTACT_METHOD_PHONE_POSSIBLE_VALUE_INDEX :
                (int?) null;

            if (!possibleValueIndex.HasValue)
            {
                return true;
            }

            // If the list has fewer entries than the index, for example 2 possible values with
            // index 3, nothing is resolved and the method is allowed rather than blocked.
            var allowedPossibleValueForCurrentAction = suggestedValue.PossibleValues.Count > possibleValueIndex && possibleValueIndex.HasValue ? suggestedValue.PossibleValues.GetByIndex(possibleValueIndex.Value) : null;
            if (allowedPossibleValueForCurrentAction == null)
            {
                return true;
            }

            return suggestedValue.Values.Any(allowedMethod => allowedMethod.Equals(allowedPossibleValueForCurrentAction));
        }

        /// <summary>
        /// Gets dialog result.
        /// </summary>
        /// <param name="dialogManager">The dialog manager.</param>
        /// <param name="message">The message.</param>
        /// <returns>True if accepted; otherwise, false.</returns>
        private static async Task<bool> GetDialogResultAsync(IDialogManager dialogManager, string message)
        {
            var dialogViewModel = DialogBuilder.CreateDialog(Strings.DialogHintTitle, message)
                .WithPositiveAction(Strings.DialogYesButtonText)
                .WithNegativeAction(Strings.DialogNoButtonText)
                .Build();

            var dialogResult = await dialogManager.ShowDialogAsync(dialogViewModel);
            // Only an explicit Yes counts as confirmation; No or any other dialog result cancels
            // the action.
            return dialogResult == DialogResult.Positive;
        }

        /// <summary>
        /// Determines whether has image.
        /// </summary>
        /// <param name="coreDataObject">The core data object.</param>
        /// <returns><c>true</c> if has image; otherwise, <c>false</c></returns>
        public static bool HasImage(ICoreDataObject coreDataObject)
        {
            return HasImage(
                fieldName => ContainsField(coreDataObject.ObjectTypeDefinition, fieldName),
                fieldName => GetFieldValue<string>(coreDataObject, fieldName));
        }

        /// <summary>
        /// Determines whether has image.
        /// </summary>
        /// <param name="dependentFields">The dependent fields.</param>
        /// <returns><c>true</c> if has image; otherwise, <c>false</c></returns>
        public static bool HasImage(IDependentFields dependentFields)
        {
            return HasImage(
                fieldName => ContainsField(dependentFields, fieldName),
                fieldName => GetFieldValue<string>(dependentFields, fieldName));
        }

        private static bool HasImage(Func<FieldName, bool> fieldExistsFunc, Func<FieldName, string> getStringFieldFunc)
        {
            string value = null;
            // ImagePath is checked first, and ImageGuid is consulted only when the path is missing
            // or empty; either non-empty value counts as an image.
            if (fieldExistsFunc(FieldNames.Address.ImagePath))
            {
                value = getStringFieldFunc(FieldNames.Address.ImagePath);
            }

            if (string.IsNullOrEmpty(value) && fieldExistsFunc(FieldNames.Address.ImageGuid))
            {
                value = getStringFieldFunc(FieldNames.Address.ImageGuid);
            }

            return !string.IsNullOrEmpty(value);
        }

        private static bool ContainsField(IObjectTypeDefinition objectTypeDefinition, FieldName fieldName)
        {
            return objectTypeDefinition.Fields.ContainsKey(fieldName);
        }

        private static bool ContainsField(IDependentFields dependentFields, FieldName fieldName)
        {
            // A field counts as present when a definition exists for it, even if its value is
            // null.
            return dependentFields.GetDefinition(fieldName) != null;
        }

        private static T GetFieldValue<T>(ICoreDataObject coreDataObject, FieldName fieldName)
        {
            return coreDataObject[fieldName].GetValue<T>();
        }

        private static T GetFieldValue<T>(IDataObject dataObject, FieldName fieldName)
        {
            return dataObject.GetField<T>(fieldName);
        }

        private static T GetFieldValue<T>(IDependentFields dependentFields, FieldName fieldName)
        {
            return dependentFields.GetValue<T>(fieldName);
        }

        #endregion
    }
}
