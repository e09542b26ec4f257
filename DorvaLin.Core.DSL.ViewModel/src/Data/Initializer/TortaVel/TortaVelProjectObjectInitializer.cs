/*
 * Project initializer that keeps the base project defaults and then sets PRJSTATUS to 0 through
 * CheckRightAndSetValue.
 */
using DorvaLin.Core.Base.Session;
using VelreRa.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
	/// <summary>
	/// Klasse zur Initialisierung von Projektobjekten.
	/// </summary>
	public sealed class TortaVelProjectObjectInitializer : ProjectObjectInitializer
	{
		public TortaVelProjectObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider, ISession session)
			: base(dateTimeInfoProvider, session)
		{
		}

		protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
		{
			// The base defaults run first, so the PRJSTATUS value below replaces any value they
			// set.
			base.SetDefaultValuesFor(coreDataObject, parentDataObject);

			this.CheckRightAndSetValue(coreDataObject, (FieldName)"PRJSTATUS", 0);
		}
	}
}
