/*
 * Presents a field whose value is picked from a list of suggested possible values, through a
 * selector shown in a popup. When the field attaches, a suggestions script in the definition, if
 * there is one, becomes an evaluator and a provider that build a custom suggested value, and the
 * Value getter then returns that value instead of the base one. Attaching also decides
 * multi-select, subscribes to possible-value changes and, in edit mode, adds the selector action
 * button. Detaching unsubscribes and unloads the evaluator. Opening the selector builds a typed
 * SuggestionSelectorViewModel over the current value and wraps it in a popup whose buttons follow
 * the selector's flags.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Suggestion.Provider.Default;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget.View;
using System.Windows.Input;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion
{
    public class SuggestedFieldViewModel : FieldViewModel<ISuggestedValue>
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly IValueFormatterService _valueFormatterService;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        private FieldActionButtonViewModel _selectorActionButton;
        private bool _multiSelect;
        private IValueEvaluator<object[]> _customSuggestionEvaluator;
        private ISuggestedValue _customSuggestedValue;

        protected override bool EarlyAttachToContext => true;

        /// <summary>
        /// Every read returns a new command wrapping ShowSuggestionSelector.
        /// </summary>
        public ICommand ShowSuggestionSelectorCommand => new SimpleCommand(ShowSuggestionSelector);

        protected override bool IsEmptyValue(ISuggestedValue value) => base.IsEmptyValue(value) || !value.HasValue;

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the selector opens when the value has a
        /// cardinality and at least one possible value, or when it accepts custom possible values
        /// even with an empty list.
        /// </summary>
        private bool CanOpenSelector => Value?.Cardinality != null
                                        && Value?.PossibleValues?.Any() == true
                                        || Value?.CanSetCustomPossibleValue == true;

        /// <summary>
        /// A field with no possible values that also refuses custom values is not editable, even if
        /// the base rules allow editing.
        /// </summary>
        protected override bool IsEditable => base.IsEditable && CanOpenSelector;

        public bool MultiSelect
        {
            get
            {
                return _multiSelect;
            }
            set
            {
                _multiSelect = value;
                OnPropertyChanged(nameof(MultiSelect));
            }
        }

        public override ISuggestedValue Value
        {
            // The custom suggested value wins whenever it exists, while the setter always writes
            // the base value, so an assignment does not change what the getter returns until the
            // custom value is cleared on detach.
            get => _customSuggestedValue ?? base.Value;
            set => base.Value = value;
        }

        /// <summary>
        /// Value is dereferenced without a null check, so reading this needs a value to be present.
        /// </summary>
        public IEnumerable<string> Values => Value.Values.Select(value => value.GetDisplayValue<string>().Trim());

        public SuggestedFieldViewModel(
            IPopupViewModelFactory popupViewModelFactory,
            IWindowManager windowManager,
            IValueFormatterService valueFormatterService,
            IDeviceInfoProvider deviceInfoProvider,
            IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
            _valueFormatterService = valueFormatterService;
            _deviceInfoProvider = deviceInfoProvider;
        }

        protected override void OnFieldAttached()
        {
            base.OnFieldAttached();
            if (Field != null)
            {
                if (Definition?.Suggestions != null)
                {
                    // The script context is read through a lambda, so OwnerForm.ScriptContext is
                    // fetched when the script is evaluated, not when the evaluator is created.
                    _customSuggestionEvaluator = ScriptEvaluatorFactory.CreateForScriptProperty<object[]>(
                        new ScriptContextProvider(() => OwnerForm.ScriptContext), Definition.Suggestions,
                        ScriptEvaluatorOptions.Default, OwnerForm.ProgressTracker);
                    var scriptedSuggestionProvider = ScriptedSuggestionProvider.CreateFromEvaluator(Field, _customSuggestionEvaluator);
                    // The provider can be null, and then the field keeps using its base value.
                    if (scriptedSuggestionProvider != null)
                    {
                        _customSuggestedValue = Field.CreateCustomSuggestedValue(scriptedSuggestionProvider);
                    }
                }
            }

            // Multi-select is offered only for suggestion fields, and only when the value
            // itself accepts several entries.
            MultiSelect = FieldDefinition?.FieldType == FieldType.Suggestions &&
                          Value != null && Value.CanSetMultiple;

            if (Value != null)
            {
                // Subscribes on whatever the getter returns, which is the custom value if one was
                // just created.
                Value.PossibleValuesChanged += OnPossibleValuesChanged;
            }

            // The selector button is only added in edit mode.
            if (Mode == FormState.Edit)
            {
                SetupActionButtons();
            }
        }

        protected override void OnFieldDetaching()
        {
            if (Value != null)
            {
                Value.PossibleValuesChanged -= OnPossibleValuesChanged;
            }

            // The custom value is cleared only after unsubscribing, because Value returns it until
            // then; clearing it first would unsubscribe from the base value and leave the handler
            // attached to the custom one.
            _customSuggestedValue = null;
            _customSuggestionEvaluator?.OnUnload();
            _customSuggestionEvaluator = null;
            base.OnFieldDetaching();
        }

        protected virtual void SetupActionButtons()
        {
            // The icon reflects multi-select; if the current button already has this icon,
            // returning early keeps repeated calls from adding a second button.
            var selectorIcon = MultiSelect ? "command_edit" : "icon_dropdown_blue";
            if (_selectorActionButton != null && _selectorActionButton.Icon == selectorIcon)
            {
                return;
            }
            if (_selectorActionButton != null)
            {
                // A button with the other icon is removed and replaced at position 0.
                RemoveActionButton(_selectorActionButton);
            }
            _selectorActionButton = new FieldActionButtonViewModel(selectorIcon,
                ShowSuggestionSelector, ActionButtonType.AboveTheLine);
            AddActionButton(_selectorActionButton, 0);
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            // Readonly, Disabled and Values can depend on the value, so they are raised after the
            // base handling.
            OnPropertyChanged(nameof(Readonly));
            OnPropertyChanged(nameof(Disabled));
            OnPropertyChanged(nameof(Values));
        }

        private void OnPossibleValuesChanged(object sender, System.EventArgs eventArgs)
        {
            // An empty possible-value list clears the value only when clearing is allowed and no
            // custom value could be entered instead.
            if (Value != null &&
                !Value.PossibleValues.Any() &&
                Value.CanClear &&
                !Value.CanSetCustomPossibleValue)
            {
                Value.Clear();
            }
            // The input state is reported in every case, since CanOpenSelector and IsEditable
            // depend on the possible values.
            NotifyFieldInputStateChange();
        }

        protected void ShowSuggestionSelector()
        {
            if (!CanOpenSelector)
            {
                return;
            }

            var suggestionSelectorViewModel = SuggestionSelectorViewModel.Create(
                _valueFormatterService,
                _deviceInfoProvider,
                FieldDefinition,
                Value);
            var popupViewModel = CreatePopup(suggestionSelectorViewModel);
            _windowManager.ShowPopup(popupViewModel);
        }

        private PopupViewModel CreatePopup(SuggestionSelectorViewModel suggestionSelectorViewModel)
        {
            // OK (positive) and Remove (negative) buttons follow the selector's visibility flags,
            // and the close button is always added last.
            var standardButtons = new List<DialogPopupButton>();
            if (suggestionSelectorViewModel.AcceptButtonVisible)
            {
                standardButtons.Add(new DialogPopupCommandButton(Strings.DialogOkButtonText, DialogPopupButtonType.Positive,
                    suggestionSelectorViewModel.AcceptCommand));
            }
            if (suggestionSelectorViewModel.RemoveButtonVisible)
            {
                standardButtons.Add(new DialogPopupCommandButton(Strings.DialogRemoveButtonText, DialogPopupButtonType.Negative,
                    suggestionSelectorViewModel.RemoveCommand));
            }
            standardButtons.Add(new DialogPopupCloseButton());

            var popupViewModel = _popupViewModelFactory.CreateFromWidget(
                suggestionSelectorViewModel,
                    contentWidgetDefinition: null,
                    title: Title,
                    buttons: standardButtons);
            return popupViewModel;
        }
    }
}
