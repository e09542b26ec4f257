/*
 * Offers a button next to link fields that target the Document object type. It is offered only
 * when the subclass's command is defined and document upload is available. The button runs that
 * command to create a document from a camera photo. When the resulting edit form closes positively
 * with a data object, the field's existing link is replaced by the new document. The button is
 * visible only while the field has no value, and subclasses supply just the command id and icon
 * id.
 */
using LorleRix.DomainEntity;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton.Handler;
using Plugin.Media.Abstractions;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.Framework.Command;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton.Handler
{
  public abstract class DocumentUploadActionButtonHandlerBase : FieldActionButtonHandlerBase, IFieldDefinitionBasedActionButtonHandler
  {
    private readonly IFeatureSet _featureSet;
    private readonly ICommandDefinitionRepository _commandDefinitionRepository;
    private readonly ICommandHandlerFactory _commandHandlerFactory;

    protected DocumentUploadActionButtonHandlerBase(IFeatureSet featureSet,
      ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory)
    {
      _featureSet                 = featureSet;
      _commandDefinitionRepository = commandDefinitionRepository;
      _commandHandlerFactory      = commandHandlerFactory;
    }

    public bool CanHandleField(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition)
    {
      // All four conditions must hold; the type names are compared after conversion to
      // UpperCaseString.
      return fieldDefinition.FieldType == FieldType.Link &&
             (UpperCaseString) fieldDefinition.TargetObjectType.Name ==
             (UpperCaseString) ObjectTypeNames.Document &&
             _commandDefinitionRepository.CommandExists(CommandId) &&
             _featureSet.DocumentUpload.IsAvailable;
    }

    public override FieldActionButtonViewModel CreateActionButton(IObjectTypeDefinition objectTypeDefinition,
      IFieldDefinition fieldDefinition, IFieldViewModel fieldViewModel, Framework.Context.IContext context)
    {
      // Only the icon, the command and the factory are used; the definitions, field view model and
      // context are ignored. NextToTheLine overrides the constructor's AboveTheLine default.
      return new LinkFieldActionButtonViewModel(IconId, CommandId, _commandHandlerFactory,
        ActionButtonType.NextToTheLine);
    }

    protected abstract string CommandId { get; }
    protected abstract string IconId { get; }

    private class LinkFieldActionButtonViewModel : FieldActionButtonViewModel
    {
      private readonly string _commandId;
      private readonly ICommandHandlerFactory _commandHandlerFactory;
      /// <summary>
      /// Set by OnFieldAttached; until then a click does nothing.
      /// </summary>
      private ILinkValue _linkValue;
      private IDisposable _listener;

      public LinkFieldActionButtonViewModel(string icon, string commandId,
        ICommandHandlerFactory commandHandlerFactory, ActionButtonType type = ActionButtonType.AboveTheLine) :
        base(icon, type)
      {
        _commandId = commandId;
        _commandHandlerFactory = commandHandlerFactory;
        ExecuteCommand         = new AsyncCommand(async () => await UploadFileAsync());
      }

      public override void OnFieldAttached(IFieldViewModel fieldViewModel, ICoreField coreField)
      {
        _linkValue = coreField.GetValue<ILinkValue>();
        // Hides the button while the field has a value and shows it when the field is empty. The
        // listener is disposed in OnUnload.
        _listener = PropertyListener.Create<IFieldViewModel, bool>(fieldViewModel,
          viewModel => viewModel.HasValue, newHasValue => { Visibility = !newHasValue; });
      }

      private async Task UploadFileAsync()
      {
        if (_linkValue == null)
          return;

        var newFileCommandParameters = new NewFileCommandParameters
        {
          OpenAfterSaving = false,
          FilePickMode = Service.FileOpening.FilePickMode.PhotoFromCamera
        };
        // Runs when the new document's edit form closes, linking the result into this field.
        newFileCommandParameters.OnAfterEditFormClosed.Register(async (eventArgs) =>
        {
          await OnAfterNewDocumentCreated(eventArgs.ModalFormResult);
        });

        await _commandHandlerFactory.ExecuteOnceAsync(_commandId,
          Command.ExecutionContext.EmptyCommandExecutionContext.Default, newFileCommandParameters);
      }

      private async Task OnAfterNewDocumentCreated(ModalFormResult modalFormResult)
      {
        // A non-positive result, a result of another type, or one without a data object leaves the
        // link untouched.
        if (modalFormResult?.Type != ModalFormResultType.Positive ||
            !(modalFormResult is DataObjectModalFormResult dataObjectModalFormResult) ||
            dataObjectModalFormResult.DataObject == null)
          return;
        // The existing link is removed before the new target is set, so the previous document is
        // unlinked first.
        var oldLink = await _linkValue.GetLinkAsync();
        if (oldLink != null)
        {
          _linkValue.RemoveLink(oldLink);
        }
        _linkValue.SetLinkTarget(dataObjectModalFormResult.DataObject);
      }

      public override void OnUnload()
      {
        // Stops the HasValue listener; it is null if no field was ever attached.
        _listener?.Dispose();
        base.OnUnload();
      }
    }
  }
}
