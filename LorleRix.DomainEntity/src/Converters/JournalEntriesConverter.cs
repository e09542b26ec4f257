/*
 * Turns a JSON object with an "entries" array into a JournalEntries collection. ReadJson loads the
 * object, and ConvertFromJObject maps each array element through ParseJournalEntry, which reads
 * the header fields and, when a "details" object is present, passes it to ParseEntryDetails to
 * pick a details builder by entry type. Field-change details go further: ConvertFieldValue maps
 * the type string to a JournalFieldType, and DeserializeFieldValue reads the raw token as the
 * matching CLR value. Unrecognised type strings and failed detail or value reads give null details
 * or values, and the entry itself is still kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Converters.Helpers;
using LorleRix.DomainEntity.Journal;

namespace LorleRix.DomainEntity.Converters
{
	public class JournalEntriesConverter : EntityConverter<JournalEntries>
	{
		protected override JournalEntries ReadJson(JsonReader reader, JsonSerializer serializer)
		{
			JObject jObject = JObject.Load(reader, EntityConverter.LoadSettings);
			return new JournalEntries(ConvertFromJObject(jObject));
		}

		private IEnumerable<JournalEntry> ConvertFromJObject(JObject jObject)
		{
			// Select is deferred, so each entry is parsed only when the resulting sequence is
			// enumerated.
			return jObject
				.Value<JArray>("entries")
				.Select(ParseJournalEntry)
				.NotNull();
		}

		private JournalEntry ParseJournalEntry(JToken entry)
		{
			// An absent or unrecognised "type" becomes JournalEntryType.Unknown; the entry is
			// kept, but ParseEntryDetails returns no details for it.
			var entryType = ConvertEntryType(JsonExtensions.ValueOrNullString(entry["type"]));
			int? id = JsonExtensions.ValueOrNull<int>(entry["id"]);
			string updateUser = JsonExtensions.ValueOrNullString(entry["updateUser"]);
			GUID updateUserGuid;
			// A missing or unparsable "updateUserGuid" leaves the GUID null rather than failing
			// the entry.
			if (!GUID.TryParse(JsonExtensions.ValueOrNullString(entry["updateUserGuid"]), out updateUserGuid))
				updateUserGuid = null;
			DateTime? updateTimestamp =
				JsonExtensions.ValueOrNull<DateTime>(entry["updateTimestamp"])?.ToLocalTime();

			var detailsObject = entry.Value<JObject>("details");
			// Entries without a "details" object get null details; the entry type chosen above
			// decides which builder reads them.
			var details = detailsObject != null ? ParseEntryDetails(detailsObject, entryType) : null;

			return new JournalEntry(entryType, id, updateUser, updateUserGuid, updateTimestamp, details);
		}

		/// <summary>
		/// Matching is exact and case-sensitive, so "create" or "Create" falls through to Unknown.
		/// </summary>
		private JournalEntryType ConvertEntryType(string entryTypeString)
		{
			switch (entryTypeString)
			{
				case "CREATE":
					return JournalEntryType.Create;
				case "DELETE":
					return JournalEntryType.Delete;
				case "RESTORE":
					return JournalEntryType.Restore;
				case "PURGE":
					return JournalEntryType.Purge;
				case "REPLICATE_AGAIN":
					return JournalEntryType.ReplicateAgain;
				case "COMMAND":
					return JournalEntryType.Command;
				case "SUMMARY":
					return JournalEntryType.Summary;
				case "FIELD_CHANGE":
					return JournalEntryType.FieldChange;
				case "TAG_ASSIGNED":
					return JournalEntryType.TagAssigned;
				case "TAG_UNASSIGNED":
					return JournalEntryType.TagUnassigned;
				default:
					return JournalEntryType.Unknown;
			}
		}

		private JournalEntryDetails ParseEntryDetails(JObject entryDetails, JournalEntryType entryType)
		{
			// Any exception thrown by a builder drops only the details, and the entry is still
			// returned.
			try
			{
				switch (entryType)
				{
					case JournalEntryType.FieldChange:
						return CreateFieldChangeEntryDetails(entryDetails);
					case JournalEntryType.Summary:
						return CreateSummaryEntryDetails(entryDetails);
					case JournalEntryType.TagAssigned:
					case JournalEntryType.TagUnassigned:
						return CreateTagEntryDetails(entryDetails);
					// Create, Delete, Restore, Purge, ReplicateAgain, Command and Unknown entries
					// never carry details.
					default:
						return null;
				}
			}
			catch
			{
				return null;
			}
		}

		private JournalFieldChangeEntryDetails CreateFieldChangeEntryDetails(JObject entryDetails)
		{
			string fieldName = JsonExtensions.ValueOrNullString(entryDetails["name"]);
			// A field change without a field name yields no details at all, even when old and new
			// values are present.
			if (string.IsNullOrEmpty(fieldName))
				return null;

			string fieldDisplayName = JsonExtensions.ValueOrNullString(entryDetails["displayName"]);

			// Each side is optional: a missing "oldValue" or "newValue" key gives a null
			// JournalFieldValue for that side.
			var oldFieldValue = ConvertFieldValue(entryDetails["oldValue"]?.Value<JObject>());
			var newFieldValue = ConvertFieldValue(entryDetails["newValue"]?.Value<JObject>());

			return new JournalFieldChangeEntryDetails(fieldName, fieldDisplayName, oldFieldValue, newFieldValue);
		}

		private JournalFieldValue ConvertFieldValue(JObject fieldValue)
		{
			if (fieldValue == null)
				return null;

			var fieldType = ConvertFieldType(JsonExtensions.ValueOrNullString(fieldValue["type"]));
			// An unknown type string drops the value rather than reading it as some guessed type.
			if (fieldType == null)
				return null;

			// If reading the value as its declared type throws, the value becomes null rather than
			// failing the whole field change.
			try
			{
				object fieldValueObj = DeserializeFieldValue(fieldType.Value, fieldValue["value"]);

				return new JournalFieldValue(fieldType.Value, fieldValueObj);
			}
			catch
			{
				return null;
			}
		}

		private JournalFieldType? ConvertFieldType(string fieldTypeString)
		{
			switch (fieldTypeString)
			{
				case "STRING":
					return JournalFieldType.String;
				// TEXT is folded into String, so callers cannot tell the two apart after
				// conversion.
				case "TEXT":
					return JournalFieldType.String;
				case "BOOLEAN":
					return JournalFieldType.Boolean;
				case "INTEGER":
					return JournalFieldType.Integer;
				case "LONG":
					return JournalFieldType.Long;
				case "DOUBLE":
					return JournalFieldType.Double;
				case "DECIMAL":
					return JournalFieldType.Decimal;
				case "CURRENCY":
					return JournalFieldType.Currency;
				case "GUID":
					return JournalFieldType.Guid;
				case "STRINGLIST":
					return JournalFieldType.StringList;
				case "STRINGTREE":
					return JournalFieldType.StringTree;
				case "BYTES":
					return JournalFieldType.Bytes;
				case "DATETIME":
					return JournalFieldType.Datetime;
				case "DATE":
					return JournalFieldType.Date;
				case "TIME":
					return JournalFieldType.Time;
				case "TYPESTATUS":
					return JournalFieldType.TypeStatus;
				default:
					return null;
			}
		}

		private object DeserializeFieldValue(JournalFieldType fieldType, JToken valueToken)
		{
			// A missing "value" key gives null for every field type.
			if (valueToken == null)
				return null;

			switch (fieldType)
			{
				case JournalFieldType.Boolean:
					return JsonExtensions.ValueOrNull<bool>(valueToken);

				case JournalFieldType.Datetime:
					return JsonExtensions.ValueOrNull<DateTime>(valueToken)?.ToLocalTime();

				// Date keeps only the calendar part and, unlike Datetime, is not converted to
				// local time.
				case JournalFieldType.Date:
					return JsonExtensions.ValueOrNull<DateTime>(valueToken)?.Date;

				// Only the UTC time of day is kept and placed on a fixed UTC reference date before
				// converting to local time; for example, 14:30 UTC in a zone one hour ahead
				// becomes 15:30 on that reference day.
				case JournalFieldType.Time:
				{
					var universalTime = JsonExtensions.ValueOrNull<DateTime>(valueToken)?.ToUniversalTime();
					if (!universalTime.HasValue)
						return null;
					var referenceTime = new DateTime(1899, 12, 30, 0, 0, 0, DateTimeKind.Utc);
					referenceTime = referenceTime.Add(universalTime.Value.TimeOfDay);
					return referenceTime.ToLocalTime();
				}

				case JournalFieldType.Double:
					return JsonExtensions.ValueOrNull<double>(valueToken);

				case JournalFieldType.Currency:
				case JournalFieldType.Decimal:
					return JsonExtensions.ValueOrNull<decimal>(valueToken);

				case JournalFieldType.Integer:
					return JsonExtensions.ValueOrNull<int>(valueToken);

				case JournalFieldType.Long:
					return JsonExtensions.ValueOrNull<long>(valueToken);

				// Bytes and TypeStatus values are kept as their raw string text.
				case JournalFieldType.Bytes:
				case JournalFieldType.String:
				case JournalFieldType.TypeStatus:
					return JsonExtensions.ValueOrNullString(valueToken);

				case JournalFieldType.Guid:
				{
					string guidString = JsonExtensions.ValueOrNullString(valueToken);
					GUID guid;
					// Empty text or text that isn't a valid GUID gives null.
					if (string.IsNullOrEmpty(guidString) || !GUID.TryParse(guidString, out guid))
						return null;
					return guid;
				}

				case JournalFieldType.StringList:
				case JournalFieldType.StringTree:
					// A list or tree value that isn't a JSON array gives null; a tree is read as a
					// flat sequence of strings, the same way a list is.
					if (valueToken.Type != JTokenType.Array)
						return null;
					// Each element is read as a String field value, and because Select is
					// deferred, that conversion runs only when the result is enumerated.
					return new ArrayFieldValueList((JArray)valueToken)
						.Select(elementToken => DeserializeFieldValue(JournalFieldType.String, (JToken)elementToken));

				default:
					return null;
			}
		}

		private JournalSummaryEntryDetails CreateSummaryEntryDetails(JObject entryDetails)
		{
			// Summary old and new values stay plain strings whatever was summarised; missing keys
			// give null.
			string title = JsonExtensions.ValueOrNullString(entryDetails["title"]);
			string oldValue = JsonExtensions.ValueOrNullString(entryDetails["oldValue"]);
			string newValue = JsonExtensions.ValueOrNullString(entryDetails["newValue"]);

			return new JournalSummaryEntryDetails(title, oldValue, newValue);
		}

		private JournalTagEntryDetails CreateTagEntryDetails(JObject entryDetails)
		{
			// The "tag" object is deserialized as a SmartTag; without it there are no details.
			var tagObject = entryDetails["tag"]?.Value<JObject>();
			if (tagObject != null)
				return new JournalTagEntryDetails(tagObject.ToObject<Tagging.SmartTag>());
			return null;
		}
	}
}
