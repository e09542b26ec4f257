/*
 * Represents one row of the string tree suggest popup, exposing a StringTreeSuggestNodeDescription
 * together with per-row UI state. Selecting or opening the row does nothing locally: it forwards
 * to callbacks supplied by the creator, passing the row itself, on the main thread. The selection,
 * open-state and icon setters store the value and then raise their change notification through the
 * main-thread dispatcher. Setting IsOpened also switches the icon.
 */
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest
{
    public class StringTreeSuggestItemViewModel : WidgetViewModel
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ICommand _onSelectedCommand;
        private readonly ICommand _onOpenCommand;

        public StringTreeSuggestNodeDescription Description { get; }

        public string Caption
        {
            get { return Description.Value; }
        }

        /// <summary>
        /// Value is the node's path, not its text; Caption holds the text.
        /// </summary>
        public string Value
        {
            get { return Description.Path; }
        }

        public bool IsMultiSelect
        {
            get { return Description.IsMultiSelect; }
        }

        /// <summary>
        /// Always the inverse of IsMultiSelect, so exactly one of the two is true.
        /// </summary>
        public bool IsSingleSelect
        {
            get { return !Description.IsMultiSelect; }
        }

        public int Level { get; }

        public bool IsOpenable { get; set; }

        public bool IsSelectable { get { return Description.Selectable; } }

        /// <summary>
        /// A row is disabled exactly when its description is not selectable.
        /// </summary>
        public bool IsDisabled { get { return !IsSelectable; } }

        /// <summary>
        /// Like IsOpenable, these are plain auto-properties: changing them raises no change
        /// notification.
        /// </summary>
        public int Position { get; set; }
        public bool Hidden { get; set; }

        /// <summary>
        /// A new command is created on each read; executing it calls OnSelected.
        /// </summary>
        public ICommand OnSelectedCommand { get { return new SimpleCommand(OnSelected); } }

        public ICommand OnOpenCommand { get { return new SimpleCommand(OnOpen); } }
        private void OnSelected()
        {
            // Passes this row to the creator's command, so a single handler can serve every row.
            _mainThreadDispatcher.Invoke(() => _onSelectedCommand.Execute(this));
        }

        private void OnOpen()
        {
            _mainThreadDispatcher.Invoke(() => _onOpenCommand.Execute(this));
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // The notification is raised even when the value is unchanged.
                _mainThreadDispatcher.Invoke(() => { OnPropertyChanged(nameof(IsSelected)); });
            }
        }

        private bool _isOpened;
        public bool IsOpened
        {
            get { return _isOpened; }
            set
            {
                _isOpened = value;
                // The icon is updated before IsOpened is announced, so bindings see a matching
                // icon.
                SetIconProperly();

                _mainThreadDispatcher.Invoke(() => { OnPropertyChanged(nameof(IsOpened)); });
            }
        }

        private void SetIconProperly()
        {
            if (_isOpened)
            {
                OpenCloseIcon = "string_tree_suggest_opened_node_indicator";
                return;
            }

            OpenCloseIcon = "string_tree_suggest_closed_node_indicator";
        }

        /// <summary>
        /// Null until IsOpened is first set, because the constructor does not assign it.
        /// </summary>
        private string _openCloseIcon;
        public string OpenCloseIcon
        {
            get { return _openCloseIcon; }
            set
            {
                _openCloseIcon = value;
                _mainThreadDispatcher.Invoke(() => { OnPropertyChanged(nameof(OpenCloseIcon)); });
            }
        }

        public StringTreeSuggestItemViewModel(StringTreeSuggestNodeDescription itemDescription, int level, ICommand onSelectedCommand, ICommand onOpenCommand, IMainThreadDispatcher mainThreadDispatcher)
        {
            Description = itemDescription;

            _onSelectedCommand = onSelectedCommand;
            _onOpenCommand = onOpenCommand;
            _mainThreadDispatcher = mainThreadDispatcher;
            Level = level;
        }
    }
}
