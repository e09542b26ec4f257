/*
 * Offers a linking command on a form showing a single data object in Read mode, when the source
 * object type may link to the target type named in the command parameters. IsExecutable and
 * ExecuteAsync share two lookups: the source type comes from the form's primary context item, and
 * the target type comes from the parameters. Executing opens a link search form through the
 * navigation service. The search form's modal result comes back through a callback, which hands it
 * to the link handler. Backend failures during linking go to the general exception handler instead
 * of propagating.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.ViewModel.GeneralExceptionHandling;
using LorleRix.Backend.Interface;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
    [HandlerForCommand("smartdesign.base.linkTo")]
    public class LinkToCommandHandler : CommandHandler<LinkToCommandParameters>
    {
        private readonly INavigationService _navigationService;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly ILinkHandler _linkHandler;
        private readonly IGeneralExceptionHandler _generalExceptionHandler;
        private readonly ILinkSearchNavigationRequestFactory _linkSearchNavigationRequestFactory;

        private static readonly ILogger Logger = LogManager.Get<LinkToCommandHandler>();

        public LinkToCommandHandler(INavigationService navigationService, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ILinkHandler linkHandler, IGeneralExceptionHandler generalExceptionHandler, ILinkSearchNavigationRequestFactory linkSearchNavigationRequestFactory)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _linkHandler = linkHandler;
            _generalExceptionHandler = generalExceptionHandler;
            _linkSearchNavigationRequestFactory = linkSearchNavigationRequestFactory;
            _navigationService = navigationService;
        }

        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            ObjectType sourceObjectType, targetObjectType;
            // The || short-circuits, so the target type is not read from Parameters when the
            // source form has no usable primary data object.
            if (!TryGetSourceObjectType(sourceForm, out sourceObjectType) || !TryGetTargetObjectType(Parameters, out targetObjectType))
                return false;

            // Either repository lookup may throw DefinitionNotFoundException, for example when one
            // of the types has no registered definition; that case counts as not executable
            // instead of surfacing an error.
            try
            {
                var sourceObjectTypeDefinition = _objectTypeDefinitionRepository.GetByObjectType(sourceObjectType);
                var targetObjectTypeDefinition = _objectTypeDefinitionRepository.GetByObjectType(targetObjectType);
                // Both conditions must hold: a form in any other mode, or a source definition
                // whose CanLinkTo rejects the target, disables the command.
                return sourceForm.Mode == FormState.Read && sourceObjectTypeDefinition.CanLinkTo(targetObjectTypeDefinition);
            }
            catch (DefinitionNotFoundException)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Reads the object type of the form's primary context item, but only when that item
        /// carries a data object. A null form or context, or a primary item of another kind, yields
        /// null and false. An InvalidContextItemException thrown while reading Primary is caught
        /// and also gives false.
        /// </summary>
        private bool TryGetSourceObjectType(IFormViewModel sourceForm, out ObjectType sourceObjectType)
        {
            try
            {
                sourceObjectType = (sourceForm?.Context?.Primary as IContextItemWithDataObject)?.ObjectType;
            }
            catch (InvalidContextItemException)
            {
                sourceObjectType = null;
            }

            return sourceObjectType != null;
        }

        /// <summary>
        /// Null parameters or a parameter set without a target object type both give false.
        /// </summary>
        private bool TryGetTargetObjectType(LinkToCommandParameters parameters, out ObjectType targetObjectType)
        {
            targetObjectType = parameters?.TargetObjectType;
            return targetObjectType != null;
        }


        /// <summary>
        /// Repeats the lookups from IsExecutable and silently returns if either fails, so no
        /// navigation happens without both object types.
        /// </summary>
        protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            ObjectType sourceObjectType, targetObjectType;
            if (!TryGetSourceObjectType(sourceForm, out sourceObjectType) || !TryGetTargetObjectType(Parameters, out targetObjectType))
                return;

            try
            {
                NavigationRequest navigationRequest;
                // With no search intent, the search form is chosen from the source and target
                // object types. With a search intent, the intent is wrapped in an IntentProperty
                // and replaces the target type; the target type was still required above.
                if (string.IsNullOrEmpty(Parameters?.SearchIntent))
                {
                    // The lambda reads Parameters when the search form returns its result, not
                    // when the request is built, and passes that value to the link handler.
                    navigationRequest = _linkSearchNavigationRequestFactory.Create(
                        sourceForm, sourceObjectType, targetObjectType, true,
                        modalFormResult => HandleLinkToResponse(sourceForm, modalFormResult, Parameters));
                }
                else
                {
                    navigationRequest = _linkSearchNavigationRequestFactory.Create(
                        sourceForm, sourceObjectType, new IntentProperty(Parameters.SearchIntent), true,
                        modalFormResult => HandleLinkToResponse(sourceForm, modalFormResult, Parameters));
                }
                _navigationService.Navigate(navigationRequest);
            }
            catch (InvalidNavigationException e)
            {
                Logger.Error("Cannot navigate to link search form.", e);
            }

            await Task.FromResult<object>(null);
        }

        /// <summary>
        /// Forwards the search form's result to the shared link handler with null for the extra
        /// field values and the cancellation source. Only BackendException is caught here; any
        /// other exception from the link handler propagates out of the callback.
        /// </summary>
        private async Task HandleLinkToResponse(IFormViewModel formViewModel, ModalFormResult modalFormResult, LinkToCommandParameters parameters)
        {
            try
            {
                await _linkHandler.HandleLinkToResponse(formViewModel, modalFormResult, parameters, null, null);
            }
            catch (BackendException backendException)
            {
                _generalExceptionHandler.HandleOnAction(backendException);
            }
        }
    }
}
