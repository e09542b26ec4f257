/*
 * Declares navigation to a single core data object or to mass data, each with an optional owner
 * form and form parameter that default to null.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Navigation
{
    public interface INavigationHelper
    {
        void NavigateTo(
            ICoreDataObject coreDataObject,
            IFormViewModel ownerForm = null,
            IFormParameter formParameter = null);

        void NavigateToMassData(
            ICoreMassData coreMassData,
            IFormViewModel ownerForm = null,
            IFormParameter formParameter = null);
    }
}
