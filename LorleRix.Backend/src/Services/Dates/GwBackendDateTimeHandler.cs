/*
 * Supplies the interval field exceptions for one backend. PROJECT uses STARTDATE and ENDDATE
 * instead of the default fields, and every other type falls back to the base class defaults.
 */
using System.Collections.Generic;
using LorleRix.Backend.Session;
using LorleRix.Backend.Utils;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend.Services.Dates
{
	public class GwBackendDateTimeHandler : BackendDateTimeHandlerBase
	{
		protected override IReadOnlyDictionary<ObjectTypeName, IntervalFieldNames> IntervalFieldExceptions { get; } = new Dictionary<ObjectTypeName, IntervalFieldNames>
		{
			{ (ObjectTypeName)"PROJECT", new IntervalFieldNames((FieldName)"STARTDATE", (FieldName)"ENDDATE") }
		};

		public GwBackendDateTimeHandler(IBackendSession backendSession) : base(backendSession)
		{
		}
	}
}
