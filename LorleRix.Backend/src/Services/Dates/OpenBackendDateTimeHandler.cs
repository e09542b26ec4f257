/*
 * Supplies the interval field exceptions for the open backend. ITDTASK and PROJECT both use
 * STARTDATE and ENDDATE, and all other object types keep the base class's default start and end
 * fields; the session is only passed on to the base.
 */
using System.Collections.Generic;
using LorleRix.Backend.Session;
using LorleRix.Backend.Utils;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend.Services.Dates
{
	public class OpenBackendDateTimeHandler : BackendDateTimeHandlerBase
	{
		protected override IReadOnlyDictionary<ObjectTypeName, IntervalFieldNames> IntervalFieldExceptions { get; } = new Dictionary<ObjectTypeName, IntervalFieldNames>
		{
			{ (ObjectTypeName)"ITDTASK", new IntervalFieldNames((FieldName)"STARTDATE", (FieldName)"ENDDATE") },
			{ (ObjectTypeName)"PROJECT", new IntervalFieldNames((FieldName)"STARTDATE", (FieldName)"ENDDATE") }
		};

		public OpenBackendDateTimeHandler(IBackendSession backendSession) : base(backendSession)
		{
		}
	}
}
