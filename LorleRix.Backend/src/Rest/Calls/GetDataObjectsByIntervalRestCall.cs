/*
 * Describes a list request for objects of one type within a time interval, adding interval query
 * values to the paging, field and filter parameters of the base class. One constructor takes
 * DateTime bounds and has the backend date-time handler serialize each one for the given object
 * type. The other constructor takes bounds that are already strings and stores them unchanged.
 */
using System;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Services.Dates;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectTypeName}/list")]
    [QueryParameter("interval-start", "{IntervalStart}")]
    [QueryParameter("interval-end", "{IntervalEnd}")]
    public class GetDataObjectsByIntervalRestCall : GetDataObjectListRestCallBase
    {
        public GetDataObjectsByIntervalRestCall(IQueryFilterSerializer queryFilterSerializer, 
            ITeamFilterSerializer teamFilterSerializer, ISmartTagFilterSerializer smartTagFilterSerializer, 
            IBackendDateTimeHandler backendDateTimeHandler, ObjectTypeName objectTypeName, 
            DateTime intervalStart, DateTime intervalEnd) : base(queryFilterSerializer, teamFilterSerializer, smartTagFilterSerializer, objectTypeName)
        {
            // Both bounds go through the same handler with the same object type, so the start and
            // end are serialized the same way.
            IntervalStart =
                backendDateTimeHandler.SerializeIntervalValue(objectTypeName, intervalStart);
            IntervalEnd =
                backendDateTimeHandler.SerializeIntervalValue(objectTypeName, intervalEnd);
        }
        
        public GetDataObjectsByIntervalRestCall(IQueryFilterSerializer queryFilterSerializer, 
            ITeamFilterSerializer teamFilterSerializer, ISmartTagFilterSerializer smartTagFilterSerializer, 
            ObjectTypeName objectTypeName, string intervalStart, string intervalEnd) : base(queryFilterSerializer, 
            teamFilterSerializer, smartTagFilterSerializer, objectTypeName)
        {
            IntervalStart = intervalStart;
            IntervalEnd = intervalEnd;
        }

        public string IntervalStart { get; }
        public string IntervalEnd { get; }
    }
}
