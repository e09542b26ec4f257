/*
 * Declares the start of a record navigation builder for editing a target object from a source
 * form.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Navigation
{
    public interface IRecordNavigationFactory
    {
        IRecordNavigationBuilder CreateForEdit(
            IFormViewModel sourceForm,
            ICoreDataObject targetCoreDataObject);
    }
}
