/*
 * Field for a string-array tags value. It shows the value as a sorted list and, in edit mode, adds
 * an action button that opens a tag selector popup. The popup's OK button runs the selector's
 * apply command. That command calls SelectAction, which writes the chosen tags back into the
 * existing value in place and refreshes the sorted display.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class TagsFieldViewModel : FieldViewModel<IArrayValue<string>>
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly TagSelectorViewModel _tagSelectorViewModel;
        private readonly IWindowManager _windowManager;

        protected override bool IsEmptyValue(IArrayValue<string> value)
        {
            // An array with no elements counts as empty, the same as a value the base already
            // treats as empty.
            return base.IsEmptyValue(value) || !value.Any();
        }

        public List<string> SeparatedValueList
        {
            get
            {
                // Returns a new list sorted in ordinal-insensitive default string order, or null
                // when there is no value; its change is announced from OnValueChanged.
                var list = Value;
                if (list == null)
                {
                    return null;
                }
                return list.OrderBy(t => t).ToList();
            }
        }

        public ICommand ShowTagSelectorCommand
        {
            get
            {
                return new SimpleCommand(ShowTagSelector);
            }
        }

        public TagsFieldViewModel(TagSelectorViewModel tagSelectorViewModel,
            IPopupViewModelFactory popupViewModelFactory,
            IWindowManager windowManager,
            IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory) : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _popupViewModelFactory = popupViewModelFactory;
            _tagSelectorViewModel = tagSelectorViewModel;
            _windowManager = windowManager;
        }

        public override void Initialize()
        {
            base.Initialize();

            // The selector button is only added in edit mode; read mode shows just the sorted
            // list.
            if (Mode == FormState.Edit)
            {
                ActionButtons.Add(new FieldActionButtonViewModel(
                    "fieldaction_search",
                    ShowTagSelector, ActionButtonType.NextToTheLine));
            }
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            OnPropertyChanged("SeparatedValueList");
        }

        private void ShowTagSelector()
        {
            // The order matters: Initialize resets the shared selector first. Then it receives a
            // copy of the current value, so changes made in the popup leave Value alone until
            // Apply runs SelectAction.
            _tagSelectorViewModel.Initialize();
            _tagSelectorViewModel.SetInitalTags(Value == null ? new List<string>() : Value.ToList());
            _tagSelectorViewModel.SetApplyAction(SelectAction);
            var popupViewModel = CreatePopup(_tagSelectorViewModel);
            _windowManager.ShowPopup(popupViewModel);
        }

        private void SelectAction(List<string> newValue)
        {
            // Replaces the contents in place rather than assigning a new value, so OnValueChanged
            // is raised by hand to refresh the sorted display. Without a tags value there is
            // nothing to fill.
            if (Value == null)
                return;
            Value.Clear();
            foreach (var newTag in newValue)
            {
                Value.Add(newTag);
            }
            OnValueChanged();
        }

        private PopupViewModel CreatePopup(TagSelectorViewModel tagSelectorViewModel)
        {
            var popupButtonViewModels = new List<PopupButtonViewModel>();
            // The OK button runs the selector's ApplyCommand, which applies the selection and
            // dismisses the form; the close button leaves without applying.
            popupButtonViewModels.Add(new PopupCommandButtonViewModel(Strings.DialogOkButtonText,
                PopupButtonType.Neutral, tagSelectorViewModel.ApplyCommand));
            popupButtonViewModels.Add(new PopupCloseButtonViewModel());

            // The popup wraps the selector widget and uses this field's Title as its heading.
            return _popupViewModelFactory.CreateFromWidget(tagSelectorViewModel, null, Title, popupButtonViewModels);
        }
    }
}
