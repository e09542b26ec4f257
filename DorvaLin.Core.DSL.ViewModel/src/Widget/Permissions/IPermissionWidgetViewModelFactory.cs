/*
 * Declares a factory producing any number of permission widget view models for a data object
 * within its owner form.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public interface IPermissionWidgetViewModelFactory
    {
        IEnumerable<WidgetViewModel> Create(ICoreDataObject coreDataObject, IFormViewModel ownerForm);
    }
}
