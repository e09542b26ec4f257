/*
 * Builds the cockpit section that lists appointments, with linked addresses as its only secondary
 * object type. LoadSecondaryData first collects the GUIDs of appointments in the time interval
 * under the section's team filter. It then asks the backend for the addresses linked to those
 * appointments and drops repeated GUIDs. Backend exceptions in either step are caught, so the
 * caller gets an empty list instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.Team;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
	public class AppointmentAndAttachedPartsCockpitSectionViewModel : CockpitSectionViewModel
	{
		public AppointmentAndAttachedPartsCockpitSectionViewModel(ISettings settings, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ITeamFilterFactory teamFilterFactory)
			: base((ObjectTypeName)"APPOINTMENT", Strings.CockpitAppointmentSectionCaption, settings, objectTypeDefinitionRepository, teamFilterFactory)
		{
			// ADDRESS is the only secondary type; LoadSecondaryData and GetSecondarySectionTitle
			// throw ArgumentException for any other type.
			PossibleSecondaryObjectTypeNames.Add((ObjectTypeName)"ADDRESS");
		}

		public override async Task<IDataObjectList> LoadSecondaryData(ObjectTypeName secondaryObjectType, DateTime intervalStartTime, DateTime intervalEndTime, int limit, List<FieldName> requiredFields, IBackend backend)
		{
			if (secondaryObjectType.Equals(new ObjectTypeName("ADDRESS")))
			{
				// If this step fails or finds no appointments, the next step returns an empty list
				// without querying the backend.
				var mainGuids = await GetMainGuids(intervalStartTime, intervalEndTime, backend);
				return await GetLinkedSecondaryDataObjects(mainGuids.ToList(), secondaryObjectType, requiredFields, backend);
			}

			throw new ArgumentException("Appointment section only have ADDRESS as secondary object type!");
		}

		private async Task<IEnumerable<GUID>> GetMainGuids(DateTime intervalStartTime, DateTime intervalEndTime, IBackend backend)
		{
			var teamFilter = CreateTeamFilter();

			try
			{
				// Only GGUID is requested, because these appointments serve only as keys for the
				// link query.
				var mainDataObjects = await backend.GetDataObjectsByInterval(
					MainObjectTypeName,
					intervalStartTime,
					intervalEndTime,
					null,
					-1,
					new[] { FieldNames.Gguid },
					teamFilter);

				return mainDataObjects.Objects.Select(dataObject => (GUID)dataObject.GGUID);
			}
			catch (BackendException)
			{
				return Enumerable.Empty<GUID>(); ;
			}
		}

		private async Task<IDataObjectList> GetLinkedSecondaryDataObjects(IReadOnlyCollection<GUID> mainObjectGuids, ObjectTypeName secondaryObjectTypeName, List<FieldName> requiredFields, IBackend backend)
		{
			IDataObjectList mergedTimeFrames = new DataObjectList();

			// The early return keeps the link query from being sent with an empty GUID collection.
			if (!mainObjectGuids.Any())
				return new DataObjectList();

			// The accessible-teams filter applies only when the secondary type's definition is
			// user sensitive; otherwise the query carries no team filter.
			var teamFilter = GetObjectTypeDefinition(secondaryObjectTypeName).IsUserSensitive ? TeamFilter.CreateAllAccessible(secondaryObjectTypeName) : null;
			var query = new Query
			{
				TeamFilter = teamFilter
			};

			try
			{
				mergedTimeFrames = await backend.GetLinkedDataObjects(
					LorleRix.DomainEntity.ObjectTypeNames.Appointment,
					mainObjectGuids,
					LorleRix.DomainEntity.ObjectTypeNames.Address,
					null,
					query,
					null,
					null,
					1,
					-1,
					requiredFields,
					true);
			}
			catch (BackendException)
			{
				// The assignment above never completed, so this is still the empty list created at
				// the top of the method.
				return mergedTimeFrames;
			}

			return RemoveDuplicates(mergedTimeFrames);
		}

		/// <summary>
		/// Keeps the first object for each GGUID in the original order, for example A, B, A becomes
		/// A, B.
		/// </summary>
		private IDataObjectList RemoveDuplicates(IDataObjectList dataObjectList)
		{
			var guidList = new HashSet<GUID>();
			var distinctDataObjectList = new DataObjectList();

			foreach (var dataObject in dataObjectList.Objects)
			{
				if (!guidList.Contains(dataObject.GGUID))
				{
					distinctDataObjectList.AddObject(dataObject);
					guidList.Add(dataObject.GGUID);
				}
			}

			return distinctDataObjectList;
		}

		public override string GetSecondarySectionTitle(ObjectTypeName objectTypeName)
		{
			if (objectTypeName.Equals(new ObjectTypeName("ADDRESS")))
				return DorvaLin.Core.Base.Resource.Strings.Strings.CockpitAppointmentLinkedContactSectionCaption;

			throw new ArgumentException("Appointment section only have ADDRESS as secondary object type!");
		}
	}
}
