/*
 * Asks the smart search free/busy endpoint which items conflict with a time interval and returns
 * them as a ConflictingItemsDictionary. The constructor only stores its arguments. The JSON body
 * is built from them each time PostBody is read, with both interval bounds formatted as backend
 * UTC strings and the excluded records turned into type/GGUID pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Utils;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [HttpMethodPost("PostBody")]
    [HttpHeader("Content-Type", "application/json")]
    [RestPath("smartsearch/freebusy")]
    public class SmartSearchFreeBusyRestCall : XrmRestCall<ConflictingItemsDictionary>
    {
        private readonly DateTime _intervalEndDateTime;

        private readonly DateTime _intervalStartDateTime;

        public JObject PostBody => this.GeneratePostBody();

        /// <summary>
        /// Both interval bounds go through the same BackendDateTimeUtils formatter, so the start
        /// and end times reach the body in the same format.
        /// </summary>
        private string IntervalEndDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(_intervalEndDateTime);

        private string IntervalStartDateTimeFormatted => BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(_intervalStartDateTime);

        private IEnumerable<GUID> RightOwnerGuids { get; }

        private IEnumerable<ObjectTypeName> ObjectTypes { get; }

        private IEnumerable<DataObjectTag> ExcludedObjects { get; }

        public SmartSearchFreeBusyRestCall(DateTime startTime, DateTime endTime, IEnumerable<GUID> permissionOwnerGuids, IEnumerable<ObjectTypeName> objectTypeNamesToSearch, IEnumerable<DataObjectTag> excludedObjects)
        {
            _intervalEndDateTime = endTime;
            _intervalStartDateTime = startTime;
            RightOwnerGuids = permissionOwnerGuids;
            ObjectTypes = objectTypeNamesToSearch;
            ExcludedObjects = excludedObjects;
        }

        private JObject GeneratePostBody()
        {
            var excludedObjectsJArray = new JArray();
            // A null ExcludedObjects is treated as an empty list, which sends an empty
            // excludeObjects array.
            foreach (var excludedObject in ExcludedObjects ?? Enumerable.Empty<DataObjectTag>())
            {
                // Each excluded record becomes one object holding its type name and GGUID as
                // strings.
                excludedObjectsJArray.Add(new JObject {
                    ["objectType"] = excludedObject.ObjectTypeName.ToString(),
                    ["GGUID"] = excludedObject.GGUID.ToString()
                });
            }

            // The right owner GUIDs and the object types are serialized as JSON arrays as they
            // are.
            return JObject.FromObject(new JObject
            {
                ["rightOwnerGuids"] = JArray.FromObject(RightOwnerGuids),
                ["startTime"] = new JValue(IntervalStartDateTimeFormatted),
                ["endTime"] = new JValue(IntervalEndDateTimeFormatted),
                ["objectTypes"] = JArray.FromObject(ObjectTypes),
                ["excludeObjects"] = excludedObjectsJArray
            });
        }
    }
}
