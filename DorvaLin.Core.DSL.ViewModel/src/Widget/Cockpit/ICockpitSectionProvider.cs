/*
 * Supplies the sections shown in a cockpit as view models.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
    public interface ICockpitSectionProvider
    {
        IEnumerable<CockpitSectionViewModel> Sections { get; }
        
    }
}
