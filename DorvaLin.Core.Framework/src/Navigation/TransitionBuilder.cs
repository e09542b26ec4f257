/*
 * Builds a Transition in code rather than from parsed definitions, using a fluent chain of nested
 * builders under the fixed app id dorvalin.internal. The tag names both parts: the intent id is
 * the app id appended with Open plus the tag, and the form id is the app id appended with the tag,
 * so tag Settings gives ids from OpenSettings and Settings. Each nested builder collects its
 * settings through With methods and produces its definition in an internal Build, which the parent
 * calls right after running the caller's configuration action. Build then combines the intent and
 * form definitions.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.Framework.Navigation
{
    public class TransitionBuilder
    {
        private readonly string _tag;
        /// <summary>
        /// Null until WithIntent runs; Build supplies a default in that case.
        /// </summary>
        private IntentDefinition _intentDefinition;
        /// <summary>
        /// Stays null unless WithForm is called, and the transition is then built without a form.
        /// </summary>
        private FormDefinition _formDefinition;
        
        private string AppId => "dorvalin.internal";

        public TransitionBuilder(string tag)
        {
            _tag = tag;
        }

        public static TransitionBuilder Create(string tag)
        {
            return new TransitionBuilder(tag);
        }

        public TransitionBuilder WithIntent(System.Action<IntentBuilder> intentBuilderAction)
        {
            var intentId = AppId.AppendId($"Open{_tag}");
            // The id is preset, but the caller's action can still replace it through WithId.
            var intentBuilder = new IntentBuilder().WithId(intentId);
            // A null action is allowed and leaves the intent with its preset id and otherwise
            // default values.
            intentBuilderAction?.Invoke(intentBuilder);
            // Calling WithIntent again discards the earlier intent.
            _intentDefinition = intentBuilder.Build();
            return this;
        }

        public TransitionBuilder WithForm(System.Action<FormBuilder> formBuilderAction)
        {
            var formId = AppId.AppendId(_tag);
            var formBuilder = new FormBuilder(AppId).WithId(formId);
            formBuilderAction?.Invoke(formBuilder);
            _formDefinition = formBuilder.Build();
            return this;
        }

        public Transition Build()
        {
            var intentId = AppId.AppendId($"Open{_tag}");
            // Falls back to an intent that carries only the id when WithIntent was never called;
            // the id uses the same formula as in WithIntent.
            _intentDefinition = _intentDefinition ?? new IntentDefinition(intentId);
            return new Transition(_intentDefinition, _formDefinition, null);
        }
        
        public class IntentBuilder
        {
            private string _id;
            private FormState _formState;
            private IntentType _type;
            /// <summary>
            /// Zero unless WithPagesToKeep is called; the type and the form state likewise keep
            /// their default values when no With call sets them.
            /// </summary>
            private int _pagesToKeep;

            public IntentBuilder WithId(string id)
            {
                _id = id;
                return this;
            }

            public IntentBuilder WithFormState(FormState formState)
            {
                _formState = formState;
                return this;
            }

            public IntentBuilder WithType(IntentType type)
            {
                _type = type;
                return this;
            }

            public IntentBuilder WithPagesToKeep(int pagesToKeep)
            {
                _pagesToKeep = pagesToKeep;
                return this;
            }

            internal IntentDefinition Build()
            {
                return new IntentDefinition(_id, _formState, _type, _pagesToKeep);
            }
        }
        
        public class FormBuilder
        {
            private readonly string _appId;
            private string _id;
            private ContextDefinition _contextDefinition;
            /// <summary>
            /// Keyed by form state, so calling WithState for a state already added replaces that
            /// state's definition.
            /// </summary>
            private readonly IDictionary<FormState, StateDefinition> _states = new Dictionary<FormState, StateDefinition>(); 

            internal FormBuilder(string appId)
            {
                _appId = appId;
            }

            public FormBuilder WithId(string id)
            {
                _id = id;
                return this;
            }

            public FormBuilder WithContext(System.Action<ContextBuilder> contextBuilderAction)
            {
                var contextBuilder = new ContextBuilder();
                // Entries can only be added through the internal WithContextEntry, so only code in
                // this assembly can put entries into the context.
                contextBuilderAction?.Invoke(contextBuilder);
                _contextDefinition = contextBuilder.Build();
                return this;
            }

            public FormBuilder WithState(FormState formState, System.Action<StateBuilder> stateBuilderAction)
            {
                var stateBuilder = new StateBuilder(formState);
                stateBuilderAction?.Invoke(stateBuilder);
                _states[formState] = stateBuilder.Build();
                return this;
            }

            internal FormDefinition Build()
            {
                return new FormDefinition(_id, _appId)
                {
                    Context = _contextDefinition,
                    States = _states
                };
            }
        }

        public class ContextBuilder
        {
            /// <summary>
            /// Entries are kept in call order and added to the context in that order.
            /// </summary>
            private readonly IList<ContextEntryDefinition> _contextEntryDefinitions = new List<ContextEntryDefinition>();

            internal ContextBuilder WithContextEntry(ContextEntryDefinition contextEntryDefinition)
            {
                _contextEntryDefinitions.Add(contextEntryDefinition);
                return this;
            }

            internal ContextDefinition Build()
            {
                var contextDefinition = new ContextDefinition();
                foreach (var contextEntry in _contextEntryDefinitions)
                {
                    contextDefinition.Add(contextEntry);
                }
                return contextDefinition;
            }
        }
        
        public class StateBuilder
        {
            private readonly FormState _formState;
            private IBaseWidgetDefinition _rootWidgetDefinition;
            /// <summary>
            /// One header per state, created up front so that the title and actions can be set in
            /// any order.
            /// </summary>
            private readonly DefaultHeaderDefinition _headerDefinition = new DefaultHeaderDefinition();

            internal StateBuilder(FormState formState)
            {
                _formState = formState;
            }

            public StateBuilder WithTitle(string title)
            {
                // The title is wrapped as a fixed value, not a script.
                _headerDefinition.Title = new ScriptableProperty<string>(title);
                return this;
            }

            public StateBuilder WithViewAction(ActionProperty actionProperty)
            {
                // The action lists are created on first use, so a state without actions keeps them
                // null.
                if (_headerDefinition.ViewActionDefaults == null)
                {
                    _headerDefinition.ViewActionDefaults = new List<ActionProperty>();
                }
                _headerDefinition.ViewActionDefaults.Add(actionProperty);
                return this;
            }

            public StateBuilder WithAction(ActionProperty actionProperty)
            {
                if (_headerDefinition.ActionDefaults == null)
                {
                    _headerDefinition.ActionDefaults = new List<ActionProperty>();
                }
                _headerDefinition.ActionDefaults.Add(actionProperty);
                return this;
            }

            public StateBuilder WithRootWidget(IBaseWidgetDefinition widgetDefinition)
            {
                _rootWidgetDefinition = widgetDefinition;
                return this;
            }

            /// <summary>
            /// A state built without WithRootWidget gets null content.
            /// </summary>
            internal StateDefinition Build()
            {
                return new StateDefinition
                {
                    Mode = _formState,
                    Header = _headerDefinition,
                    Content = _rootWidgetDefinition
                };
            }
        }
    }
}
