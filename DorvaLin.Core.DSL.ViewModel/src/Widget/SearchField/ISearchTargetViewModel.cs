/*
 * Describes a search target with a settable visibility flag, a message, and the property it
 * searches.
 */
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.DSL.ViewModel.Widget.SearchField
{
    public interface ISearchTargetViewModel
    {
        bool Visibility { get; set; }
        MassDataMessage Message { get; }
        MassDataProperty SearchMassDataProperty { get; }
    }
}
