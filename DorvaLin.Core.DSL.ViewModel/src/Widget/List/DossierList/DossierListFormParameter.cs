using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List.DossierList
{
    /// <summary>
    /// Hands the screen to open and the chosen object type to the form opened from a dossier list entry.
    /// </summary>
    public class DossierListFormParameter : IFormParameter
    {
        public DossierListNavigationTarget NavigationTarget { get; }

        public ObjectType ObjectType { get; }

        public DossierListFormParameter(DossierListNavigationTarget navigationTarget, ObjectType objectType)
        {
            NavigationTarget = navigationTarget;
            ObjectType = objectType;
        }
    }
}
