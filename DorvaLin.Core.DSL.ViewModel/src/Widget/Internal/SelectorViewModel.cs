using System;
using System.Collections.Generic;
using System.Windows.Input;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal
{
    /// <summary>
    /// ViewModel for the new selector control
    /// </summary>
    public class SelectorViewModel : WidgetViewModel
    {
        /// <summary>
        /// Set by the owner when the user picks an entry; this class never writes it except through
        /// the constructor.
        /// </summary>
        ISelectorItem _selectedItem;
        /// <summary>
        /// The structure of the control as a tree.
        /// </summary>
        public IEnumerable<ISelectorItem> Choices { get; }
        /// <summary>
        /// The command invoked when the user selects an entry.
        /// </summary>
        public ICommand ItemSelectedCommand { get; }
        /// <summary>
        /// The place where the user selection is stored. When this value is updated, caller should update their database.
        /// </summary>
        public ISelectorItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                // Raised on every assignment, even with the same item, so listeners may see
                // repeated notifications.
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// The text of the label next to the checkbox, or null if checkbox should be hidden. 
        /// </summary>
        public string CheckboxLabel { get; set; }
        /// <summary>
        /// Sets or reads the current value of the checkbox
        /// </summary>
        public bool CheckboxChecked { get; set; }
        /// <summary>
        /// Returns true if checkox should be shown
        /// </summary>
        public bool CheckboxVisible => !String.IsNullOrEmpty(CheckboxLabel);

        /// <summary>
        /// Applies specified values, must be called upon creation.
        /// </summary>
        /// <param name="itemSelected">Will be called when the user selects an entry. The value will be stored in SelectedItem.</param>
        /// <param name="choices">The tree structure of all items. Will be displayed in UI.</param>
        /// <param name="selectedItem">Currently selected value. Usually null.</param>
        public SelectorViewModel(ICommand itemSelected, IEnumerable<ISelectorItem> choices, ISelectorItem selectedItem)
        {
            // The command is stored as given and may be null; the view model never invokes it
            // itself.
            ItemSelectedCommand = itemSelected;
            Choices = choices;
            // Goes through the property setter, so a change notification is raised during
            // construction.
            SelectedItem = selectedItem;
        }
    }
}
