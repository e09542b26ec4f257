/*
 * Handles the two apply commands by returning a selection to whoever opened the modal form. It
 * takes the first mass-data context item on the form that has a selected object, then dismisses
 * the form with that object wrapped in the result.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Command;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("smartdesign.base.apply_link")]
    [HandlerForCommand("dorvalin.internal.Apply")]
    public class ApplyCommandHandler : CommandHandler
    {
        #region Constructors & Factories
        #endregion

        #region Methods
        protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            var context = sourceForm.Context.GetContextItemsOfType<IMassDataContextItem>().FirstOrDefault(x => x.SelectedDataObject != null);

            var coreDataObject = context?.SelectedDataObject;
            // With no selection anywhere on the form, nothing happens and the form stays open.
            if (coreDataObject != null)
            {
                await sourceForm.DismissAsync(ModalFormResult.CreateWithResultObject(new DataObjectResult(coreDataObject)));
            }
        }
        #endregion
    }
}
