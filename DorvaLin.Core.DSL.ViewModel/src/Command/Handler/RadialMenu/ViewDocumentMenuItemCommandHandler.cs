/*
 * Handles a radial-menu command that views a document by opening it. Availability depends on the
 * data object's type: only ARCHIVE or URL objects qualify. The pending data-object task and the
 * services passed to the constructor belong to the base handler.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Document;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.RadialMenu
{
  [HandlerForCommand("smartdesign.document.menuitem_document_view")]
  public class ViewDocumentMenuItemCommandHandler : DocumentMenuItemCommandHandler
  {
    /// <summary>
    /// Selects the Open action for the base handler to use.
    /// </summary>
    protected override DocumentAction DocumentAction
    {
      get
      {
        return DocumentAction.Open;
      }
    }

    public ViewDocumentMenuItemCommandHandler(INavigationService navigationService, IDataObjectRepository dataObjectRepository)
      : base(navigationService, dataObjectRepository)
    { }

    public override CommandCanExecuteState CanExecute()
    {
      // While the data-object task has no result yet, the state is Indeterminate, so a pending
      // load is not reported as not executable.
      if (!CompleteCoreDataObjectCommandTask.TryGetResult(out ICoreDataObject coreDataObject))
      {
        return CommandCanExecuteState.Indeterminate;
      }

      if (IsExecutable(coreDataObject))
      {
        return CommandCanExecuteState.Executable;
      }

      return CommandCanExecuteState.NotExecutable;
    }

    protected override bool IsExecutable(ICoreDataObject coreDataObject)
    {
      // Either type match is enough; any other type makes CanExecute return NotExecutable.
      return IsTypeOf(coreDataObject, "ARCHIVE") || IsTypeOf(coreDataObject, "URL");
    }

  }
}
