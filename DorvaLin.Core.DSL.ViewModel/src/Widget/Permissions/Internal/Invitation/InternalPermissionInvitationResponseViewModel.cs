/*
 * Shows a row of reply buttons when the current user has been invited to a data object's
 * permissions, and saves the chosen reply. Initialize registers a visibility condition, and
 * ApplyContext builds one action per available response, each bound to OnItemSelectedAsync. A
 * selection hides the widget, saves the reply on an object from CloneForEditing, then reloads the
 * owner form. Save failures are logged and shown in a dialog, and a finally block restores
 * visibility. The token is created only in Initialize; before that, the null-conditional
 * Reevaluate calls do nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;
using LorleRix.Backend.Exceptions;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Invitation
{
public class InternalPermissionInvitationResponseViewModel : WidgetViewModel, ILayoutableContainerViewModel
{
    private static readonly ILogger Logger = LogManager.Get<InternalPermissionInvitationResponseViewModel>();

    private readonly ICoreDataObjectFactory _coreDataObjectFactory;
    private readonly IDataObjectRepository _dataObjectRepository;
    private readonly IWindowManager _windowManager;

    private readonly ICoreDataObject _coreDataObject;

    /// <summary>
    /// Set in Initialize; it lets OnItemSelectedAsync force the visibility condition to be checked
    /// again after changing _isVisible.
    /// </summary>
    private IConditionToken _visibilityToken;
    /// <summary>
    /// A local switch that hides the widget while a reply is being saved, whatever the invitation
    /// state is.
    /// </summary>
    private bool _isVisible = true;

    private IReadOnlyCollection<InternalPermissionInvitationResponseActionViewModel> _actions;
    public ILayouter Layouter { get; }

    public IReadOnlyCollection<InternalPermissionInvitationResponseActionViewModel> Actions
    {
        get
        {
            return _actions;
        }
        set
        {
            _actions = value;
            OnPropertyChanged(nameof(Actions));
        }
    }

    public InternalPermissionInvitationResponseViewModel(ICoreDataObjectFactory coreDataObjectFactory,
        IDataObjectRepository dataObjectRepository, IWindowManager windowManager, ICoreDataObject coreDataObject)
    {
        _coreDataObjectFactory = coreDataObjectFactory;
        _dataObjectRepository = dataObjectRepository;
        _windowManager = windowManager;

        _coreDataObject = coreDataObject;

        // Rows are fixed at the minimum touch height and the buttons share the width equally.
        Layouter = new FixedHeightEqualWidthFlowLayouter((int) Dimensions.MinimumTouchAreaSize)
        {
            Spacing = Dimensions.FormStandardInsideSpace
        };
    }

    public override void Initialize()
    {
        base.Initialize();
        _visibilityToken = VisibilityAggregator.AddConditionFunc(() =>
        {
            // This is read again on each reevaluation, so the widget is shown only while the flag
            // is set and the current user is still invited.
            return _isVisible && _coreDataObject.Permissions.Direct.IsCurrentUserInvited;
        }, false);
    }

    public override Task ApplyContext(IContext context)
    {
        var actions = new List<InternalPermissionInvitationResponseActionViewModel>();

        // A foreach variable is fresh on each pass, so every lambda keeps its own response rather
        // than the last one.
        foreach (var invitationResponse in _coreDataObject.Permissions.Direct.AvailableInvitationResponses)
        {
            var action = new InternalPermissionInvitationResponseActionViewModel(invitationResponse, () =>
            {
                return OnItemSelectedAsync(invitationResponse);
            });

            actions.Add(action);
        }

        // The whole list is replaced on each context change, and the setter raises the change
        // notification for bindings.
        Actions = actions;

        return base.ApplyContext(context);
    }

    private async Task OnItemSelectedAsync(CorePermissionInvitationResponse response)
    {
        try
        {
            // The widget is hidden before the first await, so the buttons are gone while the save
            // and reload run.
            _isVisible = false;
            _visibilityToken?.Reevaluate();

            await SaveResponseAsync(response);
            await ReloadAfterSavingResponseAsync();
        }
        catch (System.Exception ex)
        {
            Logger.Error($"Failed to set {response} invitation response", ex);

            await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageSaveFailed);
        }
        finally
        {
            // This runs on success and on failure. After a successful reload the widget can still
            // stay hidden, because the condition also checks IsCurrentUserInvited.
            _isVisible = true;
            _visibilityToken?.Reevaluate();
        }
    }

    private async Task SaveResponseAsync(CorePermissionInvitationResponse response)
    {
        var editableDataObject = _coreDataObjectFactory.CloneForEditing(_coreDataObject);
        // The reply is applied to the object from CloneForEditing, not to _coreDataObject, which
        // the visibility condition and the reload read.
        editableDataObject.Permissions.Direct.RespondToInvitation(response);

        try
        {
            await ExecuteWithProgressAsync(async () =>
            {
                await _dataObjectRepository.UpdateAsync(editableDataObject);
            });
        }
        catch (DataObjectUnavailableAfterSavingException)
        {
            // This exception is thrown in case the data object becomes unavailable after saving
            // (eg. valid storage is not found anymore), which is not treated as an error
        }
        catch (System.Exception ex)
        {
            if (response == CorePermissionInvitationResponse.Decline && ex is SaveFailedException
                && ex.InnerException is InternalServerErrorException)
            {
                // In this specific case, the original invitation was removed and couldn't be modified
                // So we retrieve the object one more time, this allows to leave the incident invitation
                // while modifying the permission
                try
                {
                    await _dataObjectRepository.GetAsync(_coreDataObject.ObjectType, _coreDataObject.GGUID);

                    // A bare throw here rethrows the outer save exception, not a fetch error.
                    // Because only NotFoundException is caught below, that exception, like any
                    // other fetch error, reaches OnItemSelectedAsync and its error dialog.
                    throw; // Re-throw the exception in case the data object is available
                }
                catch (NotFoundException)
                {
                    // Invitation is removed, object is not available
                    // This means the result is successful
                }
            }
            else
            {
                // Every other save failure, including a Decline without an internal server error
                // as its inner exception, goes up to the caller's error dialog.
                throw;
            }
        }
    }

    private async Task ReloadAfterSavingResponseAsync()
    {
        try
        {
            // With no owner form, the reload is skipped and the save still counts as done.
            if (OwnerForm != null)
            {
                await OwnerForm.ReloadAsync();
            }
        }
        catch
        {
            // A reload failure is handled here and never reaches OnItemSelectedAsync, so it shows
            // a message on the form instead of the save-failed dialog.
            OwnerForm?.ShowErrorMessage(Strings.ErrorMessageDataCanNotBeLoaded);
        }
    }

    public override void OnUnload()
    {
        Layouter.OnUnload();

        base.OnUnload();
    }
}
}
