/*
 * Builds cockpit mass data context items for ICockpitMassDataContextItemFactory, passing every
 * dependency straight to the constructor and setting DisplayedDate from the extra argument so the
 * first load uses that day.
 */
using System;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
    internal sealed class CockpitMassDataContextItemFactory : ICockpitMassDataContextItemFactory
    {
        public ICockpitMassDataContextItem Create(CockpitSectionViewModel section, ObjectType objectType, string name,
                                                   IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                                   IFieldResolverService fieldResolverService, DateTime displayedDate)
        {
            // DataLimit is not set here and keeps its default until the caller assigns it.
            return new CockpitMassDataContextItem(section, objectType, name, backend, coreDataObjectFactory, objectTypeDefinitionRepository,
                                                   fieldResolverService) { DisplayedDate = displayedDate };
        }
    }
}
