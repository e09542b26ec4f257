/*
 * Opportunity initializer that keeps the base defaults and then proposes the last day of the
 * current year as END_DT.
 */
using DorvaLin.Core.Base.Session;
using VelreRa.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using LorleRix.DomainEntity;
using System;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
	/// <summary>
	/// Klasse zur Initialisierung neuer TortaVel-Opportunities.
	/// </summary>
	public sealed class TortaVelOpportunityObjectInitializer : OpportunityObjectInitializer
	{
		public TortaVelOpportunityObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider, ISession session)
			: base(dateTimeInfoProvider, session)
		{
		}

		protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
		{
			base.SetDefaultValuesFor(coreDataObject, parentDataObject);

			// Uses the provider's Today. For example, any day in year Y yields 31 December of Y.
			DateTime defaultEndDate = ComputeEndOfYear(DateTimeInfoProvider.Today);
			this.CheckRightAndSetValue(coreDataObject, (FieldName)"END_DT", defaultEndDate);
		}

		private DateTime ComputeEndOfYear(DateTime dateTime)
		{
			// Only the year is taken from the input, so the time of day is dropped and the result
			// is midnight.
			return new DateTime(dateTime.Year, 12, 31);
		}
	}
}
