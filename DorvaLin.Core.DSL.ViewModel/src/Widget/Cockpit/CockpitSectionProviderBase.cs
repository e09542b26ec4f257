/*
 * Builds a per-session set of cockpit sections keyed by object type and serves them for display
 * and for time-frame sync. The collection is produced lazily through SessionAwareLazy by
 * CreateSections, which runs the virtual InitSections; subclasses register sections through
 * AddSection, which also indexes each section under its secondary object types. Sections lists the
 * available ones, GetActiveObjectTypes and GetInactiveObjectTypes split type names by IsActive,
 * and GetTimeFrameDataObjects finds the section owning a type and loads only GGUIDs for an
 * interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Data.Team;
using DorvaLin.Core.Storage.LegacySync;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
    public abstract class CockpitSectionProviderBase : ICockpitSectionProvider, ITimeFrameSyncInfoProvider
    {
        protected readonly IObjectTypeDefinitionRepository ObjectTypeDefinitionRepository;

        protected readonly ISettings Settings;

        protected readonly ITeamFilterFactory TeamFilterFactory;

        /// <summary>
        /// Every section lookup in this class reads Value here, so the collection is created by
        /// CreateSections only when first needed.
        /// </summary>
        protected readonly SessionAwareLazy<CockpitSectionCollection> SectionsLazy;

        /// <summary>
        /// Iterator method: IsAvailable is checked again each time the result is enumerated, not
        /// once when Sections is read.
        /// </summary>
        private IEnumerable<CockpitSectionViewModel> FilterSectionList()
        {
            foreach (var cockpitSection in PossibleSections.Values)
            {
                if (cockpitSection.IsAvailable)
                {
                    yield return cockpitSection;
                }
            }
        }

        private IReadOnlyDictionary<ObjectTypeName, CockpitSectionViewModel> PossibleSections
        {
            get { return SectionsLazy.Value.PossibleSections; }
        }

        private IReadOnlyDictionary<ObjectTypeName, CockpitSectionViewModel> SecondarySections
        {
            get { return SectionsLazy.Value.SecondarySections; }
        }

        public IEnumerable<CockpitSectionViewModel> Sections
        {
            get { return FilterSectionList(); }
        }

        /// <summary>
        /// For these types GetTimeFrameDataObjects returns null instead of loading anything.
        /// </summary>
        private IList<ObjectTypeName> _objectTypeNamesNotSupportingOfflineSync = new List<ObjectTypeName>
        {
            (ObjectTypeName) "ADDRESS"
        };


        protected CockpitSectionProviderBase(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ISettings settings,
            ITeamFilterFactory teamFilterFactory,
            ISessionAwareCacheManager sessionAwareCacheManager)
        {
            this.ObjectTypeDefinitionRepository = objectTypeDefinitionRepository;
            this.Settings = settings;
            this.TeamFilterFactory = teamFilterFactory;
            // CreateSections is passed as a delegate, not called, so this constructor does not
            // itself invoke the virtual InitSections.
            this.SectionsLazy = new SessionAwareLazy<CockpitSectionCollection>(sessionAwareCacheManager, CreateSections);
        }

        private CockpitSectionCollection CreateSections()
        {
            var sections = new CockpitSectionCollection();
            InitSections(sections);
            return sections;
        }

        /// <summary>
        /// The default registers only APPOINTMENT; an override replaces this unless it calls the
        /// base method.
        /// </summary>
        protected virtual void InitSections(CockpitSectionCollection sections)
        {
            this.AddSection(sections, (ObjectTypeName) "APPOINTMENT");
        }

        protected void AddSection(CockpitSectionCollection sections, ObjectTypeName objectTypeName, string sectionTitle = "")
        {
            this.AddSection(sections, objectTypeName, CreateCockpitSection(objectTypeName, sectionTitle));
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so registering the same main type twice, or a
        /// secondary type already claimed by another section, fails. One section may appear under
        /// many secondary keys.
        /// </summary>
        protected void AddSection(CockpitSectionCollection sections, ObjectTypeName objectTypeName, CockpitSectionViewModel section)
        {
            sections.PossibleSections.Add(objectTypeName, section);
            foreach (ObjectTypeName objTypeName in section.SecondaryObjectTypeNames)
            {
                sections.SecondarySections.Add(objTypeName, section);
            }
        }

        protected virtual CockpitSectionViewModel CreateCockpitSection(ObjectTypeName objectTypeName, string sectionTitle = "")
        {
            CockpitSectionViewModel cockpitSection;
            if (objectTypeName.Equals((ObjectTypeName) "TODO"))
            {
                cockpitSection = new TodoCockpitSection(
                    sectionTitle,
                    Settings,
                    this.ObjectTypeDefinitionRepository,
                    this.TeamFilterFactory);
            }
            else if (objectTypeName.Equals((ObjectTypeName) "APPOINTMENT"))
            {
                cockpitSection = new AppointmentAndAttachedPartsCockpitSectionViewModel(Settings, ObjectTypeDefinitionRepository, TeamFilterFactory);
            }
            else
            {
                cockpitSection = new CockpitSectionViewModel(objectTypeName,
                    sectionTitle,
                    Settings,
                    this.ObjectTypeDefinitionRepository,
                    this.TeamFilterFactory);
            }
            return cockpitSection;
        }

        /// <summary>
        /// Each active section contributes its main type followed by all its secondary types, in
        /// dictionary enumeration order.
        /// </summary>
        public IEnumerable<ObjectTypeName> GetActiveObjectTypes()
        {
            List<ObjectTypeName> objectTypeNameList = new List<ObjectTypeName>();
            foreach (CockpitSectionViewModel cockpitSection in PossibleSections.Values)
            {
                if (cockpitSection.IsActive)
                {
                    objectTypeNameList.Add(cockpitSection.MainObjectTypeName);
                    foreach (ObjectTypeName secondaryObjectType in cockpitSection.SecondaryObjectTypeNames)
                    {
                        objectTypeNameList.Add(secondaryObjectType);
                    }
                }
            }
            return objectTypeNameList;
        }

        /// <summary>
        /// Mirrors GetActiveObjectTypes with the condition negated, so every registered section's
        /// types land in exactly one of the two results.
        /// </summary>
        public IEnumerable<ObjectTypeName> GetInactiveObjectTypes()
        {
            List<ObjectTypeName> objectTypeNameList = new List<ObjectTypeName>();
            foreach (CockpitSectionViewModel cockpitSection in PossibleSections.Values)
            {
                if (!cockpitSection.IsActive)
                {
                    objectTypeNameList.Add(cockpitSection.MainObjectTypeName);
                    foreach (ObjectTypeName secondaryObjectType in cockpitSection.SecondaryObjectTypeNames)
                    {
                        objectTypeNameList.Add(secondaryObjectType);
                    }
                }
            }
            return objectTypeNameList;
        }

        public async Task<IEnumerable<DataObjectTag>> GetTimeFrameDataObjects(
            ObjectTypeName objectTypeName,
            DateTime intervalStart,
            DateTime intervalEnd,
            IBackend backend)
        {
            // Null, not an empty sequence, is returned here, so callers must check for it.
            if (this._objectTypeNamesNotSupportingOfflineSync.Contains(objectTypeName))
                return (IEnumerable<DataObjectTag>) null;
            // Only the GGUID field is requested because the result is reduced to type and GUID
            // tags below.
            List<FieldName> requestedFields = new List<FieldName>
            {
                FieldNames.Gguid
            };
            CockpitSectionViewModel cockpitSectionViewModel;
            // TryGetValue leaves the variable null on a miss, which selects the secondary lookup;
            // a type that is a main key is always served as main data.
            this.PossibleSections.TryGetValue(objectTypeName, out cockpitSectionViewModel);
            IDataObjectList requestResult;
            if (cockpitSectionViewModel == null)
            {
                // The indexer throws KeyNotFoundException when the type is neither a main nor a
                // secondary key.
                cockpitSectionViewModel = this.SecondarySections[objectTypeName];
                requestResult = await cockpitSectionViewModel.LoadSecondaryData(objectTypeName, intervalStart, intervalEnd, -1, requestedFields, backend);
            }
            else
                requestResult = await cockpitSectionViewModel.LoadMainData(intervalStart, intervalEnd, -1, requestedFields, backend);
            // Select is deferred, so the tags are built only when the caller enumerates the
            // result.
            return ((IEnumerable<IDataObject>) requestResult.Objects)
                .Select(dataObject => new DataObjectTag(dataObject.ObjectTypeName, (GUID) dataObject.GGUID));
        }

        /// <summary>
        /// PossibleSections maps each main type to its section; SecondarySections maps each
        /// secondary type back to the owning section, so the same instance can appear in both.
        /// </summary>
        public sealed class CockpitSectionCollection
        {
            public Dictionary<ObjectTypeName, CockpitSectionViewModel> PossibleSections { get; } =
                new Dictionary<ObjectTypeName, CockpitSectionViewModel>();

            public Dictionary<ObjectTypeName, CockpitSectionViewModel> SecondarySections { get; } =
                new Dictionary<ObjectTypeName, CockpitSectionViewModel>();
        }
    }
}
