/*
 * Shared base for saving a recurring event. It stores the reference event, the tags and links to
 * assign or unassign, and an optional update type. It rebuilds the JSON body and the quoted
 * If-Match ETag each time Content or ETag is read. Subclasses supply the HTTP method and path. On
 * response it ignores the body and takes the GUID from the last segment of the response location,
 * or null if that segment does not parse.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Recurrences;

#endregion

namespace LorleRix.Backend.Rest.Calls.Recurrences
{
    [RestServerInterfaceVersion("v7.0")]
    [HttpHeader("Content-Type", "application/json")]
    [HttpHeader("If-Match", "{ETag}", ExcludeIfEmpty = true)]
    public class SaveRecurrentEventRestCallBase : XrmRestCall<GUID>
    {
        private readonly IDataObject _referenceEvent;
        private readonly IReadOnlyCollection<string> _tagsToAssign;
        private readonly IReadOnlyCollection<string> _tagsToUnassign;
        private readonly IReadOnlyCollection<LinkObject> _linksToAssign;
        private readonly IReadOnlyCollection<LinkObject> _linksToUnassign;
        private readonly RecurrentEventUpdateType? _updateType;

        public ObjectTypeName ObjectTypeName { get; }

        /// <summary>
        /// ETag is recomputed from the reference event on every read, so changes made to the event
        /// before the request is sent are picked up.
        /// </summary>
        public string ETag
        {
            get { return GetEtag(); }
        }

        /// <summary>
        /// Content builds a new JObject on every read, so two reads produce two separate objects.
        /// </summary>
        public JObject Content
        {
            get { return CreateContent(); }
        }

        protected SaveRecurrentEventRestCallBase(ObjectTypeName objectTypeName, IDataObject referenceEvent,
            IReadOnlyCollection<string> tagsToAssign, IReadOnlyCollection<string> tagsToUnassign,
            IReadOnlyCollection<LinkObject> linksToAssign, IReadOnlyCollection<LinkObject> linksToUnassign,
            RecurrentEventUpdateType? updateType)
        {
            ObjectTypeName = objectTypeName;
            _referenceEvent = referenceEvent;
            _tagsToAssign = tagsToAssign;
            _tagsToUnassign = tagsToUnassign;
            _linksToAssign = linksToAssign;
            _linksToUnassign = linksToUnassign;
            _updateType = updateType;
        }

        protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<GUID> restResponse)
        {
            restResponse.Entity = ReadLocationGuid(httpResponse);
            return Task.CompletedTask;
        }

        private GUID ReadLocationGuid(HttpResponse httpResponse)
        {
            GUID result;
            // A location that is missing or unparsable yields a null entity instead of an
            // exception.
            return GUID.TryParse(ReadLastPathSegmentFromResponseLocation(httpResponse), out result) ? result : null;
        }

        private string GetEtag()
        {
            // A non-empty ETag is wrapped in double quotes as an HTTP entity tag, so abc becomes
            // "abc"; a null or empty ETag returns an empty string so the If-Match header is
            // omitted.
            return string.IsNullOrEmpty(_referenceEvent.ETag) ? string.Empty : $"\"{_referenceEvent.ETag}\"";
        }

        private JObject CreateContent()
        {
            var body = new JObject();

            // The whole event is serialized first, and then objectType is overwritten with the
            // type name as a string.
            var referenceEvent = JToken.FromObject(_referenceEvent);
            referenceEvent["objectType"] = _referenceEvent.ObjectTypeName.ToString();
            // GGUID is written into fields only when the event has one, and a fields object is
            // created if serialization produced none.
            if (_referenceEvent.GGUID != null)
            {
                if (referenceEvent["fields"] == null)
                {
                    referenceEvent["fields"] = new JObject();
                }
                referenceEvent["fields"]["GGUID"] = _referenceEvent.GGUID;
            }

            body["referencePeriodicEvent"] = referenceEvent;

            // The optional parts follow one rule: a null or empty value leaves its key out of the
            // body entirely.
            if (_updateType.HasValue)
            {
                body["periodicEventUpdateType"] = _updateType.Value.ToStringValue();
            }

            if (_tagsToAssign?.Any() == true)
            {
                body["tagsToAssign"] = new JArray(_tagsToAssign);
            }
            if (_tagsToUnassign?.Any() == true)
            {
                body["tagsToUnassign"] = new JArray(_tagsToUnassign);
            }

            if (_linksToAssign?.Any() == true)
            {
                body["linksToAssign"] = new JArray(_linksToAssign.Select(CreateLink));
            }
            if (_linksToUnassign?.Any() == true)
            {
                body["linksToUnassign"] = new JArray(_linksToUnassign.Select(CreateLink));
            }

            return body;
        }

        /// <summary>
        /// Puts the link into left-to-right order, then writes it with upper-case field names
        /// wrapped in a "fields" object.
        /// </summary>
        private JObject CreateLink(LinkObject linkObject)
        {
            var normalizedLink = LinkTableObject.CreateLeftToRightOrdered(linkObject);

            var jsonLink = new JObject
            {
                ["LINKDIRECTION"] = normalizedLink.Direction.ToStringValue()
            };

            if (!string.IsNullOrEmpty(normalizedLink.Attribute))
            {
                jsonLink["ATTRIBUTE"] = normalizedLink.Attribute;
            }

            // The side that is the reference event gets no OBJECTTYPE or GGUID, while roles are
            // written for either side; for an event on the left linked to contact C on the right,
            // only OBJECTTYPE2 and GGUID2 are set.
            if (!IsReferenceEventSide(normalizedLink.Left))
            {
                jsonLink["OBJECTTYPE1"] = normalizedLink.Left.ObjectTypeName.ToString();
                jsonLink["GGUID1"] = normalizedLink.Left.Guid.ToString();
            }

            if (!string.IsNullOrEmpty(normalizedLink.Left.Role))
            {
                jsonLink["ROLE1"] = normalizedLink.Left.Role;
            }

            if (!IsReferenceEventSide(normalizedLink.Right))
            {
                jsonLink["OBJECTTYPE2"] = normalizedLink.Right.ObjectTypeName.ToString();
                jsonLink["GGUID2"] = normalizedLink.Right.Guid.ToString();
            }

            if (!string.IsNullOrEmpty(normalizedLink.Right.Role))
            {
                jsonLink["ROLE2"] = normalizedLink.Right.Role;
            }

            return new JObject
            {
                ["fields"] = jsonLink
            };
        }

        /// <summary>
        /// A side counts as the reference event when its GUID is null or equals the event's GGUID.
        /// </summary>
        private bool IsReferenceEventSide(LinkObject.Side side)
        {
            return side.Guid == null || side.Guid == _referenceEvent.GGUID;
        }

    }
}
