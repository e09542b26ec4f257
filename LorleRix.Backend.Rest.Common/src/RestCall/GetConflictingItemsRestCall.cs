/*
 * Builds a POST to the free/busy search that finds items overlapping a time interval for the given
 * right owners and object types. One constructor takes the interval and the objects to exclude
 * directly. The other reads Start and End from an appointment-like data object and excludes that
 * object itself, so it is not reported as conflicting with itself. The JSON body is generated
 * again on each read of PostBody from the stored values.
 */
using System;
using System.Collections.Generic;
using VelreRa.Attributes;
using VelreRa.Extensions;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.EntityConverter;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [HttpHeader("Content-Type", "application/json")]
    [HttpMethodPost("PostBody")]
    [RestPath("smartsearch/freebusy")]
    public class GetConflictingItemsRestCall : XrmRestCall<ConflictingItemsDictionary>
    {
        /// <summary>
        /// Named in HttpMethodPost as the body source and rebuilt on each read, so it always
        /// reflects the current property values.
        /// </summary>
        public JObject PostBody
        {
            get { return GeneratePostBody(); }
        }

        /// <summary>
        /// Both interval values are formatted with ToUtcString only when the body is generated; the
        /// constructors store the raw DateTime values.
        /// </summary>
        private string IntervalEndDateTimeFormatted
        {
            get { return _intervalEndDateTime.ToUtcString(); }
        }

        private string IntervalStartDateTimeFormatted
        {
            get { return _intervalStartDateTime.ToUtcString(); }
        }

        private readonly DateTime _intervalEndDateTime;

        private readonly DateTime _intervalStartDateTime;

        private IEnumerable<GUID> RightOwnerGuids { get; }

        private IEnumerable<ObjectTypeName> ObjectTypes { get; }

        private IEnumerable<Dictionary<string, string>> ExcludeObjects { get; }

        public GetConflictingItemsRestCall(DateTime intervalStartDateTime, DateTime intervalEndDateTime,
            IEnumerable<GUID> rightOwnerGuids, IEnumerable<ObjectTypeName> objectTypes,
            IEnumerable<Dictionary<string, string>> excludeObjects)
        {
            _intervalEndDateTime = intervalEndDateTime;
            _intervalStartDateTime = intervalStartDateTime;
            RightOwnerGuids = rightOwnerGuids;
            ObjectTypes = objectTypes;
            ExcludeObjects = excludeObjects;
        }

        /// <summary>
        /// The interval is read from the Appointment Start and End fields of the given object, so
        /// it must carry both fields as DateTime values.
        /// </summary>
        public GetConflictingItemsRestCall(IDataObject conflictingDataObject, IEnumerable<GUID> rightOwnerGuids,
            IEnumerable<ObjectTypeName> objectTypes)
        {
            _intervalStartDateTime = conflictingDataObject.GetField<DateTime>(FieldNames.Appointment.Start);
            _intervalEndDateTime = conflictingDataObject.GetField<DateTime>(FieldNames.Appointment.End);
            RightOwnerGuids = rightOwnerGuids;
            ObjectTypes = objectTypes;
            // The exclusion list has exactly one entry, the object's own type and Gguid, so its
            // existing time slot does not show up as a conflict.
            ExcludeObjects = new List<Dictionary<string, string>>
            {
                new Dictionary<string, string>
                {
                    {"objectType", conflictingDataObject.ObjectTypeName},
                    {FieldNames.Gguid, conflictingDataObject.GGUID}
                }
            };
        }

        /// <summary>
        /// Keys in the body are rightOwnerGuids, startTime, endTime, objectTypes and
        /// excludeObjects; each collection becomes a JSON array.
        /// </summary>
        private JObject GeneratePostBody()
        {
            var postBody = new JObject
            {
                ["rightOwnerGuids"] = JArray.FromObject(RightOwnerGuids),
                ["startTime"] = new JValue(IntervalStartDateTimeFormatted),
                ["endTime"] = new JValue(IntervalEndDateTimeFormatted),
                ["objectTypes"] = JArray.FromObject(ObjectTypes),
                ["excludeObjects"] = JArray.FromObject(ExcludeObjects)
            };

            return JObject.FromObject(postBody);
        }
    }
}
