/*
 * Turns contacts read from a platform address book into DataObject address records. Subclasses
 * supply the platform reading. ReadContactsAsync resets Records and hands control to
 * ReadContactsFromPlatformAsync, which must call StartProcessNewRecord, then the Add* helpers,
 * then FinalizeCurrentRecord for each contact. Each Add* helper writes a value into a fixed
 * numbered field slot when that slot is empty; otherwise, or when the type has no slot, it keeps
 * the value as a labelled text line. FinalizeCurrentRecord puts those lines, an import-date header
 * and the contact's own notes into Notes2. CurrentRecord and the pending note state are shared
 * instance fields, so each record's calls must run in that order and must not interleave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
	public abstract class AddressBookHandlerBase : IPlatformAddressBookHandler
	{
		public const string ImageForImportFieldName = "IMAGE_FOR_IMPORT";
		/// <summary>
		/// Separator placed after each header, note line and divider in AssembleNotes, and between
		/// the joined note lines.
		/// </summary>
		public const string NotesNewLine = "\n";
		private readonly IDateFormatter _dateFormatter;

		/// <summary>
		/// Replaced with a new collection on every ReadContactsAsync call with a non-null group;
		/// StartProcessNewRecord appends to it, so it must be set before any record is started.
		/// </summary>
		protected AddressBookContacts Records { get; private set; }

		/// <summary>
		/// Target of every Add* helper. It is null until StartProcessNewRecord first runs, so
		/// calling a helper before that fails on the null record.
		/// </summary>
		protected DataObject CurrentRecord { get; private set; }

		/// <summary>
		/// Labelled lines for values that found no free field slot. They belong to the current
		/// record only and are replaced with an empty list in FinalizeCurrentRecord.
		/// </summary>
		private List<string> _dataAsNotes = new List<string>();
		/// <summary>
		/// The contact's own notes text; AddNotes keeps the first non-empty value, and
		/// FinalizeCurrentRecord clears it.
		/// </summary>
		private string _realNotes;

		protected AddressBookHandlerBase(IDateFormatter dateFormatter)
		{
			_dateFormatter = dateFormatter;
		}

		#region Platform abstract methods

		public abstract Task<IReadOnlyList<ImportContactShortInfo>> ReadContactsShortInfoAsync(IAddressBookGroup group);

		/// <summary>
		/// A null group returns a fresh empty collection without touching Records. Otherwise
		/// Records is reset first, so the result holds only the contacts added during this call.
		/// </summary>
		public async Task<AddressBookContacts> ReadContactsAsync(IAddressBookGroup group, ICrossPlatformFolder contactImageFolder, IEnumerable<string> selectedContactIds)
		{
			if (group == null)
			{
				return new AddressBookContacts();
			}

			Records = new AddressBookContacts();
			// The subclass fills Records through StartProcessNewRecord and the helpers below; the
			// same Records instance is then returned.
			await ReadContactsFromPlatformAsync(group, contactImageFolder, selectedContactIds);
			return Records;
		}

		protected abstract Task ReadContactsFromPlatformAsync(IAddressBookGroup group, ICrossPlatformFolder contactImageFolder, IEnumerable<string> selectedContactIds);

		/// <summary>
		/// Pure forwarder to the platform implementation, passing the optional token through
		/// unchanged.
		/// </summary>
		public async Task<int> GetNumberOfContactsInGroupAsync(IAddressBookGroup group, CancellationToken? cancellationToken = null)
		{
			return await GetNumberOfContactsInGroupFromPlatformAsync(group, cancellationToken);
		}

		public async Task<bool> GroupContainsContacts(IAddressBookGroup group)
		{
			return await GroupContainsContactsFromPlatformAsync(group);
		}

		protected abstract Task<int> GetNumberOfContactsInGroupFromPlatformAsync(IAddressBookGroup group, CancellationToken? cancellationToken);
		protected abstract Task<bool> GroupContainsContactsFromPlatformAsync(IAddressBookGroup group);

		public abstract Task<IAddressBookGroup[]> GetGroupsAsync();

		public abstract Task<bool> CheckRightAsync();

		#endregion

		#region Protected methods

		/// <summary>
		/// The record is added to Records as soon as it is created, before any data is set. A
		/// contact whose processing stops early still appears in the result, but without Notes2.
		/// </summary>
		protected void StartProcessNewRecord()
		{
			CurrentRecord = new DataObject(ObjectTypeNames.Address);
			// Each record gets a newly generated Gguid. AddPhoto later uses it as the image file
			// name.
			CurrentRecord.SetField(FieldNames.Gguid, GUID.Generate());
			Records.Add(CurrentRecord);
		}

		/// <summary>
		/// Must run once per record after all Add* calls. Without the reset, pending note lines and
		/// real notes would carry into the next contact's Notes2.
		/// </summary>
		protected void FinalizeCurrentRecord()
		{
			var notes = AssembleNotes();
			CurrentRecord.SetField(FieldNames.Notes2, notes);
			_dataAsNotes = new List<string>();
			_realNotes = null;
		}

		/// <summary>
		/// Layout, with \n as separator: "&lt;imported-on label with
		/// date&gt;\n&lt;line1&gt;\n&lt;line2&gt;\n" followed by the dash line, "\n\n", then
		/// "&lt;real notes&gt;\n". The header and dash line are written even when there are no note
		/// lines and no real notes.
		/// </summary>
		private string AssembleNotes()
		{
            var currentDate = FormatDateForNotes(DateTime.Now);
            var builder = new StringBuilder();
            builder.Append(string.Format(Strings.ContactImportImportedOnLabel, currentDate));
            builder.Append(NotesNewLine);
            if (_dataAsNotes.Any())
            {
                builder.Append(string.Join(NotesNewLine, _dataAsNotes));
                builder.Append(NotesNewLine);
            }
            builder.Append("--------------------------");
            builder.Append(NotesNewLine);
            builder.Append(NotesNewLine);
            if (!string.IsNullOrEmpty(_realNotes))
            {
                builder.Append(_realNotes);
                builder.Append(NotesNewLine);
            }
            return builder.ToString();
		}

        private string FormatDateForNotes(DateTime now)
        {
            // Only the date part is formatted, in the formatter's short date form; the time of day
            // is dropped.
            return _dateFormatter.FormatDateTime(now.Date, DateTimeFormatOption.DateOnly, DateTimeFormatLength.Short);
        }

	    /// <summary>
	    /// Example: first "Anna", middle "Maria" gives ChristianName "Anna Maria". An empty or null
	    /// middle name leaves the first name alone. All three fields are set directly, replacing
	    /// any earlier values.
	    /// </summary>
	    protected void AddNameData(string firstName, string lastName, string prefix, string middleName = null)
		{
			var christianName = !string.IsNullOrEmpty(middleName) ? string.Join(" ", firstName, middleName) : firstName;
			CurrentRecord.SetField(FieldNames.Address.NamePrefix, prefix);
			CurrentRecord.SetField(FieldNames.Address.ChristianName, christianName);
			CurrentRecord.SetField(FieldNames.Address.Name, lastName);
		}

		/// <summary>
		/// Writes the image to a file named after the current record's GGUID. The stream is
		/// disposed after writing, so callers cannot reuse it. StartProcessNewRecord must run first
		/// so the GGUID exists.
		/// </summary>
		protected async Task AddPhoto(Stream imageStream, ICrossPlatformFolder contactImageFolder)
		{
			//create a new file with ggguid
			var resultImage = contactImageFolder.GetFile(CurrentRecord.GGUID);
			//write stream to file
			using (imageStream)
			{
				await resultImage.WriteStreamAsync(imageStream);
			}
		}

		/// <summary>
		/// Each known type maps to one Phone or Fax slot; Assistant fills both slots 5 and 9. An
		/// occupied slot sends the number to the notes under the label, and Other always goes to
		/// notes.
		/// </summary>
		protected void AddPhoneData(CommonPhoneDataType dataType, string number, string label = null)
		{
			var dataLabel = CreatePhoneLabel(dataType, label);
			switch (dataType)
			{
				case CommonPhoneDataType.WorkMobile:
					SetSimpleValue(FieldNames.Address.Phone.Index(2), number, dataLabel);
					break;
				case CommonPhoneDataType.Mobile:
					SetSimpleValue(FieldNames.Address.Phone.Index(3), number, dataLabel);
					break;
				case CommonPhoneDataType.WorkPhone:
					SetSimpleValue(FieldNames.Address.Phone.Index(4), number, dataLabel);
					break;
				case CommonPhoneDataType.Assistant:
					SetSimpleValue(FieldNames.Address.Phone.Index(5), number, dataLabel);
					SetSimpleValue(FieldNames.Address.Phone.Index(9), number, dataLabel);
					break;
				case CommonPhoneDataType.Home:
					SetSimpleValue(FieldNames.Address.Phone.Index(7), number, dataLabel);
					break;
				case CommonPhoneDataType.FaxWork:
					SetSimpleValue(FieldNames.Address.Fax.Index(1), number, dataLabel);
					break;
				case CommonPhoneDataType.FaxHome:
					SetSimpleValue(FieldNames.Address.Fax.Index(4), number, dataLabel);
					break;
				default:
					AddDataAsNotes(dataLabel, number);
					break;
			}
		}

        private static string CreatePhoneLabel(CommonPhoneDataType dataType, string label = null)
		{
            // A caller-supplied label replaces the localized type name; the phone-number prefix is
            // always added.
            var dataTypeName = label ?? GetLocalizedDataType(dataType);
            return Strings.ContactImportPhoneNumberLabel + ' ' + dataTypeName;
		}
        
        /// <summary>
        /// Personal, Work and Other map to Email slots 3, 1 and 5. A slot that is occupied with a
        /// different value sends the address to the notes.
        /// </summary>
        protected void AddEmailData(CommonEmailDataType dataType, string data, string label = null)
		{
            var dataLabel = CreateEmailLabel(dataType, label);
            switch (dataType)
			{
				case CommonEmailDataType.Personal:
					SetSimpleValue(FieldNames.Address.Email.Index(3), data, dataLabel);
					break;
				case CommonEmailDataType.Work:
					SetSimpleValue(FieldNames.Address.Email.Index(1), data, dataLabel);
					break;
				case CommonEmailDataType.Other:
					SetSimpleValue(FieldNames.Address.Email.Index(5), data, dataLabel);
					break;
				default:
					AddDataAsNotes(label, data);
					break;
			}
		}
        /// <summary>
        /// Gives the localized name for a phone type, combining labels for fax and work variants.
        /// Values not listed fall back to the enum member name.
        /// </summary>
        private static string GetLocalizedDataType(CommonPhoneDataType dataType)
        {
            switch (dataType)
            {
                case CommonPhoneDataType.Assistant:
                    return Strings.ContactImportAssistantLabel;
                case CommonPhoneDataType.Home:
                    return Strings.ContactImportHomeLabel;
                case CommonPhoneDataType.Mobile:
                    return Strings.ContactImportMobileLabel;
                case CommonPhoneDataType.FaxHome:
                    return Strings.ContactImportFaxLabel + " " + Strings.ContactImportHomeLabel;
                case CommonPhoneDataType.FaxWork:
                    return Strings.ContactImportFaxLabel + " " + Strings.ContactImportWorkLabel;
                case CommonPhoneDataType.WorkMobile:
                    return Strings.ContactImportMobileLabel + " " + Strings.ContactImportWorkLabel;
                case CommonPhoneDataType.WorkPhone:
                    return Strings.ContactImportPhoneNumberLabel + " " + Strings.ContactImportWorkLabel;
                case CommonPhoneDataType.Other:
                    return Strings.ContactImportOtherLabel;
                default:
                    return dataType.ToString();
            }
        }

        private static string CreateEmailLabel(CommonEmailDataType dataType, string label = null)
        {
            // Uses the enum member name, not a localized string, when no label is given.
            var dataTypeName = label ?? dataType.ToString();
            return Strings.ContactImportEmailLabel + " " + dataTypeName;
        }

		/// <summary>
		/// Work fills address slot 1 and Home fills slot 3, but only when every part of that slot
		/// is empty. If the slot is occupied, the address becomes a note unless it matches the
		/// stored one exactly. Any other type always becomes a note.
		/// </summary>
		protected void AddAddressData(CommonAddressDataType dataType, AddressBookHandlerBase.AddressData data, string label = null)
		{
            var dataLabel = CreateAddressLabel(dataType, label);
			switch (dataType)
			{
				case CommonAddressDataType.Work:
					if (!CheckAddressValuesIfFilled(1))
					{
						CurrentRecord.SetField(FieldNames.Address.Country.Index(1), data.Country);
						CurrentRecord.SetField(FieldNames.Address.Street.Index(1), data.Street);
						CurrentRecord.SetField(FieldNames.Address.State.Index(1), data.Region);
						CurrentRecord.SetField(FieldNames.Address.Zip.Index(1), data.Zip);
						CurrentRecord.SetField(FieldNames.Address.Town.Index(1), data.Town);
						CurrentRecord.SetField(FieldNames.Address.POBox.Index(1), data.POBox);
						// The PO box zip and town copy the street zip and town, but only when a PO
						// box is present.
						if (!string.IsNullOrWhiteSpace(data.POBox))
						{
							CurrentRecord.SetField(FieldNames.Address.POBoxZip.Index(1), data.Zip);
							CurrentRecord.SetField(FieldNames.Address.POBoxTown.Index(1), data.Town);
						}
						// InHouseZip is written only by the work branch, and only when slot 1 was
						// free.
						CurrentRecord.SetField(FieldNames.Address.InHouseZip, data.Zip);
                    }
				    else if (!AddressValueAlreadyAdded(1, data))
				    {
				        AddAddressToNotes(data, dataLabel);
				    }
					break;
				case CommonAddressDataType.Home:
					if (!CheckAddressValuesIfFilled(3))
					{
						CurrentRecord.SetField(FieldNames.Address.Country.Index(3), data.Country);
						CurrentRecord.SetField(FieldNames.Address.Street.Index(3), data.Street);
						CurrentRecord.SetField(FieldNames.Address.State.Index(3), data.Region);
						// For home addresses the region goes into both State and Suburb of slot 3.
						CurrentRecord.SetField(FieldNames.Address.Suburb.Index(3), data.Region);
						CurrentRecord.SetField(FieldNames.Address.Zip.Index(3), data.Zip);
						CurrentRecord.SetField(FieldNames.Address.Town.Index(3), data.Town);
					}
                    else if (!AddressValueAlreadyAdded(3, data))
                    {
                        AddAddressToNotes(data, dataLabel);
                    }
					break;
				default:
					AddAddressToNotes(data, dataLabel);
					break;
			}
		}

        private static string CreateAddressLabel(CommonAddressDataType dataType, string label = null)
        {
            var dataTypeName = label ?? dataType.ToString();
            return Strings.ContactImportAddressLabel + " " + dataTypeName;
        }

		/// <summary>
		/// Work, Personal and Other map to Website slots 0, 5 and 1. An occupied slot sends the
		/// value to the notes.
		/// </summary>
		protected void AddWebsiteData(CommonWebsiteDataType dataType, string data, string label = null)
		{
            var dataLabel = CreateWebsiteLabel(dataType, label);
            switch (dataType)
			{
				case CommonWebsiteDataType.Work:
					SetSimpleValue(FieldNames.Address.Website.Index(0), data, dataLabel);
					break;
				case CommonWebsiteDataType.Personal:
					SetSimpleValue(FieldNames.Address.Website.Index(5), data, dataLabel);
					break;
				case CommonWebsiteDataType.Other:
					SetSimpleValue(FieldNames.Address.Website.Index(1), data, dataLabel);
					break;
				default:
					AddDataAsNotes(dataLabel, data);
					break;
			}
		}

        private static string CreateWebsiteLabel(CommonWebsiteDataType dataType, string label = null)
        {
            var dataTypeName = label ?? dataType.ToString();
            return Strings.ContactImportWebsiteLabel + " " + dataTypeName;
        }

	    /// <summary>
	    /// The function falls back to the title. Example: title "Manager", function null gives
	    /// "Manager" in both Function and Title. Both use the job-info label if they spill into
	    /// notes.
	    /// </summary>
	    protected void AddJobInfo(string companyName, string department, string title, string function = null)
		{
			SetSimpleValue(FieldNames.Address.CompanyName, companyName, Strings.ContactImportCompanyLabel);
			SetSimpleValue(FieldNames.Address.Department, department, Strings.ContactImportDepartmentLabel);
			SetSimpleValue(FieldNames.Address.Function, function ?? title, Strings.ContactImportJobInfoLabel);
			SetSimpleValue(FieldNames.Address.Title, title, Strings.ContactImportJobInfoLabel);
		}

		/// <summary>
		/// Each named messenger has its own slot (Msn 3, SkypeHome 4, SkypeWork 6, Aim 5, Icq 2).
		/// Other, or an occupied slot, goes to the notes.
		/// </summary>
		protected void AddInstantMessaging(CommonInstantMessagingType dataType, string data, string label = null)
		{
            var dataLabel = CreateInstantMessagingLabel(dataType, label);
            switch (dataType)
			{
				case CommonInstantMessagingType.Msn:
					SetSimpleValue(FieldNames.Address.InstantMessaging.Index(3), data, dataLabel);
					break;
				case CommonInstantMessagingType.SkypeHome:
					SetSimpleValue(FieldNames.Address.InstantMessaging.Index(4), data, dataLabel);
					break;
				case CommonInstantMessagingType.SkypeWork:
					SetSimpleValue(FieldNames.Address.InstantMessaging.Index(6), data, dataLabel);
					break;
				case CommonInstantMessagingType.Aim:
					SetSimpleValue(FieldNames.Address.InstantMessaging.Index(5), data, dataLabel);
					break;
				case CommonInstantMessagingType.Icq:
					SetSimpleValue(FieldNames.Address.InstantMessaging.Index(2), data, dataLabel);
					break;
				default:
					AddDataAsNotes(dataLabel, data);
					break;
			}
		}

        private static string CreateInstantMessagingLabel(CommonInstantMessagingType dataType, string label = null)
        {
            var dataTypeName = label ?? dataType.ToString();
            return Strings.ContactImportInstantMessagingLabel + " " + dataTypeName;
        }

		/// <summary>
		/// Only Birthday has a field, where the DateTime itself is stored. Other dates become note
		/// lines formatted as a short date.
		/// </summary>
		protected void AddImportantDate(CommonImportantDateDataType dataType, DateTime dateTime, string label = null)
		{
		    var dataLabel = CreateImportantDateLabel(dataType, label);
			switch (dataType)
			{
				case CommonImportantDateDataType.Birthday:
					SetSimpleValue(FieldNames.Address.Birthday, dateTime, dataLabel);
					break;
				default:
					AddDataAsNotes(dataLabel, FormatDateForNotes(dateTime));
					break;
			}
		}

	    private string CreateImportantDateLabel(CommonImportantDateDataType dataType, string label = null)
        {
            var dataTypeName = label ?? dataType.ToString();
            return Strings.ContactImportImportantDateLabel + " " + dataTypeName;
        }

		/// <summary>
		/// AddNotes replaces the value only while it is null or empty; a later call with text is
		/// ignored once text is held.
		/// </summary>
		protected void AddNotes(string notes)
		{
			//only set notes if not already set, otherwise they can be overwritten
			if (!string.IsNullOrEmpty(_realNotes))
			{
				return;
			}

			_realNotes = notes;
		}

		/// <summary>
		/// Null data is ignored. An empty slot takes the value; a slot holding the same text keeps
		/// it. Otherwise the value becomes a note line, with DateTime formatted as a short date.
		/// Example: Mobile slot 3 holds "111", a second mobile "222" becomes "&lt;phone label&gt;
		/// &lt;mobile label&gt;: 222".
		/// </summary>
		private void SetSimpleValue(FieldName fieldName, object data, string displayName)
		{
            if (data == null || TrySetValue(fieldName, data) || ValueAlreadyAdded(fieldName, data))
            {
                return;
            }

			var dataString = data is DateTime ? FormatDateForNotes((DateTime)data) : data.ToString();
            AddDataAsNotes(displayName, dataString);
		}

	    private bool ValueAlreadyAdded(FieldName fieldName, object data)
	    {
	        // Compares the stored string with the object through string.Equals(object), so a match
	        // needs data to be a string with the same text.
	        var field = CurrentRecord.GetField<string>(fieldName);
	        return field != null && field.Equals(data);
	    }

		/// <summary>
		/// A slot counts as filled if any of seven parts (country, street, state, suburb, zip,
		/// town, PO box) is non-empty.
		/// </summary>
		private bool CheckAddressValuesIfFilled(int fieldIndex)
		{
			return !string.IsNullOrEmpty(CurrentRecord.GetField<string>(FieldNames.Address.Country.Index(fieldIndex)))
			       || !string.IsNullOrEmpty(CurrentRecord.GetField<string>(FieldNames.Address.Street.Index(fieldIndex)))
			       || !string.IsNullOrEmpty(CurrentRecord.GetField<string>(FieldNames.Address.State.Index(fieldIndex)))
			       || !string.IsNullOrEmpty(CurrentRecord.GetField<string>(FieldNames.Address.Suburb.Index(fieldIndex)))
			       || !string.IsNullOrEmpty(CurrentRecord.GetField<string>(FieldNames.Address.Zip.Index(fieldIndex)))
			       || !string.IsNullOrEmpty(CurrentRecord.GetField<string>(FieldNames.Address.Town.Index(fieldIndex)))
			       || !string.IsNullOrEmpty(CurrentRecord.GetField<string>(FieldNames.Address.POBox.Index(fieldIndex)));
		}

        private bool AddressValueAlreadyAdded(int fieldIndex, AddressData addressData)
	    {
            // Needs exact equality of five parts; region is not compared, and null does not equal
            // an empty string here.
            return CurrentRecord.GetField<string>(FieldNames.Address.Country.Index(fieldIndex)) == addressData.Country
                   && CurrentRecord.GetField<string>(FieldNames.Address.Street.Index(fieldIndex)) == addressData.Street
                   && CurrentRecord.GetField<string>(FieldNames.Address.Zip.Index(fieldIndex)) == addressData.Zip
                   && CurrentRecord.GetField<string>(FieldNames.Address.Town.Index(fieldIndex)) == addressData.Town
                   && CurrentRecord.GetField<string>(FieldNames.Address.POBox.Index(fieldIndex)) == addressData.POBox;
	    }

	    private bool TrySetValue(FieldName fieldName, object data)
		{
			// A field holding an empty string counts as free and is overwritten.
			if (!string.IsNullOrEmpty(CurrentRecord.GetField<string>(fieldName)))
			{
				return false;
			}

			CurrentRecord.SetField(fieldName, data);
			return true;
		}

		/// <summary>
		/// Example: Country "X", Zip "12345", Town "Y", Region null, Street "Z 1", POBox null gives
		/// "X, 12345 Y  Z 1 ". Null parts join as empty text, so spaces can repeat.
		/// </summary>
		private void AddAddressToNotes(AddressData data, string label)
		{
			var stringBuilder = new StringBuilder();

			if (!string.IsNullOrWhiteSpace(data.Country))
			{
				stringBuilder.Append(data.Country + ", ");
			}

			string[] dataSet = { data.Zip, data.Town, data.Region, data.Street, data.POBox };

			stringBuilder.Append(string.Join(" ", dataSet));

			AddDataAsNotes(label, stringBuilder.ToString());
		}

		protected void AddDataAsNotes(string label, string data)
		{
			// Blank values are skipped. Duplicates are checked on the raw value, not the labelled
			// line, so the same value under two labels is kept only once.
			if (string.IsNullOrWhiteSpace(data) || _dataAsNotes.Contains(data))
			{
				return;
			}
			// A blank label stores the bare value; otherwise the line is "label: value".
			_dataAsNotes.Add(string.IsNullOrWhiteSpace(label) ? data : label + ": " + data);
		}

		#endregion

		#region Enums

		/// <summary>
		/// Other has no field slot in AddPhoneData and always lands in the notes.
		/// </summary>
		protected enum CommonPhoneDataType
		{
			WorkMobile,
			Mobile,
			WorkPhone,
			Assistant,
			Home,
			FaxWork,
			FaxHome,
			Other
		}

		protected enum CommonEmailDataType
		{
			Personal,
			Work,
			Other
		}

		/// <summary>
		/// Work and Home map to address slots 1 and 3; Other always lands in the notes.
		/// </summary>
		protected enum CommonAddressDataType
		{
			Work,
			Home,
			Other
		}

		protected enum CommonWebsiteDataType
		{
			Work,
			Personal,
			Other
		}

		protected enum CommonInstantMessagingType
		{
			Msn,
			SkypeHome,
			SkypeWork,
			Aim,
			Icq,
			Other
		}

		/// <summary>
		/// Only Birthday maps to a field; Anniversary and Other become note lines.
		/// </summary>
		protected enum CommonImportantDateDataType
		{
			Birthday,
			Anniversary,
			Other
		}

		#endregion

		#region Classes

		/// <summary>
		/// Parts of one postal address passed to AddAddressData. Region is stored as State for work
		/// addresses, and as both State and Suburb for home addresses.
		/// </summary>
		protected class AddressData
		{
			public string Country { get; set; }
			public string Street { get; set; }
			public string Region { get; set; }
			public string Zip { get; set; }
			public string Town { get; set; }
			public string POBox { get; set; }
		}

		#endregion
	}
}
