/*
 * Reads the Android address book through the platform contacts content provider and feeds it into
 * the shared import flow of AddressBookHandlerBase. Every public entry point first checks the
 * contacts permission, and returns an empty result when it is not granted. Group and contact lists
 * come from cursor queries over the Groups, Contacts and Data tables. A full import walks a
 * contact cursor, opens each contact's entity rows, and routes each row by its MIME type to a
 * handler. Each handler converts the row into the base class's common types through calls such as
 * AddPhoneData, AddNotes or AddDataAsNotes. Rows with no matching handler are kept as labelled
 * notes, except technical ones.
 */
using Android.Content;
using Android.Database;
using Android.Provider;
using VelreRa.Extensions;
using VelreRa.Storage;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using static DorvaLin.Core.Base.Resource.Strings.Strings;
using static Android.Provider.ContactsContract.CommonDataKinds;
using static Android.Provider.ContactsContract;
using System.Linq;
using System.Threading;

namespace DorvaLin.Android.Core.Features.AddressBookImport
{

    /// <summary>
    /// Android implementation of the address book import; the base class owns record building, and
    /// this class only turns provider rows into calls on it.
    /// </summary>
    public class AddressBookHandler : AddressBookHandlerBase
    {
        /// <summary>
        /// Every content resolver query in this class goes through the process-wide application
        /// context, so no activity is needed; two queries reach it through Application.Context
        /// directly instead.
        /// </summary>
        private Context ApplicationContext => global::Android.App.Application.Context;


        public AddressBookHandler(IDateFormatter dateFormatter) : base(dateFormatter)
        {
        }

        /// <summary>
        /// Only asks the user when the current status is not already Granted, so a repeat call on a
        /// granted device shows no prompt; any status other than Granted after the request yields
        /// false.
        /// </summary>
        public override async Task<bool> CheckRightAsync()
        {
            if (await HasPermission())
            {
                return true;
            }

            return await RequestPermissionAsync();
        }


        private async Task<bool> RequestPermissionAsync()
        {

            // Any result other than Granted, including a denial or a restriction, maps to false.
            return await CrossPermissions.Current.RequestPermissionAsync<ContactsPermission>() == PermissionStatus.Granted;
        }


        private async Task<bool> HasPermission()
        {

            return await CrossPermissions.Current.CheckPermissionStatusAsync<ContactsPermission>() == PermissionStatus.Granted;
        }


        /// <summary>
        /// Builds a light list of display name, company and contact id for picking contacts before
        /// a full import; returns an empty array when the permission is missing.
        /// </summary>
        public override async Task<IReadOnlyList<ImportContactShortInfo>> ReadContactsShortInfoAsync(IAddressBookGroup group)
        {


            await AwaitExtensions.SwitchOffMainThreadAsync();
            if (!await HasPermission())
            {
                return Array.Empty<ImportContactShortInfo>();
            }

            // Both columns are read from Data rows, which carry the owning contact's id and
            // display name on every row.
            var projectionContact = new[] {
                ContactsContract.RawContactsColumns.ContactId,
                                             ContactsContract.Contacts.InterfaceConsts.DisplayName
                                            };

            // Data rows are filtered to group-membership rows so that each contact shows up only
            // through its membership rows. For the all-contacts group no filter is applied, so
            // contacts that belong to no group are included as well.
            string whereClauseContact = group is AddressBookGroupAll ? null : "mimetype='" + ContactsContract.CommonDataKinds.GroupMembership.ContentItemType + "'";
            string[] selectionArgs = null;



            if (group is not AddressBookGroupAll)
            {
                // For group-membership rows, data1 holds the group's row id, so this keeps only
                // members of the requested group; the id goes in as a bound argument rather than
                // as concatenated text.
                whereClauseContact += " AND data1=?";
                selectionArgs = new[] { group.Id?.ToString() };
            }

            var uri = ContactsContract.Data.ContentUri;

            // Queries Data rather than Contacts, so one contact can produce many rows, one per
            // matching data row.
            var cursor = global::Android.App.Application.Context.ContentResolver.Query(uri, projectionContact, whereClauseContact, selectionArgs, null);

            // Keyed by contact id so repeated rows collapse into one entry; for example three Data
            // rows of contact 7 leave a single key "7", holding the display name of the last row
            // read.
            Dictionary<string, string> temp = new Dictionary<string, string>();

            try
            {
                if (!cursor.MoveToFirst())
                {
                    // An empty cursor returns before the company lookup, so that query never runs
                    // with an empty id list.
                    return new List<ImportContactShortInfo>();

                }
                do
                {
                    string contactId = cursor.GetString(cursor.GetColumnIndex(projectionContact[0]));
                    string displayName = cursor.GetString(cursor.GetColumnIndex(projectionContact[1]));
                    temp[contactId] = displayName;

                } while (cursor.MoveToNext());
            }
            finally
            {
                // The cursor is closed in finally, so an exception while reading rows still
                // releases it.
                cursor.Close();
            }

            // One extra query fetches the companies for all collected contacts at once instead of
            // one query per contact.
            var companyInfo = GetCompanyInfoForContacts(temp.Keys.ToList());

            // Convert dictionary to List of ImportContactShortInfo

            List<ImportContactShortInfo> contactInfoList = new List<ImportContactShortInfo>();
            foreach (var (contactId, displayName) in temp)
            {
                // Contacts without an organization row get an empty string, not null, as their
                // company.
                if (companyInfo.TryGetValue(contactId, out string company))
                {
                    contactInfoList.Add(new ImportContactShortInfo(displayName, company, contactId));
                }
                else
                {
                    contactInfoList.Add(new ImportContactShortInfo(displayName, string.Empty, contactId));
                }
            }

            return contactInfoList;
        }




        /// <summary>
        /// Maps contact id to company name using one Data query restricted to organization rows of
        /// the given contacts.
        /// </summary>
        private Dictionary<string, string> GetCompanyInfoForContacts(List<string> contactIds)
        {
            var projection = new[] { ContactsContract.RawContactsColumns.ContactId, ContactsContract.CommonDataKinds.Organization.Company };
            string contactIdsString = string.Join(",", contactIds);
            // The ids are joined into a literal IN list; for ids "3" and "7" the selection becomes
            // contact_id IN (3,7) AND mimetype='<organization item type>'.
            var selection = $"{projection[0]} IN ({contactIdsString}) " +
                $"AND mimetype='{ContactsContract.CommonDataKinds.Organization.ContentItemType}'";

            var uri = ContactsContract.Data.ContentUri;
            var cursor = global::Android.App.Application.Context.ContentResolver.Query(uri, projection, selection, null, null);
            Dictionary<string, string> contactCompanyMap = new Dictionary<string, string>();

            try
            {
                if (!cursor.MoveToFirst())
                {
                    return contactCompanyMap;
                }
                do
                {
                    string contactId = cursor.GetString(cursor.GetColumnIndex(projection[0]));
                    string company = cursor.GetString(cursor.GetColumnIndex(projection[1]));
                    // Organization rows with no company are skipped; if a contact has several rows
                    // with a company, the last one read wins.
                    if (company != null)
                    {
                        contactCompanyMap[contactId] = company;
                    }
                } while (cursor.MoveToNext());
            }
            finally
            {
                cursor.Close();
            }

            return contactCompanyMap;
        }

        /// <summary>
        /// Runs the full import for the group; a null selection means every contact in the group is
        /// imported.
        /// </summary>
        protected override async Task ReadContactsFromPlatformAsync(IAddressBookGroup group, ICrossPlatformFolder contactImageFolder, IEnumerable<string> selectedContactIds)
        {
            if (!await HasPermission())
            {
                return;
            }
            // The cursor work runs on a thread-pool thread; the selection is copied to an array
            // once, so each per-contact lookup scans a fixed list.
            await Task.Run(async () => await ReadContactsAsDataObjectList(group, contactImageFolder, selectedContactIds?.ToArray()));
        }

        protected override async Task<bool> GroupContainsContactsFromPlatformAsync(IAddressBookGroup group)
        {
            // True as soon as the group's cursor has at least one row.
            return await GetNumberOfContactsInGroupFromPlatformAsync(group) > 0;
        }

        /// <summary>
        /// Counts rows of the same cursor the import walks, so the number reflects what an import
        /// of this group would iterate; the work is synchronous and wrapped in a completed task.
        /// </summary>
        protected override Task<int> GetNumberOfContactsInGroupFromPlatformAsync(IAddressBookGroup group, CancellationToken? cancellationToken = null)
        {
            ICursor cursor = null;
            try
            {
                // The column indexes are not needed for a count, so both out values are discarded.
                cursor = CreateContactListCursor(group, out var _, out var _);
                if (!cursor.MoveToFirst())
                {
                    // An empty cursor gives zero without reading Count.
                    return Task.FromResult<int>(0);
                }

                return Task.FromResult(cursor.Count);


            }
            finally
            {
                cursor?.Close();
            }


        }

        /// <summary>
        /// Walks the group's contact cursor and processes each row as one contact, awaiting each
        /// before moving the cursor on.
        /// </summary>
        private async Task ReadContactsAsDataObjectList(IAddressBookGroup group, ICrossPlatformFolder contactImageFolder, string[] selectedContactIds)
        {
            // Only the contact id column index is needed here; the display name comes later from
            // the contact's own name rows.
            var contactListCursor = CreateContactListCursor(group, out var contactIdColumnIndex, out _);
            if (!contactListCursor.MoveToFirst())
            {
                return;
            }
            do
            {
                await ProcessIndividualContact(contactListCursor, contactIdColumnIndex, contactImageFolder, selectedContactIds);
            } while (contactListCursor.MoveToNext());
            contactListCursor.Close();
        }

        /// <summary>
        /// Chooses the cursor by group kind: the all-contacts group reads the Contacts table, any
        /// other group reads its membership rows from Data. Both report the same column positions.
        /// </summary>
        private ICursor CreateContactListCursor(IAddressBookGroup group, out int contactIdColumnIdex, out int contactDisplayNameColumnIdex)
        {
            if (group is AddressBookGroupAll)
            {
                return CreateAllContactsCursor(out contactIdColumnIdex, out contactDisplayNameColumnIdex);
            }

            // A real group's Id is cast to long here.
            return CreateContactsOfAGroupCursor((long)group.Id, out contactIdColumnIdex, out contactDisplayNameColumnIdex);

        }

        private ICursor CreateAllContactsCursor(out int contactIdColumnIdex, out int contactDisplayNameColumnIdex)
        {
            var uri = ContactsContract.Contacts.ContentUri;
            var projection = new[] { ContactsContract.Contacts.InterfaceConsts.Id, ContactsContract.Contacts.InterfaceConsts.DisplayName };

            // These indexes follow the projection order above; changing the projection means
            // updating them.
            contactIdColumnIdex = 0;
            contactDisplayNameColumnIdex = 1;
            return ApplicationContext.ContentResolver.Query(uri, projection, null, null, null);

        }

        private ICursor CreateContactsOfAGroupCursor(long groupId, out int contactIdColumnIdex, out int contactDisplayNameColumnIdex)
        {
            // The Data table is used because group membership is stored as data rows, one per
            // membership.
            var uri = ContactsContract.Data.ContentUri;
            var projection = new[] { ContactsContract.RawContactsColumns.ContactId, ContactsContract.Contacts.InterfaceConsts.DisplayName };



            contactIdColumnIdex = 0;
            contactDisplayNameColumnIdex = 1;

            // Here the group id is concatenated into the selection text, and data1 of a membership
            // row is the group's row id.
            string whereClauseContact = "data1=" + groupId.ToString() + " AND mimetype='" + ContactsContract.CommonDataKinds.GroupMembership.ContentItemType + "'";
            return ApplicationContext.ContentResolver.Query(uri, projection, whereClauseContact, null, null);

        }




        /// <summary>
        /// Turns one contact cursor row into one imported record, unless a selection is given and
        /// does not include this contact.
        /// </summary>
        private async Task ProcessIndividualContact(ICursor contactListCursor, int contactIdColumnIndex, ICrossPlatformFolder contactImageFolder, string[] selectedContactIds)
        {
            var contactId = contactListCursor.GetInt(contactIdColumnIndex);
            // Ids are compared as strings, so the selection must hold plain decimal contact ids
            // such as "42" to match.
            if (selectedContactIds != null && !selectedContactIds.Contains(contactId.ToString()))
            {
                return;
            }

            // The start and finalize calls bracket all Add calls for this contact, so every row
            // read in between lands in the same record; the finalize call runs even when the
            // contact has no data rows.
            StartProcessNewRecord();
            await ReadSingleContactAsDataObject(contactId, contactImageFolder);
            FinalizeCurrentRecord();
        }

        /// <summary>
        /// Reads every data row of one contact and hands each to the MIME-type dispatcher in cursor
        /// order.
        /// </summary>
        private async Task ReadSingleContactAsDataObject(int contactId, ICrossPlatformFolder contactImageFolder)
        {
            var singleContactData = GetSingleContactDataCursor(contactId);
            if (!singleContactData.MoveToFirst())
            {
                return;
            }
            do
            {
                await AddData(singleContactData, contactImageFolder);
            } while (singleContactData.MoveToNext());
            singleContactData.Close();

        }

        /// <summary>
        /// Opens the contact's entity directory, for example contacts/42/entity, which lists the
        /// data rows of all raw contacts merged into that contact.
        /// </summary>
        private ICursor GetSingleContactDataCursor(int contactId)
        {
            var uri = global::Android.Net.Uri.WithAppendedPath(ContentUris.WithAppendedId(ContactsContract.Contacts.ContentUri, contactId), ContactsContract.Contacts.Entity.ContentDirectory);

            // The kind-specific column constants used by the handlers, such as
            // StructuredName.GivenName or Phone.Number, name these same generic data1 to data15
            // columns, so this projection covers every handler.
            var projection = new[] {
                       ContactsContract.Data.InterfaceConsts.RawContactId,
                       ContactsContract.Data.InterfaceConsts.Data1,
                       ContactsContract.Data.InterfaceConsts.Data2,
                       ContactsContract.Data.InterfaceConsts.Data3,
                       ContactsContract.Data.InterfaceConsts.Data4,
                       ContactsContract.Data.InterfaceConsts.Data5,
                       ContactsContract.Data.InterfaceConsts.Data6,
                       ContactsContract.Data.InterfaceConsts.Data7,
                       ContactsContract.Data.InterfaceConsts.Data8,
                       ContactsContract.Data.InterfaceConsts.Data9,
                       ContactsContract.Data.InterfaceConsts.Data10,
                       ContactsContract.Data.InterfaceConsts.Data11,
                       ContactsContract.Data.InterfaceConsts.Data12,
                       ContactsContract.Data.InterfaceConsts.Data13,
                       ContactsContract.Data.InterfaceConsts.Data14,
                       ContactsContract.Data.InterfaceConsts.Data15,
                       ContactsContract.Data.InterfaceConsts.Mimetype
                   };


            return ApplicationContext.ContentResolver.Query(uri, projection, null, null, null);
        }

        /// <summary>
        /// Dispatches one data row by its MIME type; anything not listed falls through to
        /// AddAdditionalData, which stores it as a note.
        /// </summary>
        private async Task AddData(ICursor singleContactData, ICrossPlatformFolder contactImageFolder)
        {
            var type = singleContactData.GetString(singleContactData.GetColumnIndex(ContactsContract.Data.InterfaceConsts.Mimetype));


            if (type.Equals(StructuredName.ContentItemType))
            {
                AddNameData(singleContactData);
            }
            else if (CommonDataKinds.Photo.ContentItemType.Equals(type))
            {
                await AddPictureData(singleContactData, contactImageFolder);
            }
            else if (CommonDataKinds.Phone.ContentItemType.Equals(type))
            {
                AddPhoneData(singleContactData);
            }
            else if (CommonDataKinds.Email.ContentItemType.Equals(type))
            {
                AddEmailData(singleContactData);
            }
            else if (CommonDataKinds.Website.ContentItemType.Equals(type))
            {
                AddWebsiteData(singleContactData);
            }
            else if (CommonDataKinds.StructuredPostal.ContentItemType.Equals(type))
            {
                AddAddressData(singleContactData);
            }
            else if (CommonDataKinds.Organization.ContentItemType.Equals(type))
            {
                AddOrganizationData(singleContactData);
            }
            else if (CommonDataKinds.Im.ContentItemType.Equals(type))
            {
                AddInstaneMessagingData(singleContactData);
            }
            else if (CommonDataKinds.Event.ContentItemType.Equals(type))
            {
                AddEventData(singleContactData);
            }
            else if (CommonDataKinds.Note.ContentItemType.Equals(type))
            {
                AddNoteData(singleContactData);
            }
            else if (CommonDataKinds.Nickname.ContentItemType.Equals(type))
            {
                AddNicknameData(singleContactData);
            }
            else if (CommonDataKinds.Relation.ContentItemType.Equals(type))
            {
                AddRelationData(singleContactData);
            }
            else if (CommonDataKinds.SipAddress.ContentItemType.Equals(type))
            {
                AddSipAddressData(singleContactData);
            }
            else
            {
                AddAdditionalData(singleContactData);
            }

        }

        /// <summary>
        /// Passes the main name parts to the base record, and keeps suffix and phonetic names as
        /// labelled notes.
        /// </summary>
        private void AddNameData(ICursor cursor)
        {
            var prefix = cursor.GetString(cursor.GetColumnIndex(StructuredName.Prefix));
            var firstName = cursor.GetString(cursor.GetColumnIndex(StructuredName.GivenName));
            var lastName = cursor.GetString(cursor.GetColumnIndex(StructuredName.FamilyName));
            var middleName = cursor.GetString(cursor.GetColumnIndex(StructuredName.MiddleName));
            AddNameData(firstName, lastName, prefix, middleName);

            var phoneticFamilyName = cursor.GetString(cursor.GetColumnIndex(StructuredName.PhoneticFamilyName));
            var phoneticFirstName = cursor.GetString(cursor.GetColumnIndex(StructuredName.PhoneticGivenName));
            var phoneticMidlName = cursor.GetString(cursor.GetColumnIndex(StructuredName.PhoneticMiddleName));
            var suffix = cursor.GetString(cursor.GetColumnIndex(StructuredName.Suffix));

            AddDataAsNotes(ContactImportNameSuffixLabel, suffix);
            AddDataAsNotes(ContactImportPhoneticFamiliyNameLabel, phoneticFamilyName);
            AddDataAsNotes(ContactImportPhoneticFirstNameLabel, phoneticFirstName);
            AddDataAsNotes(ContactImportPhoneticMiddleNameLabel, phoneticMidlName);
        }

        /// <summary>
        /// The photo blob sits in data15; a null or empty blob adds no photo.
        /// </summary>
        private async Task AddPictureData(ICursor cursor, ICrossPlatformFolder contactImageFolder)
        {
            var bitmapData = cursor.GetBlob(cursor.GetColumnIndex(Data.InterfaceConsts.Data15));
            if (bitmapData == null || bitmapData.Length == 0)
            {
                return;
            }

            // The stream wraps the blob bytes in memory and is handed to the base class's AddPhoto
            // together with the target folder.
            await AddPhoto(new System.IO.MemoryStream(bitmapData), contactImageFolder);
        }

        /// <summary>
        /// Keeps both a common type for mapping and a readable label for display.
        /// </summary>
        private void AddPhoneData(ICursor cursor)
        {
            var androidPhoneType = (PhoneDataKind)cursor.GetInt(cursor.GetColumnIndex(CommonDataKinds.Phone.InterfaceConsts.Type));
            var phoneNumber = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Phone.Number));
            var customLabel = GetCustomLabel(cursor);
            // GetTypeLabel returns the custom label when the type is Custom, and otherwise the
            // localized name of the Android type.
            var label = global::Android.Provider.ContactsContract.CommonDataKinds.Phone.GetTypeLabel(ApplicationContext.Resources, androidPhoneType, customLabel);
            var type = MapToCommonPhoneDataType(androidPhoneType);
            AddPhoneData(type, phoneNumber, label);
        }



        /// <summary>
        /// Maps Android phone types onto the common set; any type not listed, such as Pager or
        /// Custom, becomes Other.
        /// </summary>
        private CommonPhoneDataType MapToCommonPhoneDataType(PhoneDataKind type)
        {
            switch (type)
            {
                case PhoneDataKind.FaxHome:
                    return CommonPhoneDataType.FaxHome;
                case PhoneDataKind.FaxWork:
                    return CommonPhoneDataType.FaxWork;
                case PhoneDataKind.Home:
                    return CommonPhoneDataType.Home;
                case PhoneDataKind.Mobile:
                    return CommonPhoneDataType.Mobile;
                case PhoneDataKind.Work:
                    return CommonPhoneDataType.WorkPhone;
                case PhoneDataKind.WorkMobile:
                    return CommonPhoneDataType.WorkMobile;
                case PhoneDataKind.Assistant:
                    return CommonPhoneDataType.Assistant;
                default:
                    return CommonPhoneDataType.Other;
            }
        }



        /// <summary>
        /// Same pattern as the phone handler: type, value and a resolved label.
        /// </summary>
        private void AddEmailData(ICursor cursor)
        {
            var androidEmailType = (EmailDataKind)cursor.GetInt(cursor.GetColumnIndex(CommonDataKinds.Email.InterfaceConsts.Type));
            var emailAdress = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Email.Address));
            var customLabel = GetCustomLabel(cursor);
            var label = global::Android.Provider.ContactsContract.CommonDataKinds.Email.GetTypeLabel(ApplicationContext.Resources, androidEmailType, customLabel);
            var type = MapToCommonEmailDataType(androidEmailType);
            AddEmailData(type, emailAdress, label);
        }

        /// <summary>
        /// Only Home and Work have a common counterpart; Home becomes Personal, and anything else
        /// becomes Other.
        /// </summary>
        private CommonEmailDataType MapToCommonEmailDataType(EmailDataKind type)
        {
            switch (type)
            {
                case EmailDataKind.Home:
                    return CommonEmailDataType.Personal;
                case EmailDataKind.Work:
                    return CommonEmailDataType.Work;
                default:
                    return CommonEmailDataType.Other;
            }
        }


        /// <summary>
        /// Unlike the phone and email handlers, no type label is resolved here; the raw custom
        /// label, which may be null, is passed on.
        /// </summary>
        private void AddWebsiteData(ICursor cursor)
        {
            var androidType = (WebsiteDataKind)cursor.GetInt(cursor.GetColumnIndex(CommonDataKinds.Email.InterfaceConsts.Type));
            var url = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Website.Url));


            var customLabel = GetCustomLabel(cursor);

            var type = MapToCommonWebsiteDataType(androidType);
            AddWebsiteData(type, url, customLabel);
        }

        /// <summary>
        /// Home maps to Personal and Work to Work; every other website type becomes Other.
        /// </summary>
        private CommonWebsiteDataType MapToCommonWebsiteDataType(WebsiteDataKind type)
        {
            switch (type)
            {
                case WebsiteDataKind.Home:
                    return CommonWebsiteDataType.Personal;
                case WebsiteDataKind.Work:
                    return CommonWebsiteDataType.Work;
                default:
                    return CommonWebsiteDataType.Other;
            }
        }

        /// <summary>
        /// Reads the postal fields one by one and passes them to the base record with a resolved
        /// label.
        /// </summary>
        private void AddAddressData(ICursor cursor)
        {
            var androidType = (AddressDataKind)cursor.GetInt(cursor.GetColumnIndex(StructuredPostal.InterfaceConsts.Type));
            var customLabel = GetCustomLabel(cursor);
            var label = global::Android.Provider.ContactsContract.CommonDataKinds.StructuredPostal.GetTypeLabel(ApplicationContext.Resources, androidType, customLabel);

            var country = cursor.GetString(cursor.GetColumnIndex(StructuredPostal.Country));
            var pobox = cursor.GetString(cursor.GetColumnIndex(StructuredPostal.Pobox));
            var city = cursor.GetString(cursor.GetColumnIndex(StructuredPostal.City));
            var street = cursor.GetString(cursor.GetColumnIndex(StructuredPostal.Street));
            var zip = cursor.GetString(cursor.GetColumnIndex(StructuredPostal.Postcode));
            var state = cursor.GetString(cursor.GetColumnIndex(StructuredPostal.Region));

            //Android things it has an formatted address, but it is just a merge of the fields, so not really formatted, and therefore we use the single fields

            // Android has an "NEIGHBORHOOD" instead of district = could be used as district but is not the only option
            var type = MapToCommonAddressDataType(androidType);
            // No district is set, since Android has no matching field.
            var address = new AddressData()
            {
                Country = country,
                POBox = pobox,
                Town = city,
                Street = street,
                Zip = zip,
                Region = state
            };

            AddAddressData(type, address, label);
        }

        /// <summary>
        /// Reads the label column, which every data kind handled here uses for its user-defined
        /// label text.
        /// </summary>
        private static string GetCustomLabel(ICursor cursor)
        {
            return cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Email.InterfaceConsts.Label));
        }

        /// <summary>
        /// Only Home and Work have common counterparts; other address types become Other.
        /// </summary>
        private CommonAddressDataType MapToCommonAddressDataType(AddressDataKind type)
        {
            switch (type)
            {
                case AddressDataKind.Home:
                    return CommonAddressDataType.Home;
                case AddressDataKind.Work:
                    return CommonAddressDataType.Work;
                default:
                    return CommonAddressDataType.Other;
            }
        }

        /// <summary>
        /// Company, department, title and job description go into the job info; phonetic name,
        /// office location and symbol are kept as labelled notes.
        /// </summary>
        private void AddOrganizationData(ICursor cursor)
        {
            var company = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Organization.Company));
            var department = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Organization.Department));
            var jobDescription = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Organization.JobDescription));
            var title = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Organization.Title));
            AddJobInfo(company, department, title, jobDescription);
            var phoneticCompanyName = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Organization.PhoneticName));
            var officeLocation = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Organization.OfficeLocation));
            var symbol = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Organization.Symbol));

            AddDataAsNotes(ContactImportPhoneticCompanyNameLabel, phoneticCompanyName);
            AddDataAsNotes(ContactImportOfficeLocationLabel, officeLocation);
            AddDataAsNotes(ContactImportCompanySymbolLabel, symbol);
        }

        /// <summary>
        /// The handle comes from data1; the label prefers a custom label, then falls back to the
        /// protocol name.
        /// </summary>
        private void AddInstaneMessagingData(ICursor cursor)
        {
            IMProtocolDataKind protocolType = (IMProtocolDataKind)cursor.GetInt(cursor.GetColumnIndex(CommonDataKinds.Im.Protocol));
            IMTypeDataKind imType = (IMTypeDataKind)cursor.GetInt(cursor.GetColumnIndex(CommonDataKinds.Im.InterfaceConsts.Type));

            var id = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Im.InterfaceConsts.Data));
            var customProtocol = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Im.CustomProtocol));
            var customLabel = GetCustomLabel(cursor);
            // A blank custom protocol falls back to the enum name, for example "Skype" for
            // IMProtocolDataKind.Skype.
            var protocol = !string.IsNullOrWhiteSpace(customProtocol) ? customProtocol : protocolType.ToString();
            // Only a null custom label triggers the fallback, so an empty label string is kept as
            // it is.
            var label = customLabel ?? protocol;

            var commonType = MapToCommonCommonInstantMessagingType(protocolType, imType);

            AddInstantMessaging(commonType, id, label);
        }

        /// <summary>
        /// Only Skype looks at the IM type: Home gives SkypeHome, and any other type gives
        /// SkypeWork. Protocols not listed become Other.
        /// </summary>
        private CommonInstantMessagingType MapToCommonCommonInstantMessagingType(IMProtocolDataKind protocol, IMTypeDataKind type)
        {
            switch (protocol)
            {
                case (IMProtocolDataKind.Msn):
                    return CommonInstantMessagingType.Msn;
                case (IMProtocolDataKind.Skype):
                    if (type == IMTypeDataKind.Home)
                    {
                        return CommonInstantMessagingType.SkypeHome;
                    }
                    return CommonInstantMessagingType.SkypeWork;
                case (IMProtocolDataKind.Aim):
                    return CommonInstantMessagingType.Aim;
                case (IMProtocolDataKind.Icq):
                    return CommonInstantMessagingType.Icq;
                default:
                    return CommonInstantMessagingType.Other;
            }
        }

        private void AddEventData(ICursor cursor)
        {
            //Android has Birthday, anniversary and other as types
            var androidType = (EventDataKind)cursor.GetInt(cursor.GetColumnIndex(CommonDataKinds.Event.InterfaceConsts.Type));
            // The start date is read as text and parsed below.
            var date = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Event.StartDate));
            var customLabel = GetCustomLabel(cursor);

            var label = global::Android.Provider.ContactsContract.CommonDataKinds.Event.GetTypeLabel(ApplicationContext.Resources, androidType, customLabel);

            var type = MapToImportantDateDataType(androidType);
            try
            {
                // DateTime.Parse uses the current culture; a date it cannot read raises
                // FormatException, and the event is then dropped without error.
                AddImportantDate(type, DateTime.Parse(date), label);
            }
            catch (FormatException)
            {

            }
        }

        /// <summary>
        /// Anniversary and Birthday map directly; every other event type becomes Other.
        /// </summary>
        private CommonImportantDateDataType MapToImportantDateDataType(EventDataKind type)
        {
            switch (type)
            {
                case EventDataKind.Anniversary:
                    return CommonImportantDateDataType.Anniversary;
                case EventDataKind.Birthday:
                    return CommonImportantDateDataType.Birthday;
                default:
                    return CommonImportantDateDataType.Other;
            }
        }

        /// <summary>
        /// Note rows keep their text in data1, which becomes the contact's notes.
        /// </summary>
        private void AddNoteData(ICursor cursor)
        {
            var comment = cursor.GetString(cursor.GetColumnIndex(Data.InterfaceConsts.Data1));
            AddNotes(comment);
        }

        /// <summary>
        /// Nicknames are stored as notes; with no custom label, the label is chosen by nickname
        /// type, and unknown types get the generic nickname label.
        /// </summary>
        private void AddNicknameData(ICursor cursor)
        {
            var androidType = (NicknameDataKind)cursor.GetInt(cursor.GetColumnIndex(CommonDataKinds.Nickname.InterfaceConsts.Type));
            var nickname = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Nickname.Name));
            var customLabel = GetCustomLabel(cursor);
            if (string.IsNullOrWhiteSpace(customLabel))
            {
                switch (androidType)
                {
                    case NicknameDataKind.Initials:
                        customLabel = ContactImportInitialsLabel;
                        break;
                    case NicknameDataKind.MaidenName:
                        customLabel = ContactImportMaidenNameLabel;
                        break;
                    case NicknameDataKind.ShortName:
                        customLabel = ContactImportShortNameLabel;
                        break;
                    default:
                        customLabel = ContactImportNickNameLabel;
                        break;
                }
            }
            AddDataAsNotes(customLabel, nickname);

        }

        /// <summary>
        /// Relations are stored as notes labelled with the resolved relation type, for example the
        /// localized name of Spouse, or the custom label.
        /// </summary>
        private void AddRelationData(ICursor cursor)
        {
            var androidType = (RelationDataKind)cursor.GetInt(cursor.GetColumnIndex(CommonDataKinds.Relation.InterfaceConsts.Type));

            var name = cursor.GetString(cursor.GetColumnIndex(CommonDataKinds.Relation.Name));
            var customLabel = GetCustomLabel(cursor);

            var label = global::Android.Provider.ContactsContract.CommonDataKinds.Relation.GetTypeLabel(ApplicationContext.Resources, androidType, customLabel);
            AddDataAsNotes(label, name);
        }

        /// <summary>
        /// The SIP address from data1 is stored as a note whose label joins the SIP label and the
        /// resolved type label with a space.
        /// </summary>
        private void AddSipAddressData(ICursor cursor)
        {
            var androidType = (SipAddressDataKind)cursor.GetInt(cursor.GetColumnIndex(CommonDataKinds.SipAddress.InterfaceConsts.Type));

            var uri = cursor.GetString(cursor.GetColumnIndex(Data.InterfaceConsts.Data1));
            var customLabel = GetCustomLabel(cursor);

            var label = global::Android.Provider.ContactsContract.CommonDataKinds.SipAddress.GetTypeLabel(ApplicationContext.Resources, androidType, customLabel);
            AddDataAsNotes($"{ContactImportSipAddressLabel} {label}", uri);
        }


        /// <summary>
        /// Fallback for unknown MIME types: data1 becomes the note value, the custom label becomes
        /// the note label, and a blank label falls back to data2.
        /// </summary>
        private void AddAdditionalData(ICursor cursor)
        {
            if (IsTechnicalData(cursor))
            {
                return;
            }

            var data = cursor.GetString(cursor.GetColumnIndex(Data.InterfaceConsts.Data1));
            var typeString = cursor.GetString(cursor.GetColumnIndex(Data.InterfaceConsts.Data2));
            var customLabel = GetCustomLabel(cursor);

            if (string.IsNullOrWhiteSpace(customLabel))
            {
                customLabel = typeString;
            }
            AddDataAsNotes(customLabel, data);
        }

        /// <summary>
        /// Group membership and identity rows describe structure rather than contact content, so
        /// they are not imported as notes.
        /// </summary>
        private static bool IsTechnicalData(ICursor cursor)
        {
            var type = cursor.GetString(cursor.GetColumnIndex(ContactsContract.Data.InterfaceConsts.Mimetype));
            return type.Equals(GroupMembership.ContentItemType) || type.Equals(Identity.ContentItemType);
        }

        /// <summary>
        /// Without permission, returns an empty array and no all-contacts entry.
        /// </summary>
        public override async Task<IAddressBookGroup[]> GetGroupsAsync()
        {
            if (await HasPermission())
            {
                return ReadAllGroup();
            }

            return new IAddressBookGroup[0];
        }

        /// <summary>
        /// Builds the group list with the all-contacts group placed first; a null or empty group
        /// cursor returns an empty array without that entry.
        /// </summary>
        private IAddressBookGroup[] ReadAllGroup()
        {
            var userGroup = new List<IAddressBookGroup>();

            var cursor = GetContactGroupsListCursor();

            if (cursor == null || !cursor.MoveToFirst())
            {
                return userGroup.ToArray();
            }

            do
            {
                var groupId = cursor.GetLong(cursor.GetColumnIndex(Groups.InterfaceConsts.Id));
                // Each group keeps its provider row id, which later serves as the data1 value in
                // membership queries.
                AddressBookGroup item = new AddressBookGroup(cursor.GetString(cursor.GetColumnIndex(Groups.InterfaceConsts.Title)), groupId);
                userGroup.Add(item);

            } while (cursor.MoveToNext());

            cursor.Close();
            // Inserted after the loop at index 0, so callers see the all-contacts choice ahead of
            // the user groups.
            userGroup.Insert(0, new AddressBookGroupAll());

            return userGroup.ToArray();
        }

        /// <summary>
        /// Queries every group row, reading only its id and title.
        /// </summary>
        private ICursor GetContactGroupsListCursor()
        {
            var uri = Groups.ContentUri;
            var projection = new string[] { Groups.InterfaceConsts.Id, Groups.InterfaceConsts.Title };
            return ApplicationContext.ContentResolver.Query(uri, projection, null, null, null);
        }
    }
}
