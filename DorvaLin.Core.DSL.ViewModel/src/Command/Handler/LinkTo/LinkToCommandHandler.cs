/*
 * Runs a command that lets the user pick an existing record and link it to the current source
 * record. CanExecute gates the command on the source object, the target type, hidden-link settings
 * and the form mode. ExecuteAsync loads the full source object, builds a link-search navigation
 * with a selection callback, and navigates to it. When the user picks a record, the callback adds
 * the link on an editable clone of the source and saves it. It reports the outcome through dialogs
 * or notifications. The handler also supplies a custom icon taken from the target object type's
 * definition.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.LinkTo
{
    [HandlerForCommand("smartdesign.base.linkTo")]
    public class LinkToCommandHandler : CommandHandler<LinkToCommandParameters>, ICommandHandlerWithCustomContent
    {
        /// <summary>
        /// Used only to build the navigation request for the link search form.
        /// </summary>
        private readonly ILinkSearchNavigationFactory _linkSearchNavigationFactory;
        private readonly INavigationService _navigationService;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// Used only to look up the target type's link icon for CustomIcon.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private static readonly ILogger Logger = LogManager.Get<LinkToCommandHandler>();

        public LinkToCommandHandler(ILinkSearchNavigationFactory linkSearchNavigationFactory,
            INavigationService navigationService, ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectRepository dataObjectRepository, IWindowManager windowManager,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _linkSearchNavigationFactory = linkSearchNavigationFactory;
            _navigationService = navigationService;
            _coreDataObjectFactory = coreDataObjectFactory;
            _dataObjectRepository = dataObjectRepository;
            _windowManager = windowManager;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // A null SourceForm passes the last test, because null is never equal to
            // FormState.Edit. A source that is itself an editing object makes the command not
            // executable.
            if (Parameters != null && TryGetSourceCoreDataObject(out var sourceCoreDataObject) &&
                Parameters.TargetObjectType != null &&
                !IsLinkHidden(sourceCoreDataObject, Parameters.TargetObjectType) &&
                ExecutionContext.SourceForm?.Mode != FormState.Edit)
            {
                return CommandCanExecuteState.Executable;
            }

            return CommandCanExecuteState.NotExecutable;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The checks are repeated here because ExecuteAsync can be called without first
            // calling CanExecute.
            if (Parameters == null || Parameters.TargetObjectType == null)
                return CommandResult.Failure;

            // This loads the complete object rather than the context's source object, so the link
            // is built from full data. Any load failure gives null, and the command then fails.
            var sourceCoreDataObject = await GetCompleteSourceCoreDataObjectAsync();
            if (sourceCoreDataObject == null)
                return CommandResult.Failure;

            ILinkSearchNavigationBuilder linkSearchNavigationBuilder;
            if (string.IsNullOrEmpty(Parameters.LinkAttribute))
            {
                // The callback captures the loaded source object, so the link later goes onto that
                // object's clone and not onto whatever the context holds at selection time.
                linkSearchNavigationBuilder = _linkSearchNavigationFactory
                    .CreateForGeneralLink(ExecutionContext.SourceForm, sourceCoreDataObject, Parameters.TargetObjectType)
                    .WithCallback(selection => OnLinkTargetSelectedAsync(selection, sourceCoreDataObject));
            }
            else
            {
                // The resolved definition is captured for the callback too. If it cannot be
                // resolved, this falls back to the general link definition rather than failing.
                var linkDefinition = GetLinkDefinition(sourceCoreDataObject, Parameters);
                linkSearchNavigationBuilder = _linkSearchNavigationFactory
                    .CreateForLinkDefinition(ExecutionContext.SourceForm, sourceCoreDataObject, Parameters.TargetObjectType, linkDefinition)
                    .WithCallback(selection => OnLinkTargetSelectedAsync(selection, sourceCoreDataObject, linkDefinition));
            }

            if (!string.IsNullOrEmpty(Parameters.SearchIntentId))
            {
                linkSearchNavigationBuilder.WithLinkSearchIntent(new IntentProperty(Parameters.SearchIntentId));
            }

            if (Parameters.SearchFilter != null)
            {
                // A preset filter turns off record creation in the search form, so the user can
                // only choose among the existing records that match.
                linkSearchNavigationBuilder.WithQuery(Parameters.SearchFilter.ToBackendQuery()).WithCreationDisabled();

                if (Parameters.SearchFilter.Title != null)
                {
                    linkSearchNavigationBuilder.WithTitle(Parameters.SearchFilter.Title);
                }
            }

            try
            {
                var navigationRequest = await linkSearchNavigationBuilder.BuildAsync();
                // A navigation failure is only logged and the method still returns Success.
                // Success only means that the search was opened; the link itself is created later
                // by the callback.
                _navigationService.Navigate(navigationRequest);
            }
            catch (InvalidNavigationException e)
            {
                Logger.Error("Cannot navigate to link search form.", e);
            }

            return CommandResult.Success;
        }

        private bool TryGetSourceCoreDataObject(out ICoreDataObject sourceCoreDataObject)
        {
            return ExecutionContext.TryGetSourceObject(out sourceCoreDataObject) &&
                   !sourceCoreDataObject.IsEditingObject;
        }

        private async Task<ICoreDataObject> GetCompleteSourceCoreDataObjectAsync()
        {
            // Returns null, not an exception, when the context has no accessor or when loading
            // throws. The caller treats both cases as failure.
            if (!ExecutionContext.TryGetSourceObject(out ICompleteCoreDataObjectAccessor accessor))
                return null;

            try
            {
                return await accessor.GetAsync(_dataObjectRepository);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static ICoreLinkDefinition GetLinkDefinition(ICoreDataObject sourceCoreDataObject,
            LinkToCommandParameters parameters)
        {
            // Repeats the LinkAttribute check so that the method stays correct when called outside
            // ExecuteAsync.
            if (!string.IsNullOrEmpty(parameters.LinkAttribute) &&
                TryResolveLinkDefinition(sourceCoreDataObject, parameters.TargetObjectType, parameters.LinkAttribute,
                    parameters.SourceRole, parameters.TargetRole, out ICoreAttributedLinkDefinition attributedLinkDefinition))
            {
                return attributedLinkDefinition;
            }

            return sourceCoreDataObject.Links.GeneralLinkDefinition;
        }

        internal static bool TryResolveLinkDefinition(ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType,
            string attribute, string sourceRole, string targetRole,
            out ICoreAttributedLinkDefinition attributedLinkDefinition)
        {
            // Self links between records of the same object type need a direction. A target role
            // of "left" or "RIGHT", matched case-insensitively, picks the automatic left or right
            // resolve method. Any other role goes on to the normal role-based lookup below.
            if (sourceCoreDataObject.ObjectType == targetObjectType)
            {
                if (string.Equals(targetRole, "LEFT", StringComparison.OrdinalIgnoreCase))
                    return trySetAsAttributedLinkDefinition(CoreLinkDefinitionResolveMethod.SameObjectTypeAutomaticLeftTarget, out attributedLinkDefinition);

                if (string.Equals(targetRole, "RIGHT", StringComparison.OrdinalIgnoreCase))
                    return trySetAsAttributedLinkDefinition(CoreLinkDefinitionResolveMethod.SameObjectTypeAutomaticRightTarget, out attributedLinkDefinition);
            }

            return sourceCoreDataObject.Links.TryResolveAttributedLinkDefinition(targetObjectType, attribute, sourceRole, targetRole,
                out attributedLinkDefinition);

            // Clears both roles and passes the explicit resolve method, because in this mode the
            // direction comes from the method and not from the roles.
            bool trySetAsAttributedLinkDefinition(CoreLinkDefinitionResolveMethod linkDefinitionResolveMethod,
                out ICoreAttributedLinkDefinition directedAttributedLinkDefinition)
            {
                return sourceCoreDataObject.Links.TryResolveAttributedLinkDefinition(targetObjectType, attribute,
                    sourceRole: null, targetRole: null, out directedAttributedLinkDefinition,
                    linkDefinitionResolveMethod);
            }
        }

        private static bool IsLinkHidden(ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType)
        {
            // A missing type definition or a missing hidden list means that nothing is hidden.
            // Targets are matched by object type name.
            var hiddenTargetLinks = sourceCoreDataObject.ObjectTypeDefinition?.HiddenTargetLinks;
            return hiddenTargetLinks != null && hiddenTargetLinks.Contains(targetObjectType.Name);
        }

        private async Task OnLinkTargetSelectedAsync(LinkSearchFormSelection selection,
            ICoreDataObject sourceCoreDataObject, ICoreLinkDefinition linkDefinition = null)
        {
            // A null selection or no selected record means the user made no choice, so nothing is
            // linked or saved.
            var selectedCoreDataObject = selection?.SelectedCoreDataObject;
            if (selectedCoreDataObject == null)
            {
                return;
            }

            // The link is added to an editable clone, so the source object stays unchanged if
            // linking or saving fails.
            var editableCoreDataObject = _coreDataObjectFactory.CloneForEditing(sourceCoreDataObject);
            var linkResult = await editableCoreDataObject.Links.AddLinkAsync(selectedCoreDataObject,
                linkDefinition ?? editableCoreDataObject.Links.GeneralLinkDefinition);

            if (!linkResult.Success)
            {
                if (!string.IsNullOrEmpty(linkResult.DisplayMessage))
                {
                    // Keeps the selector open before showing the error, so the user can pick a
                    // different record. A failure with no message returns silently and leaves the
                    // selector's default behaviour in place.
                    selection.KeepSelectorOpen();
                    await _windowManager.ShowDialogAsync(Strings.ErrorTitle, linkResult.DisplayMessage);
                }

                return;
            }

            await SaveCoreDataObjectAsync(editableCoreDataObject);
        }

        private async Task SaveCoreDataObjectAsync(ICoreDataObject editableCoreDataObject)
        {
            try
            {
                // The success notification is shown only after UpdateAsync completes without
                // throwing.
                await _dataObjectRepository.UpdateAsync(editableCoreDataObject);
                ShowNotification(Strings.NotificationLinkingExistingDataObjectSucceeded, "notification_icon_success");
            }
            catch (SaveInterruptedException)
            {
            }
            catch (SaveFailedException e) when (!string.IsNullOrEmpty(e.ErrorMessageToDisplay))
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, e.ErrorMessageToDisplay);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to create link between existing records.", e);
                ShowNotification(Strings.NotificationLinkingFailed, "notification_icon_error");
            }
        }

        private void ShowNotification(string text, string icon)
        {
            var notification = new NotificationViewModel(text, icon);
            _windowManager.ShowNotification(notification);
        }

        public bool HasCustomLabel => false;
        public string CustomLabel => null;

        /// <summary>
        /// True when the command definition has no icon of its own. The target type's icon then
        /// replaces it.
        /// </summary>
        public bool HasCustomIcon => Definition?.Icon == null;
        public Base.Resource.Icons.CrossIcon CustomIcon => HasCustomIcon ? GetLinkWithIcon() : null;

        /// <summary>
        /// The label and icon do not change after creation, so subscriptions are ignored and the
        /// event is never raised.
        /// </summary>
        public event EventHandler CustomContentChanged
        {
            add { /* do nothing */ }
            remove { /* do nothing */ }
        }

        private Base.Resource.Icons.CrossIcon GetLinkWithIcon()
        {
            // Returns null when there is no target type or the repository does not know the type,
            // so no custom icon is shown.
            if (Parameters?.TargetObjectType == null)
            {
                return null;
            }

            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(Parameters.TargetObjectType,
                out IObjectTypeDefinition objectTypeDefinition))
            {
                return null;
            }

            return objectTypeDefinition.Icons.LinkWithIcon;
        }
    }
}
