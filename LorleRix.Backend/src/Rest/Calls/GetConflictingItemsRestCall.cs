/*
 * Posts a free/busy search that asks which items conflict with a time interval. Either constructor
 * stores the interval, the right-owner GUIDs, the object types and the objects to exclude.
 * PostBody is rebuilt as JSON on every read, using the backend UTC string format for both interval
 * ends.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Utils;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [HttpMethodPost(nameof(PostBody))]
    [HttpHeader("Content-Type", "application/json")]
    [RestPath("smartsearch/freebusy")]
    public class GetConflictingItemsRestCall : XrmRestCall<ConflictingItemsDictionary>
    {
        private readonly DateTime _intervalEndDateTime;
        private readonly DateTime _intervalStartDateTime;

        public JObject PostBody => GeneratePostBody();

        private string IntervalEndDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(_intervalEndDateTime);

        private string IntervalStartDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(_intervalStartDateTime);

        private IEnumerable<GUID> RightOwnerGuids { get; }
        private IEnumerable<ObjectTypeName> ObjectTypes { get; }
        private IEnumerable<Dictionary<string, string>> ExcludeObjects { get; }

        public GetConflictingItemsRestCall(DateTime intervalStartDateTime, DateTime intervalEndDateTime, IEnumerable<GUID> rightOwnerGuids, IEnumerable<ObjectTypeName> objectTypes,
            IEnumerable<Dictionary<string, string>> excludeObjects)
        {
            _intervalEndDateTime = intervalEndDateTime;
            _intervalStartDateTime = intervalStartDateTime;
            RightOwnerGuids = rightOwnerGuids;
            ObjectTypes = objectTypes;
            ExcludeObjects = excludeObjects;
        }

        /// <summary>
        /// Takes the interval from the appointment's Start and End fields at construction time, so
        /// later changes to the object are not reflected. It also puts that object alone in
        /// excludeObjects, as an objectType-plus-GGUID pair.
        /// </summary>
        public GetConflictingItemsRestCall(IDataObject conflictingDataObject, IEnumerable<GUID> rightOwnerGuids, IEnumerable<ObjectTypeName> objectTypes)
        {
            _intervalStartDateTime = conflictingDataObject.GetField<DateTime>(FieldNames.Appointment.Start);
            _intervalEndDateTime = conflictingDataObject.GetField<DateTime>(FieldNames.Appointment.End);
            RightOwnerGuids = rightOwnerGuids;
            ObjectTypes = objectTypes;
            var excludeDictionary = new Dictionary<string, string>
            {
                {"objectType", conflictingDataObject.ObjectTypeName},
                {FieldNames.Gguid, conflictingDataObject.GGUID}
            };
            ExcludeObjects = new List<Dictionary<string, string>> {excludeDictionary};
        }

        /// <summary>
        /// Serializes each collection with JArray.FromObject, so a null collection throws here
        /// rather than at construction. The keys rightOwnerGuids, startTime, endTime, objectTypes
        /// and excludeObjects form the JSON request shape sent to the server.
        /// </summary>
        private JObject GeneratePostBody()
        {
            var excludeObject = new JObject
            {
                ["rightOwnerGuids"] = JArray.FromObject(RightOwnerGuids),
                ["startTime"] = new JValue(IntervalStartDateTimeFormatted),
                ["endTime"] = new JValue(IntervalEndDateTimeFormatted),
                ["objectTypes"] = JArray.FromObject(ObjectTypes),
                ["excludeObjects"] = JArray.FromObject(ExcludeObjects)
            };
            // The local is the whole request body, not only the excluded objects.
            return JObject.FromObject(excludeObject);
        }
    }
}
