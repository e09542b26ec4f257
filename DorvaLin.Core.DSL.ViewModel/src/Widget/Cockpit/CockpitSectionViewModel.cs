/*
 * Represents one cockpit section built around a main object type and, in some sections, further
 * secondary object types that are kept only while the object type repository lists them. The
 * section's active flag lives in a settings dictionary keyed by main object type name, which is
 * read, changed and then written back as a whole. CreateWidgetDefinition and
 * CreateInitialitzedContextItems must get the same base name, because each embedded list finds its
 * data through the context item named base name plus object type name. Loading asks the backend
 * for records in a time interval on START_DT, with a team filter for user-sensitive main types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.Backend;
using DorvaLinStorage = DorvaLin.Core.Storage;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Value;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Cockpit;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
    /// <summary>
    /// Derived classes supply the secondary behaviour: they can fill
    /// PossibleSecondaryObjectTypeNames and override GetSecondarySectionTitle and
    /// LoadSecondaryData, whose base versions throw NotSupportedException.
    /// </summary>
    public class CockpitSectionViewModel : WidgetViewModel
    {
        /// <summary>
        /// Source of the CockpitSectionsVisibility dictionary that holds the active flag of every
        /// section, keyed by main object type name.
        /// </summary>
        private readonly ISettings _settings;

        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        private readonly ITeamFilterFactory _teamFilterFactory;
                
        /// <summary>
        /// Cache behind MainObjectTypeDefinition; it stays null until the first read, and stays
        /// null after a lookup that finds nothing.
        /// </summary>
        private IObjectTypeDefinition _mainObjectTypeDefinition;

        /// <summary>
        /// Candidate secondary types before the rights check; nothing in this class adds to it, so
        /// the base class has no secondary types.
        /// </summary>
        protected readonly List<ObjectTypeName> PossibleSecondaryObjectTypeNames = new List<ObjectTypeName>();

        /// <summary>
        /// Static, so one factory is shared by every section instance.
        /// </summary>
        private static readonly ICockpitMassDataContextItemFactory _massDataContextItemFactory = new CockpitMassDataContextItemFactory();

        /// <summary>
        /// SubOptions hands out this same list, not a copy, so callers adding or removing options
        /// change the section directly.
        /// </summary>
        protected readonly List<CockpitSectionOptionViewModel> SubOptionList = new List<CockpitSectionOptionViewModel>();

        public virtual ObjectTypeName MainObjectTypeName { get; }

        /// <summary>
        /// Re-evaluated on each enumeration, so a name appears only while the repository lists it
        /// at that moment.
        /// </summary>
        public virtual IEnumerable<ObjectTypeName> SecondaryObjectTypeNames => FilterSecondaryObjectTypeByRight();

        public string MainTitle { get; }

        public IList<CockpitSectionOptionViewModel> SubOptions => SubOptionList;

        public bool IsAvailable => HasRightForMainObjectType();

        /// <summary>
        /// Being listed in the repository's ObjectTypeNames is the only test used here for the
        /// right to the main type.
        /// </summary>
        private bool HasRightForMainObjectType() => _objectTypeDefinitionRepository.ObjectTypeNames.Contains(MainObjectTypeName);

        public virtual bool IsActive
        {
            get
            {
                // The result of TryGetValue is ignored; a missing key leaves settings null, which
                // the next line treats as inactive.
                GetSectionsSettings().TryGetValue(MainObjectTypeName, out var settings);
                // A section stored as active still reads false once its main type is no longer
                // available.
                return settings != null && settings.IsActive && IsAvailable;
            }
            set
            {
                // Order matters: the entry must exist before SetValueToSettings indexes it, or the
                // indexer throws for a missing key or fails on a null entry; the dictionary is
                // then assigned back to the setting value before the change is announced.
                var cockpitSectionsSettings = GetSectionsSettings();
                CreateSettingForSectionIfNecessary(cockpitSectionsSettings);
                SetValueToSettings(value, cockpitSectionsSettings);
                ReStoreSectionsSettings(cockpitSectionsSettings);
                OnPropertyChanged(nameof(IsActive));
            }
        }

        /// <summary>
        /// Looked up on first use; a null result is not cached, so a missing definition is searched
        /// for again on every access.
        /// </summary>
        protected IObjectTypeDefinition MainObjectTypeDefinition => _mainObjectTypeDefinition ?? (_mainObjectTypeDefinition = GetObjectTypeDefinition(MainObjectTypeName));

        protected override string LocalAccessibilityId => MainObjectTypeName;

        public CockpitSectionViewModel(ObjectTypeName mainObjectTypeName, string mainTitle, ISettings settings,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ITeamFilterFactory teamFilterFactory)
        {
            MainObjectTypeName = mainObjectTypeName;
            MainTitle = mainTitle;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _teamFilterFactory = teamFilterFactory;
            _settings = settings;
        }

        private IEnumerable<ObjectTypeName> FilterSecondaryObjectTypeByRight()
        {
            foreach (var one in PossibleSecondaryObjectTypeNames)
            {
                if (_objectTypeDefinitionRepository.ObjectTypeNames.Contains(one))
                {
                    yield return one;
                }
            }
        }

        public virtual string GetSecondarySectionTitle(ObjectTypeName objectTypeName) => throw new NotSupportedException("Call it only for sections which has secondary object type!");

        /// <summary>
        /// A lazy iterator: nothing is created until the caller enumerates, and each enumeration
        /// builds new items. The main item comes first, then one per secondary type that passes the
        /// rights filter; types the repository cannot resolve are skipped, so the sequence may be
        /// empty.
        /// </summary>
        public IEnumerable<ICockpitMassDataContextItem> CreateInitialitzedContextItems(string baseContextItemName,
            ICoreDataObjectFactory coreDataObjectFactory, IFieldResolverService fieldResolverService,
            DateTime displayedDate, IBackend backend)
        {
            var mainCockpitMassDataContextItem = CreateInitializedCockpitMassDataContextItem(baseContextItemName, coreDataObjectFactory, fieldResolverService, displayedDate, MainObjectTypeName, backend);
            if (mainCockpitMassDataContextItem != null)
            {
                yield return mainCockpitMassDataContextItem;
            }
            foreach (var secondaryObjectTypeName in SecondaryObjectTypeNames)
            {
                var item = CreateInitializedCockpitMassDataContextItem(baseContextItemName, coreDataObjectFactory, fieldResolverService, displayedDate, secondaryObjectTypeName, backend);
                if (item != null)
                {
                    yield return item;
                }
            }
        }

        private ICockpitMassDataContextItem CreateInitializedCockpitMassDataContextItem(string baseContextItemName, ICoreDataObjectFactory coreDataObjectFactory, IFieldResolverService fieldResolverService, DateTime displayedDate, ObjectTypeName objectTypeName, IBackend backend)
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectType(objectTypeName, out var objectType))
            {
                return null;
            }
            // The item name is baseContextItemName followed by the object type name;
            // CreateCockpitEmbeddedListDefinition builds the same string as its DataSource, which
            // is how a list and its data find each other.
            var result = _massDataContextItemFactory.Create(this, objectType, baseContextItemName + objectTypeName, backend, coreDataObjectFactory, _objectTypeDefinitionRepository, fieldResolverService, displayedDate);
            var massDataContextItemDefinition = new MassDataContextItemDefinition();
            // Every item is initialized with a fresh, default MassDataContextItemDefinition.
            result.Initialize(massDataContextItemDefinition);
            return result;
        }

        public WidgetDefinition CreateWidgetDefinition(string baseContextItemName)
        {
            // The combined appointment layout is chosen from the unfiltered candidate list, so it
            // is used even when the rights check leaves no secondary types and the secondary
            // dictionary comes out empty.
            if ((MainObjectTypeName == ObjectTypeNames.Appointment) && PossibleSecondaryObjectTypeNames.Any())
            {
                return CreateAppointmentCockpitSectionDefinition(baseContextItemName);
            }
            return CreateCockpitEmbeddedListDefinition(baseContextItemName, MainObjectTypeName, MainTitle);
        }

        private AppointmentCockpitSectionDefinition CreateAppointmentCockpitSectionDefinition(string baseContextItemName)
        {
            var mainDefinition = CreateCockpitEmbeddedListDefinition(baseContextItemName, MainObjectTypeName, MainTitle);
            var secondaryDefinitions = CreateSecondaryDefinitions(baseContextItemName);
            var appointmentCockpitSectionDefinition = new AppointmentCockpitSectionDefinition()
            {
                MainDefinition = mainDefinition,
                SecondaryDefinitions = secondaryDefinitions
            };
            return appointmentCockpitSectionDefinition;
        }

        /// <summary>
        /// With the base GetSecondarySectionTitle, any secondary name that passes the rights filter
        /// makes this method throw, so sections with secondary types rely on an override.
        /// </summary>
        private Dictionary<ObjectTypeName, CockpitEmbeddedListDefinition> CreateSecondaryDefinitions(string baseContextItemName)
        {
            var result = new Dictionary<ObjectTypeName, CockpitEmbeddedListDefinition>();
            foreach (var one in SecondaryObjectTypeNames)
            {
                var embeddedListDefinition = CreateCockpitEmbeddedListDefinition(baseContextItemName, one, GetSecondarySectionTitle(one));
                // Only secondary lists get HideWhenEmpty; the main list's setting is left
                // untouched.
                embeddedListDefinition.HideWhenEmpty = true;
                // Add throws on a duplicate key, so PossibleSecondaryObjectTypeNames must not list
                // a type twice.
                result.Add(one, embeddedListDefinition);
            }
            return result;
        }

        private static CockpitEmbeddedListDefinition CreateCockpitEmbeddedListDefinition(string baseContextItemName, ObjectTypeName objectTypeName, string title)
        {
            var embeddedListDefinition = new CockpitEmbeddedListDefinition
            {
                Caption = new TranslationProperty(title),
                DataSource = new MassDataContextItemProperty(baseContextItemName + objectTypeName),
                ExtendedListEntryMode = ExtendedListEntryMode.Auto,

            };
            return embeddedListDefinition;
        }

        private Dictionary<ObjectTypeName, CockpitSectionSetting> GetSectionsSettings() => _settings.CockpitSectionsVisibility.Value;

        public virtual async Task<IDataObjectList> LoadMainData(DateTime intervalStartTime, DateTime intervalEndTime,
            int limit, List<FieldName> requiredFields, IBackend backend) => await Load(MainObjectTypeName, intervalStartTime, intervalEndTime, limit, requiredFields, backend);

        /// <summary>
        /// Serves main and secondary types alike; START_DT is passed as the field the backend
        /// compares against the interval.
        /// </summary>
        protected async Task<IDataObjectList> Load(ObjectTypeName objectTypeName, DateTime intervalStartTime, DateTime intervalEndTime, int limit, List<FieldName> requiredFields, IBackend backend)
        {
            // Changes the caller's list in place, so the added fields remain in requiredFields
            // after the call.
            FixTortaVelError(requiredFields);
            return (DataObjectList) (await backend.GetDataObjectsByInterval(objectTypeName, intervalStartTime, intervalEndTime, "START_DT", limit, requiredFields, CreateTeamFilter()));
        }
        
        /// <summary>
        /// Each field is added only when missing, so repeated calls on the same list add no
        /// duplicates.
        /// </summary>
        private void FixTortaVelError(List<FieldName> requiredFields)
        {
            if (!requiredFields.Contains((FieldName)"START_DT"))
            {
                requiredFields.Add((FieldName)"START_DT");
            }
            if (!requiredFields.Contains((FieldName)"FOREIGNEDITPERMISSION"))
            {
                requiredFields.Add((FieldName)"FOREIGNEDITPERMISSION");
            }
        }

        private void CreateSettingForSectionIfNecessary(Dictionary<ObjectTypeName, CockpitSectionSetting> cockpitSectionsSettings)
        {
            if (SettingForThisSectionDoesNotExist())
            {
                // Replaces a null entry as well as filling a missing key; the check reads the
                // dictionary from the settings again rather than using the one passed in.
                cockpitSectionsSettings[MainObjectTypeName] = new CockpitSectionSetting();
            }
        }

        private bool SettingForThisSectionDoesNotExist() => !_settings.CockpitSectionsVisibility.Value.TryGetValue(MainObjectTypeName, out var setting) || setting == null;

        private void SetValueToSettings(bool value, Dictionary<ObjectTypeName, CockpitSectionSetting> cockpitSectionsSettings) => cockpitSectionsSettings[MainObjectTypeName].IsActive = value;

        private void ReStoreSectionsSettings(Dictionary<ObjectTypeName, CockpitSectionSetting> cockpitSectionsSettings) => _settings.CockpitSectionsVisibility.Value = cockpitSectionsSettings;

        /// <summary>
        /// Only a user-sensitive main type gets a filter, built with the logged-in user and public
        /// records as system entries; an unknown definition or a false flag yields null. The filter
        /// always follows the main type, also when Load runs for a secondary type.
        /// </summary>
        protected TeamFilter CreateTeamFilter() =>
            MainObjectTypeDefinition?.IsUserSensitive == true
                ? _teamFilterFactory.CreateWithDefaultRole(MainObjectTypeName, new[] { TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.LoggedInUser), TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.PublicRecords) })
                : null;

        public virtual Task<IDataObjectList> LoadSecondaryData(ObjectTypeName secondaryObjectType, DateTime intervalStartTime, DateTime intervalEndTime, int limit, List<FieldName> requiredFields, IBackend backend) => throw new NotSupportedException("Call it only for sections which has secondary object type!");

        /// <summary>
        /// Matches records that began before the interval and are still running at its start, or
        /// that start within the interval, from its start up to its end.
        /// </summary>
        protected IQueryFilter CreateTimeCriteria(DateTime intervalStartTime, DateTime intervalEndTime)
        {
            var mainObjectTypeHasDateOnlyIntervalFields = MainObjectTypeHasDateOnlyIntervalFields();
            // For an interval starting at 09:00, a record running 08:00 to 09:00 fails END_DT
            // greater than 09:00 and is left out; with date-only fields GreaterThanOrEqual lets a
            // record whose END_DT equals the interval start still match.
            var endTimeOperator = mainObjectTypeHasDateOnlyIntervalFields ? ComparisonOperator.GreaterThanOrEqual : ComparisonOperator.GreaterThan;
            var startTimeLessThan = new DateTimeComparisonFilter((FieldName)"START_DT", ComparisonOperator.LessThan, intervalStartTime);
            var timeValidTest = new DateTimeComparisonFilter((FieldName)"END_DT", endTimeOperator, intervalStartTime);
            
            var leftPartOfOr = new LogicFilter(LogicFilterType.And, startTimeLessThan, timeValidTest);
            
            // With an interval of 09:00 to 17:00, a record starting at 12:00 matches here whatever
            // its END_DT, and one starting exactly at 09:00 or 17:00 matches too, since both
            // bounds are inclusive.
            var rightPartOfOr = new LogicFilter(LogicFilterType.And,
                new DateTimeComparisonFilter((FieldName)"START_DT", ComparisonOperator.GreaterThanOrEqual, intervalStartTime),
                new DateTimeComparisonFilter((FieldName)"START_DT", ComparisonOperator.LessThanOrEqual, intervalEndTime));
            
            return new LogicFilter(LogicFilterType.Or, leftPartOfOr, rightPartOfOr);
        }

        /// <summary>
        /// Both fields must be flagged date-only; a single date-only field keeps the strict
        /// GreaterThan operator.
        /// </summary>
        private bool MainObjectTypeHasDateOnlyIntervalFields() => IsDateField((FieldName)"START_DT") && IsDateField((FieldName)"END_DT");

        private bool IsDateField(FieldName fieldName)
        {
            var dateTimeFormatOption = GetDateTimeFormatOption(fieldName);
            if (dateTimeFormatOption == null) return false;
            // HasFlag accepts DateOnly combined with other flags; a missing type definition, a
            // missing field or a null option all count as not date-only.
            return dateTimeFormatOption.Value.HasFlag(DateTimeFormatOption.DateOnly);
        }

        private DateTimeFormatOption? GetDateTimeFormatOption(FieldName fieldName)
        {
            if (MainObjectTypeDefinition == null) return null;
            if (!MainObjectTypeDefinition.Fields.TryGetValue(fieldName, out var field)) return null;
            return field.DateTimeFormatOption;
        }

        /// <summary>
        /// Returns null instead of throwing when the repository has no definition for the name.
        /// </summary>
        protected IObjectTypeDefinition GetObjectTypeDefinition(ObjectTypeName objectTypeName) => _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out var objectTypeDefinition) ? objectTypeDefinition : null;
    }
}
