/*
 * Maps object types to TortaVel initializers. CreateObjectTypeInitializer switches on the object
 * type name and passes any name it does not list to the base factory. Separate overrides supply
 * the company, individual contact, contact person and expenses initializers, all built through the
 * inherited CreateInitializer helper. The ticket, event appointment and event registration hooks
 * return null, and the source-form hook returns an empty sequence, so code using these hooks has
 * to cope with both.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
	/// <summary>
	/// Fabrik zum Erstellen von Datenobjekt-Initialisierern für TortaVel.
	/// </summary>
	public class TortaVelDataObjectInitializerFactory : DataObjectInitializerFactory
	{
		public TortaVelDataObjectInitializerFactory(IAppConstructFactory appConstructFactory)
			: base(appConstructFactory)
		{
		}

		protected override IDataObjectInitializer CreateObjectTypeInitializer(ObjectTypeName objectTypeName)
		{
			// The string switch is exact and case-sensitive: "PROJECT" yields a
			// TortaVelProjectObjectInitializer, while "Project" falls through to the base factory.
			switch ((string) objectTypeName)
			{
				case "GWPHONECALL":
					return CreateInitializer<TortaVelPhonecallObjectInitializer>();

				case "GWOPPORTUNITY":
					return CreateInitializer<TortaVelOpportunityObjectInitializer>();

				case "ITDTIME":
					return CreateInitializer<TortaVelTimeRecordObjectInitializer>();

				case "PROJECT":
					return CreateInitializer<TortaVelProjectObjectInitializer>();

				case "TODO":
					return CreateInitializer<TortaVelTodoObjectInitializer>();

				case "GWDISTRIBUTION":
					return CreateInitializer<TortaVelDistributionListObjectInitializer>();

				case "SDX_LEAD":
					return CreateInitializer<TortaVelLeadObjectInitializer>();

				default:
					// Unlisted type names are handed to the base factory unchanged.
					return base.CreateObjectTypeInitializer(objectTypeName);
			}
		}

		protected override IDataObjectInitializer CreateCompanyInitializer()
		{
			return CreateInitializer<TortaVelCompanyObjectInitializer>();
		}

		protected override IDataObjectInitializer CreateContactInitializer()
		{
			return CreateInitializer<TortaVelIndividualContactObjectInitializer>();
		}

		protected override IDataObjectInitializer CreateContactPersonInitializer(ICoreDataObject company)
		{
			// The TortaVel type is created in place of the base contact person initializer; the
			// cast relies on it deriving from ContactPersonObjectInitializer.
			IDataObjectInitializer initializer = CreateInitializer<ContactPersonObjectInitializer,
				TortaVelContactPersonObjectInitializer>();
			(initializer as ContactPersonObjectInitializer).Company = company;
			// The company is assigned before the initializer is returned, so the caller receives
			// an initializer that is already bound to that company.
			return initializer;
		}

		protected override IDataObjectInitializer CreateExpensesObjectInitializer()
		{
			return CreateInitializer<TortaVelExpensesObjectInitializer>();
		}

		/// <summary>
		/// Returning null means no ticket initializer exists for TortaVel.
		/// </summary>
		protected override IDataObjectInitializer CreateTicketObjectInitializer()
		{
			return null;
		}

		protected override IEnumerable<IDataObjectInitializer> CreateInitializersFromSourceForm(ObjectType objectType,
			string sourceCommandInAppId = null)
		{
			// No source-form initializers are produced for any object type or command id. An empty
			// sequence is returned rather than null.
			return Enumerable.Empty<IDataObjectInitializer>();
		}

		/// <summary>
		/// Like the ticket hook, the event appointment and event registration hooks return null,
		/// meaning there is no initializer for these types.
		/// </summary>
		protected override IDataObjectInitializer CreateEventAppointmentInitializer()
		{
			return null;
		}

		protected override IDataObjectInitializer CreateEventRegistrationInitializer()
		{
			return null;
		}
	}
}
