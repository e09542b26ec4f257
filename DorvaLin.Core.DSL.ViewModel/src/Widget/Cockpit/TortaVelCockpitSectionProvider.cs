/*
 * Sets up the cockpit sections for a second variant. It adds only to-do and phone-call sections on
 * top of the base list. Phone-call sections are built as OpenPhoneCallCockpitSectionViewModel, and
 * all other object types go to the base provider.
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
    public class TortaVelCockpitSectionProvider : CockpitSectionProviderBase
    {
        public TortaVelCockpitSectionProvider(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ISettings settings,
            ITeamFilterFactory teamFilterFactory,
            ISessionAwareCacheManager sessionAwareCacheManager)
            : base(objectTypeDefinitionRepository, settings, teamFilterFactory, sessionAwareCacheManager)
        {
        }

        /// <summary>
        /// The base setup runs first. Unlike GwCockpitSectionProvider, this provider adds no
        /// holiday or task sections.
        /// </summary>
        protected override void InitSections(CockpitSectionCollection sections)
        {
            base.InitSections(sections);

            AddSection(sections, "TODO", Strings.CockpitTodoSectionCaption);
            AddSection(sections, "GWPHONECALL", Strings.CockpitPhoneCallSectionCaption);
        }

        protected override CockpitSectionViewModel CreateCockpitSection(
            ObjectTypeName objectTypeName, string sectionTitle = "")
        {
            // A phone-call type returns here before the base factory is reached, so the base never
            // builds that section. The section title is passed through unchanged.
            if (objectTypeName.Equals(ObjectTypeNames.PhoneCall))
            {
                return new OpenPhoneCallCockpitSectionViewModel(sectionTitle, Settings, ObjectTypeDefinitionRepository, TeamFilterFactory);
            }
            return base.CreateCockpitSection(objectTypeName, sectionTitle);
        }
    }
}
