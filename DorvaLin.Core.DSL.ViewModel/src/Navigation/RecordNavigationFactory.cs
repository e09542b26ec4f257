/*
 * Builds navigation requests that open a record form for a target data object, through a fluent
 * builder returned by the factory. Callers may add a link-source object and form event handlers
 * before calling Build. Build checks the form state against the target object, exports the target
 * as the main context and the link source under a named role, and then asks the navigation
 * decision service for a request. Build does not navigate.
 */
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Navigation
{
    public class RecordNavigationFactory : IRecordNavigationFactory
    {
        private readonly IContextItemFactory _contextItemFactory;
        private readonly INavigationDecisionService _navigationDecisionService;

        public RecordNavigationFactory(IContextItemFactory contextItemFactory, INavigationDecisionService navigationDecisionService)
        {
            _contextItemFactory = contextItemFactory;
            _navigationDecisionService = navigationDecisionService;
        }

        public IRecordNavigationBuilder CreateForEdit(IFormViewModel sourceForm, ICoreDataObject targetCoreDataObject)
        {
            // Edit is the only form state this factory creates builders for, so Build will require
            // an editing object.
            return new RecordNavigationBuilder(_contextItemFactory, _navigationDecisionService, sourceForm, FormState.Edit, targetCoreDataObject);
        }

        private class RecordNavigationBuilder : IRecordNavigationBuilder
        {
            private readonly IContextItemFactory _contextItemFactory;
            private readonly INavigationDecisionService _navigationDecisionService;
            private readonly IFormViewModel _sourceForm;
            private readonly FormState _formState;
            private readonly ICoreDataObject _targetCoreDataObject;
            /// <summary>
            /// Created once in the constructor and used by every With call and by Build on the same
            /// builder instance.
            /// </summary>
            private readonly NavigationOptions _navigationOptions;

            /// <summary>
            /// Optional; while it stays null, Build exports no linking role.
            /// </summary>
            private ICoreDataObject _linkSourceCoreDataObject;

            public RecordNavigationBuilder(IContextItemFactory contextItemFactory, INavigationDecisionService navigationDecisionService, IFormViewModel sourceForm, FormState formState, ICoreDataObject targetCoreDataObject)
            {
                _contextItemFactory = contextItemFactory;
                _navigationDecisionService = navigationDecisionService;
                _sourceForm = sourceForm;
                _formState = formState;
                _targetCoreDataObject = targetCoreDataObject;
                _navigationOptions = new NavigationOptions(NavigationFlags.None);
            }

            public IRecordNavigationBuilder WithExportedLinkSource(ICoreDataObject coreDataObject)
            {
                // A later call replaces the earlier link source, and the builder returns itself so
                // that calls can be chained.
                _linkSourceCoreDataObject = coreDataObject;
                return this;
            }

            public IRecordNavigationBuilder WithFormEventHandler<TFormEvent>(FormEventHandler<TFormEvent> eventHandler) where TFormEvent : FormEvent
            {
                // Each call registers one handler for the given event type in the form parameters
                // of the shared options.
                _navigationOptions.WithFormParameters(builder => builder.WithEventHandler<TFormEvent>(eventHandler));
                return this;
            }

            public NavigationRequest Build()
            {
                // An edit form needs an editing object, so a plain target fails here before any
                // context is exported or request is created.
                if (_formState == FormState.Edit && !_targetCoreDataObject.IsEditingObject)
                {
                    throw new InvalidNavigationException("Target data object for edit form must be an editing object.");
                }

                // The intent carries the builder's form state, so the opened record form starts in
                // that state.
                IntentProperty intentProperty = new IntentProperty("smartdesign.base.OpenRecord", _formState, IntentType.Default);
                _navigationOptions.WithExportedContext(context =>
                {
                    context.ExportMain(_contextItemFactory.CreateDataObjectContextItem(_targetCoreDataObject));
                    // The link source goes out under the TO_BE_LINKED role next to the main target
                    // only when WithExportedLinkSource was given a non-null object.
                    if (_linkSourceCoreDataObject != null)
                    {
                        context.ExportWithRole("TO_BE_LINKED", _contextItemFactory.CreateDataObjectContextItem(_linkSourceCoreDataObject));
                    }
                });
                // The decision service turns the source form, intent and options into a request;
                // the caller decides what to do with it.
                return _navigationDecisionService.CreateNavigationRequest(_sourceForm, intentProperty, _navigationOptions);
            }
        }
    }
}
