/*
 * Sets up the cockpit sections for one variant. It adds to-do, phone-call, holiday and task
 * sections on top of the base list. Phone-call sections get their own view model type, and every
 * other object type is built by the base provider.
 */
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.Team;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource.Strings;
using System;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
    public class GwCockpitSectionProvider : CockpitSectionProviderBase
    {
        public GwCockpitSectionProvider(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ISettings settings,
            ITeamFilterFactory teamFilterFactory,
            ISessionAwareCacheManager sessionAwareCacheManager)
            : base(objectTypeDefinitionRepository, settings, teamFilterFactory, sessionAwareCacheManager)
        {
        }

        /// <summary>
        /// The base setup runs before these four sections are added. Each AddSection call pairs a
        /// key string with a localized caption.
        /// </summary>
        protected override void InitSections(CockpitSectionCollection sections)
        {
            base.InitSections(sections);

            AddSection(sections, "TODO", Strings.CockpitTodoSectionCaption);
            AddSection(sections, "GWPHONECALL", Strings.CockpitPhoneCallSectionCaption);
            AddSection(sections, "HOLIDAY", Strings.CockpitHolidaySectionCaption);
            AddSection(sections, "TASK", Strings.CockpitJobSectionCaption);
        }

        protected override CockpitSectionViewModel CreateCockpitSection(
            ObjectTypeName objectTypeName, string sectionTitle = "")
        {
            // Only the phone-call type is handled here. Its view model gets the settings,
            // repository and team filter factory, but not the session cache manager that the base
            // constructor receives.
            if (objectTypeName.Equals(ObjectTypeNames.PhoneCall))
            {
                return new GwPhoneCallCockpitSectionViewModel(sectionTitle, Settings, ObjectTypeDefinitionRepository, TeamFilterFactory);
            }
            return base.CreateCockpitSection(objectTypeName, sectionTitle);
        }
    }
}
