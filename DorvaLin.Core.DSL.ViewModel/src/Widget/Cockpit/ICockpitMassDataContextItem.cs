/*
 * Describes a cockpit context item holding mass data of one object type for a displayed date, plus
 * a factory building such items for a section from backend and definition services.
 */
using System;
using System.Threading.Tasks;
using LorleRix.Backend;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
    public interface ICockpitMassDataContextItem : IContextItem
    {
        string Name { get; }
        /// <summary>
        /// The factory sets the first displayed date; the setter lets it change afterwards.
        /// </summary>
        DateTime DisplayedDate { get; set; }

        ObjectType ObjectType { get;  }

        void Initialize(ContextItemDefinition contextItemDefinition);
        void Reset();
        Task RefreshAsync();
    }

    /// <summary>
    /// Without an access modifier this factory interface is internal to its assembly.
    /// </summary>
    interface ICockpitMassDataContextItemFactory
    {
        ICockpitMassDataContextItem Create(CockpitSectionViewModel section, ObjectType objectType, string name,
            IBackend backend,
            ICoreDataObjectFactory coreDataObjectFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IFieldResolverService fieldResolverService,
            DateTime displayedDate);

       
    }
}
