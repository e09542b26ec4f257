using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.DomainEntity.Journal
{
    /// <summary>
    /// One page of a record's journal. Serialised through JournalEntriesConverter.
    /// </summary>
    [JsonConverter(typeof(JournalEntriesConverter))]
    public class JournalEntries : List<JournalEntry>
    {
        public JournalEntries(IEnumerable<JournalEntry> entries)
            : base(entries)
        {
        }
    }

    /// <summary>
    /// One journal entry: what happened, who did it and when, and type-specific details.
    /// </summary>
    public class JournalEntry
    {
        public JournalEntryType Type { get; }

        public int? Id { get; }

        public string UpdateUser { get; }

        public GUID UpdateUserGuid { get; }

        public DateTime? UpdateTimestamp { get; }

        public JournalEntryDetails Details { get; }

        public JournalEntry(JournalEntryType type, int? id, string updateUser, GUID updateUserGuid, DateTime? updateTimestamp, JournalEntryDetails details)
        {
            Type = type;
            Id = id;
            UpdateUser = updateUser;
            UpdateUserGuid = updateUserGuid;
            UpdateTimestamp = updateTimestamp;
            Details = details;
        }
    }

    public abstract class JournalEntryDetails
    {
    }

    /// <summary>
    /// A field changed from one value to another.
    /// </summary>
    public class JournalFieldChangeEntryDetails : JournalEntryDetails
    {
        public FieldName Name { get; }

        public string DisplayName { get; }

        public JournalFieldValue OldValue { get; }

        public JournalFieldValue NewValue { get; }

        public JournalFieldChangeEntryDetails(FieldName name, string displayName, JournalFieldValue oldValue, JournalFieldValue newValue)
        {
            Name = name;
            DisplayName = displayName;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    /// <summary>
    /// The summary (title) of the record changed.
    /// </summary>
    public class JournalSummaryEntryDetails : JournalEntryDetails
    {
        public string Title { get; }

        public string OldValue { get; }

        public string NewValue { get; }

        public JournalSummaryEntryDetails(string title, string oldValue, string newValue)
        {
            Title = title;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    /// <summary>
    /// A tag was assigned to or removed from the record.
    /// </summary>
    public class JournalTagEntryDetails : JournalEntryDetails
    {
        public SmartTag Tag { get; }

        public JournalTagEntryDetails(SmartTag tag)
        {
            Tag = tag;
        }
    }

    /// <summary>
    /// A typed value in a journal entry.
    /// </summary>
    public class JournalFieldValue
    {
        public JournalFieldType Type { get; }

        public object Value { get; }

        public JournalFieldValue(JournalFieldType type, object value)
        {
            Type = type;
            Value = value;
        }
    }
}
