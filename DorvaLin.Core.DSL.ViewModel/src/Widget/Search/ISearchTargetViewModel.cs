/*
 * View model that a search is aimed at. It has a settable visibility flag, the mass-data message
 * it shows, and the mass-data context item property tied to the search.
 */
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget.List.Scrolling;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Widget.List;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search
{
    public interface ISearchTargetViewModel
    {
        bool Visibility { get; set; }
        MassDataMessage Message { get; }
        MassDataContextItemProperty SearchMassDataProperty { get; }
    }
}
