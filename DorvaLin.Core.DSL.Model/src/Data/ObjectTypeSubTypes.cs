/*
 * String constants naming subtypes, grouped under the object type they belong to. Every value is
 * lowercase with no separators, so any comparison must match that exact spelling.
 */
namespace DorvaLin.Core.DSL.Model.Data
{
    public static class ObjectTypeSubTypes
    {
        // Address
        public const string AddressCompany = "company";
        public const string AddressContactPerson = "contactperson";

        // Document
        public const string DocumentMemo = "memo";
        public const string DocumentUrl = "url";

        // Email
        public const string EmailAttachment = "attachment";

        // Task
        public const string TaskTicket = "ticket";
        public const string TaskMilestone = "milestone";

        // Time Recording
        public const string TimeRecordingDurationOnly = "durationonly";
    }
}
