/*
 * Builds the list of recent time-record targets for the current user. These are the parents of the
 * user's latest time records, and each can be a task, a project or an address. LoadMassDataAsync
 * first queries the most recent parent GUIDs, then the project and address links of those parents.
 * It then loads the tasks, projects and addresses for every GUID found into one lookup keyed by
 * GGUID. Local functions derive a caption and description for each history entry from its own
 * fields and its linked parents, write them into the two summary fields, and pass the records to
 * ReplaceMassData. The loaders log failures and return empty results.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.TimeRecord
{
	public sealed class GwTimeRecordHistoryMassDataContextItem : MassDataContextItem
	{
		private static readonly ILogger Logger = LogManager.Get<GwTimeRecordHistoryMassDataContextItem>();

		/// <summary>
		/// Set on every returned record by GetResultRecords and named in the hardcoded summary
		/// configuration, so the summary shows the derived caption; DescriptionField works the same
		/// way for the description.
		/// </summary>
		private static readonly FieldName CaptionField = "TIMERECORD_SUMMARY_CAPTION";

		private static readonly FieldName DescriptionField = "TIMERECORD_SUMMARY_DESCRIPTION";

		private readonly IBackend _backend;

		private readonly ICoreDataObjectFactory _coreDataObjectFactory;

		private readonly ISession _session;

		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

		public GwTimeRecordHistoryMassDataContextItem(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, ISession session, IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
			: base(null)
		{
			_backend = backend;
			_coreDataObjectFactory = coreDataObjectFactory;
			_session = session;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			base.SummaryConfiguration = SummaryConfiguration.CreateHardcoded(CaptionField, DescriptionField, FieldNames.DefaultIcon);
		}

		/// <summary>
		/// Joins only the non-null, non-empty parts, so no stray separators appear: Concat(", ",
		/// "", "Berg") gives "Berg", and Concat(", ", "Acme", "Berg") gives "Acme, Berg".
		/// </summary>
		private static string Concat(string separator, params string[] parts)
		{
			return string.Join(separator, from part in parts
				where !string.IsNullOrEmpty(part)
				select part);
		}

		/// <summary>
		/// ReplaceMassData is not called when the address type definition is missing or the history
		/// comes back empty, because GetAddressCaption needs that definition.
		/// </summary>
		protected override async Task LoadMassDataAsync()
		{
			if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Address, out IObjectTypeDefinition addressObjectTypeDefinition))
			{
				IReadOnlyList<GUID> historyGuids = await LoadTimeRecordHistoryAsync();
				if (historyGuids.Any())
				{
					IReadOnlyDictionary<GUID, TimeRecordParent[]> parentLinks = await LoadParentLinksAsync(historyGuids);
					// Includes the history GUIDs themselves so the history records load along with
					// their parents; the array may contain repeats.
					GUID[] parentGuids = historyGuids.Concat(parentLinks.SelectMany((KeyValuePair<GUID, TimeRecordParent[]> links) => from item in links.Value
						select item.ParentGuid)).ToArray();
					// Each loader receives the same mixed GUID list, and each query keeps only
					// objects of its own type.
					IEnumerable<IDataObject> taskDataObjects = await LoadTasksAsync(parentGuids);
					IEnumerable<IDataObject> mergedParentObjects = taskDataObjects.Concat(await LoadProjectsAsync(parentGuids));
					// Keyed by the GGUID string, so later lookups cast each GUID to string.
					Dictionary<string, IDataObject> allDataObjects = mergedParentObjects.Concat(await LoadAddressesAsync(parentGuids)).ToDictionarySafe((IDataObject coreDataObject) => coreDataObject.GGUID);
					// GetResultRecords reads parentLinks and allDataObjects, so it is called only
					// after both are assigned.
					DataObjectList dataObjectList = new DataObjectList(GetResultRecords());
					ReplaceMassData(_coreDataObjectFactory.CreateCoreMassData(dataObjectList, null));

					// Succeeds only if the record has a link to a parent with the given table sign
					// and that parent was loaded. A parent filtered out earlier, such as a blocked
					// task, counts as missing.
					bool TryGetParent(GUID guid, string tableSign, out IDataObject dataObject)
					{
						dataObject = null;
						if (!parentLinks.TryGetValue(guid, out TimeRecordParent[] parents) || !parents.Any())
						{
							return false;
						}
						TimeRecordParent matchingParent = parents.FirstOrDefault((TimeRecordParent parent) => parent.ParentTableSign == (ObjectTypeName)tableSign);
						if (matchingParent != null && allDataObjects.TryGetValue((string)matchingParent.ParentGuid, out IDataObject parentObject))
						{
							dataObject = parentObject;
						}
						return dataObject != null;
					}

					// A missing parent yields an empty string, which Concat then drops from the
					// caption.
					string GetParentValue(GUID guid, string tableSign, Func<IDataObject, string> valueFunc)
					{
						if (!TryGetParent(guid, tableSign, out IDataObject parentObject))
						{
							return string.Empty;
						}
						return valueFunc(parentObject);
					}

					// Companies show only the company name. Otherwise, company "Acme" with first
					// name "Anna", empty prefix and name "Berg" gives "Acme, Anna Berg", and with
					// no company name it gives "Anna Berg".
					string GetAddressCaption(IDataObject dataObject)
					{
						AddressUtil.AddressType addressType = AddressUtil.GetAddressType(dataObject, addressObjectTypeDefinition);
						string companyName = dataObject.GetField<string>(FieldNames.Address.CompanyName);
						if (addressType == AddressUtil.AddressType.Company)
						{
							return companyName;
						}
						string personName = Concat(" ", dataObject.GetField<string>(FieldNames.Address.ChristianName), dataObject.GetField<string>(FieldNames.Address.NamePrefix), dataObject.GetField<string>(FieldNames.Address.Name));
						return Concat(", ", companyName, personName);
					}

					// A task gets its project keyword and address as caption, and its type and
					// keyword as description. A project gets its keyword and address. An address
					// gets only its own caption. Any other type leaves both fields empty.
					void GetConsistentFields(IDataObject dataObject, out string caption, out string description)
					{
						string guid = dataObject.GGUID;
						caption = string.Empty;
						description = string.Empty;
						if (dataObject.ObjectTypeName == ObjectTypeNames.Task)
						{
							caption = Concat(", ", GetParentValue((GUID)guid, "PRJ", (IDataObject parentObject) => parentObject.GetField<string>(FieldNames.Keyword)), GetParentValue((GUID)guid, "ADR", GetAddressCaption));
							description = Concat(", ", dataObject.GetField<string>(FieldNames.GwsType), dataObject.GetField<string>(FieldNames.Keyword));
						}
						else if (dataObject.ObjectTypeName == ObjectTypeNames.Project)
						{
							caption = Concat(", ", dataObject.GetField<string>(FieldNames.Keyword), GetParentValue((GUID)guid, "ADR", GetAddressCaption));
						}
						else if (dataObject.ObjectTypeName == ObjectTypeNames.Address)
						{
							caption = GetAddressCaption(dataObject);
						}
					}

					// Keeps the history order and skips GUIDs whose object was not loaded or
					// produced neither a caption nor a description.
					IEnumerable<IDataObject> GetResultRecords()
					{
						foreach (GUID guid in historyGuids)
						{
							if (!allDataObjects.TryGetValue((string)guid, out IDataObject value))
							{
								continue;
							}
							GetConsistentFields(value, out string caption, out string description);
							if (!string.IsNullOrEmpty(caption) || !string.IsNullOrEmpty(description))
							{
								value.SetField(CaptionField, caption);
								value.SetField(DescriptionField, description);
								yield return value;
							}
						}
					}
				}
			}
		}

		private async Task<IReadOnlyList<GUID>> LoadTimeRecordHistoryAsync()
		{
			try
			{
				// Restricted to the session owner's GUID. Grouping by relation and type as well as
				// parent can yield several rows for one parent. Ordering by the latest insert
				// timestamp puts the most recent first, and the paging arguments are 1 and 50.
				IDataObjectList dataObjectList = await _backend.Query("SELECT MAX(itd.GGUID), itd.PARENTGUID, 'X' AS OBJECT_TYPE_FOR_CUSTOM_QUERY FROM ITDTIME AS itd LEFT OUTER JOIN TABLERELATION AS trl ON trl.GUID2 = itd.PARENTGUID AND trl.RELATIONNAME IN ('ITDTSKPRJ', 'ITDTSKADR', 'ITDPRJADR') AND trl.TABLESIGN1 IN ('ADR', 'PRJ', 'TSK') WHERE itd.PARENTGUID IS NOT NULL AND itd.PARENTTABLENAME IN ('ADDRESS', 'PROJECT', 'TASK') AND itd.USERGUID = " + _session.Owner.Guid.AsHexadecimal + " GROUP BY itd.PARENTGUID, trl.GUID1, trl.RELATIONNAME, itd.PARENTTABLENAME, itd.GWSTYPE ORDER BY MAX(itd.INSERTTIMESTAMP) DESC ", 1, 50);
				// Rows whose PARENTGUID does not parse are skipped, and Distinct removes the
				// repeated parents the grouping can produce.
				return dataObjectList.Objects.SelectByTry(delegate(IDataObject dataObject, out GUID guid)
				{
					GUID value;
					bool result = GUID.TryParse(dataObject.GetField<string>("PARENTGUID"), out value);
					guid = value;
					return result;
				}).Distinct().ToArray();
			}
			catch (Exception exception)
			{
				Logger.Error("Failed loading time record history", exception);
				// An empty result makes LoadMassDataAsync stop before loading anything else.
				return Array.Empty<GUID>();
			}
		}

		private async Task<IReadOnlyDictionary<GUID, TimeRecordParent[]>> LoadParentLinksAsync(IEnumerable<GUID> guids)
		{
			try
			{
				// The GUIDs are written as hexadecimal literals directly into the IN clause.
				string guidFilterValue = string.Join(",", guids.Select((GUID guid) => guid.AsHexadecimal));
				string customQueryText = "SELECT 'X' AS OBJECT_TYPE_FOR_CUSTOM_QUERY, GUID1, GUID2, TABLESIGN1 FROM TABLERELATION WHERE GUID2 IN (" + guidFilterValue + ") AND RELATIONNAME IN ('ITDTSKPRJ', 'ITDTSKADR', 'ITDPRJADR', 'PRIMARYLINKPLUS') AND TABLESIGN1 IN ('PRJ', 'ADR')";
				// GUID2 is the record whose parents are sought and GUID1 is its parent. Grouping
				// by GUID2 lets one record map to both a project and an address.
				return (await _backend.Query(customQueryText, 1, 100)).Objects.Select((IDataObject item) => new TimeRecordParent(new GUID(item.GetField<string>("GUID2")), new GUID(item.GetField<string>("GUID1")), item.GetField<string>("TABLESIGN1"))).GroupBy((TimeRecordParent parent) => parent.Guid)
					.ToDictionary((IGrouping<GUID, TimeRecordParent> group) => group.Key, (IGrouping<GUID, TimeRecordParent> group) => group.ToArray());
			}
			catch (Exception exception)
			{
				Logger.Error("Failed loading parent links", exception);
				// With no links, tasks still get a description from their own fields, and projects
				// still get their keyword as caption.
				return new Dictionary<GUID, TimeRecordParent[]>();
			}
		}

		private async Task<IReadOnlyList<IDataObject>> LoadTasksAsync(IEnumerable<GUID> guids)
		{
			IReadOnlyList<IDataObject> objectList = await LoadDataObjectsAsync(ObjectTypeNames.Task, guids, FieldNames.Gguid, FieldNames.Keyword, FieldNames.GwsType, "BLOCKEDFORTIMEREC");
			// A null flag counts as not blocked. Blocked tasks never enter the lookup, so their
			// history entries are dropped.
			return objectList.Where((IDataObject dataObject) => !dataObject.GetField<bool?>("BLOCKEDFORTIMEREC").GetValueOrDefault()).ToArray();
		}

		private async Task<IReadOnlyList<IDataObject>> LoadProjectsAsync(IEnumerable<GUID> guids)
		{
			return await LoadDataObjectsAsync(ObjectTypeNames.Project, guids, FieldNames.Gguid, FieldNames.Keyword);
		}

		private async Task<IReadOnlyList<IDataObject>> LoadAddressesAsync(IEnumerable<GUID> guids)
		{
			return await LoadDataObjectsAsync(ObjectTypeNames.Address, guids, FieldNames.Gguid, FieldNames.Address.ChristianName, FieldNames.Address.NamePrefix, FieldNames.Address.Name, FieldNames.Address.CompanyName, FieldNames.Address.IsCompany, FieldNames.Address.IsContact);
		}

		private async Task<IReadOnlyList<IDataObject>> LoadDataObjectsAsync(ObjectTypeName objectTypeName, IEnumerable<GUID> guids, params FieldName[] fields)
		{
			try
			{
				// Filters by GGUID against the whole list and widens visibility to all accessible
				// team records of the type.
				Query query = new Query
				{
					Filter = new GuidsComparisonFilter(FieldNames.Gguid, ComparisonOperator.In, guids),
					TeamFilter = TeamFilter.CreateAllAccessible(objectTypeName)
				};
				// Requests page 1 with up to 100 objects, loading only the listed fields.
				return (await _backend.GetDataObjectList(objectTypeName, query, "", null, 1, 100, fields)).Objects;
			}
			catch (Exception exception)
			{
				Logger.Error($"Failed loading {objectTypeName}", exception);
				return Array.Empty<IDataObject>();
			}
		}

		/// <summary>
		/// One link from a record (Guid) to a parent (ParentGuid). The table sign is stored as an
		/// ObjectTypeName so TryGetParent can compare it against cast "PRJ" or "ADR".
		/// </summary>
		private sealed class TimeRecordParent
		{
			public GUID Guid { get; }

			public GUID ParentGuid { get; }

			public ObjectTypeName ParentTableSign { get; }

			public TimeRecordParent(GUID guid, GUID parentGuid, string parentTableSign)
			{
				Guid = guid;
				ParentGuid = parentGuid;
				ParentTableSign = (ObjectTypeName)parentTableSign;
			}
		}
	}
}
