/*
 * Lists records of one object type for a time interval. The base class supplies the fields,
 * team-filter and order-by values, and this class adds both interval bounds as query values
 * formatted by ToUtcString.
 */
using System;
using VelreRa.Attributes;
using VelreRa.Extensions;
using LorleRix.Backend.Rest.Common.Util;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("type/{ObjectTypeName}/list")]
  [QueryParameter("fields", "{FieldsString}")]
  [QueryParameter("team-filter", "{TeamFilterString}")]
  [QueryParameter("interval-start", "{IntervalStartDateTimeFormatted}")]
  [QueryParameter("interval-end", "{IntervalEndDateTimeFormatted}")]
  [QueryParameter("order-by", "{OrderByString}")]
  public class GwGetDataObjectsByIntervalRestCall : GetDataObjectListRestCallBase
  {
    /// <summary>
    /// The public setters let a caller move the interval after construction, before the request is
    /// sent.
    /// </summary>
    public DateTime IntervalEndDateTime { get; set; }

    private string IntervalEndDateTimeFormatted => IntervalEndDateTime.ToUtcString();

    public DateTime IntervalStartDateTime { get; set; }

    private string IntervalStartDateTimeFormatted => IntervalStartDateTime.ToUtcString();

    public GwGetDataObjectsByIntervalRestCall(
      ITeamFilterStringBuilder teamFilterStringBuilder,
      string objectTypeName, DateTime intervalStart, DateTime intervalEnd) : base(teamFilterStringBuilder)
    {
      // ObjectTypeName comes from the base class and fills the list path.
      ObjectTypeName = objectTypeName;
      IntervalStartDateTime = intervalStart;
      IntervalEndDateTime = intervalEnd;
    }
  }
}
