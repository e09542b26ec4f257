/*
 * Holds the user's choices for an address book import and keeps a sub-label counting the contacts
 * to import in step with them. Picking a group through SelectGroupCommand replaces CurrentGroup,
 * which drops any contact choice and refreshes the label. Picking contacts through
 * SelectContactsInGroupCommand stores their ids when OK is pressed and refreshes the label again.
 * The two option commands only set their flags. The label is counted through the import service on
 * initial load and after each of these changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.AddressImport
{
    /// <summary>
    /// The controls of the address import form: the address book group to import, the contacts chosen in it, and the
    /// two import options. The import service reads them when the import starts.
    /// </summary>
    public class AddressImportControlsViewModel : WidgetViewModel<IWidgetDefinition>
    {
        private readonly IAddressBookImportService _addressBookImportService;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly IDelayedExecutorFactory _delayedExecutorFactory;

        /// <summary>
        /// Starts on the all-contacts group, so the label and the contact picker have a group
        /// before the user picks one.
        /// </summary>
        private IAddressBookGroup _currentGroup = new AddressBookGroupAll();
        private string _contactsNumberToImportSubLabel;

        public AddressImportControlsViewModel(IAddressBookImportService addressBookImportService, IPopupViewModelFactory popupViewModelFactory,
            IWindowManager windowManager, IDelayedExecutorFactory delayedExecutorFactory)
        {
            _addressBookImportService = addressBookImportService;
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
            _delayedExecutorFactory = delayedExecutorFactory;
        }

        public IAddressBookGroup CurrentGroup
        {
            get => _currentGroup;
            private set
            {
                _currentGroup = value;
                // A new group starts with all of its contacts.
                SelectedContactIdsInCurrentGroup = null;
                OnPropertyChanged();
                // The label refresh is started but not awaited, so the setter returns at once; two
                // quick changes can leave two refreshes running, and the one that finishes last
                // sets the label.
                UpdateContactsNumberToImportSubLabelAsync().Forget();
            }
        }

        /// <summary>
        /// Null while the whole group is to be imported; otherwise the ids the user picked.
        /// </summary>
        public IReadOnlyCollection<string> SelectedContactIdsInCurrentGroup { get; private set; }

        // The renderer shows both options enabled at the start.
        public bool ImportContactImages { get; private set; } = true;

        public bool IgnoreDuplicates { get; private set; } = true;

        public string ContactsNumberToImportSubLabel
        {
            get => _contactsNumberToImportSubLabel;
            private set
            {
                _contactsNumberToImportSubLabel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read of these command properties builds a new command object around the same method
        /// or lambda.
        /// </summary>
        public ICommand SelectGroupCommand => new AsyncCommand(SelectGroupAsync);

        public ICommand UploadContactImageSettingChangedCommand => new SimpleCommand<bool>(enabled => ImportContactImages = enabled);

        public ICommand IgnoreDuplicatesSettingChangedCommand => new SimpleCommand<bool>(enabled => IgnoreDuplicates = enabled);

        public ICommand SelectContactsInGroupCommand => new AsyncCommand(SelectContactsInGroupAsync);

        public override Task LoadInitialAsync(IContext context)
        {
            // The label is first filled here without awaiting, so loading does not wait for the
            // service to count the group.
            UpdateContactsNumberToImportSubLabelAsync().Forget();
            return base.LoadInitialAsync(context);
        }

        private async Task SelectGroupAsync()
        {
            // The all-contacts entry is placed first, ahead of the groups the service returns.
            var groups = new List<IAddressBookGroup> { new AddressBookGroupAll() };
            groups.AddRange(await _addressBookImportService.GetGroupsAsync());
            var items = groups.Select(group => new GroupSelectorItem(group)).ToArray();

            // Declared before the selector because the selection lambda captures it; it is
            // assigned below, before the popup is shown, so a pick finds it set.
            PopupViewModel popup = null;
            // The current group is preselected by comparing ids with Equals, which also matches
            // two null ids; if no id matches, null is passed as the preselection.
            var selector = new SelectorViewModel(
                new SimpleCommand<GroupSelectorItem>(item =>
                {
                    popup?.Close();
                    // Assigning through the setter clears the contact choice and refreshes the
                    // label even when the same group is picked again, since the setter does not
                    // compare values.
                    CurrentGroup = item.Group;
                }),
                items,
                items.FirstOrDefault(item => Equals(item.Group.Id, CurrentGroup.Id)));

            // The popup gets no dialog buttons; a pick closes it through the lambda above.
            popup = _popupViewModelFactory.CreateFromWidget(selector, null, null, Array.Empty<DialogPopupButton>());
            _windowManager.ShowPopup(popup);
        }

        private async Task SelectContactsInGroupAsync()
        {
            // The group is read once before the await, so the contact list and the popup title
            // belong to the same group even if CurrentGroup changes meanwhile.
            var group = CurrentGroup;
            var contacts = await _addressBookImportService.GetContactsShortInfoInGroup(group);
            // Contacts already chosen stay chosen; with no choice yet, all are.
            var items = contacts
                .Select(contact => new ContactsSelectorItemViewModel(contact,
                    SelectedContactIdsInCurrentGroup == null || SelectedContactIdsInCurrentGroup.Contains(contact.Id)))
                .ToList();

            var contactsSelector = new ContactsSelectorViewModel(_delayedExecutorFactory);
            var okButton = new DialogPopupActionButton(Strings.DialogOkButtonText, DialogPopupButtonType.Positive, () =>
            {
                // OK stores the ids of the ticked items; with none ticked the list is empty rather
                // than null, so the label then counts zero instead of the whole group.
                SelectedContactIdsInCurrentGroup = items.Where(item => item.IsSelected).Select(item => item.ContactId).ToList();
                UpdateContactsNumberToImportSubLabelAsync().Forget();
            });
            var popup = _popupViewModelFactory.CreateFromWidget(contactsSelector, null, group.Name,
                new DialogPopupButton[] { okButton, new DialogPopupCloseButton() });
            _windowManager.ShowPopup(popup);
            // The contacts are handed to the selector after the popup has been shown.
            contactsSelector.SetContacts(items);
        }

        private async Task UpdateContactsNumberToImportSubLabelAsync()
        {
            // Both values are read before the await, so the label reflects the group and choice as
            // they were when this refresh started.
            var group = CurrentGroup;
            var selectedContactIds = SelectedContactIdsInCurrentGroup;
            // Only the second element of the service's result is used, as the number of contacts
            // in the group.
            var numberInGroup = (await _addressBookImportService.GetNumberOfContactsInGroupAsync(group)).Item2;
            // Example: a group of 40 with 12 contacts picked passes 12 and 40 to the format
            // string; with no choice (null) it passes 40 and 40. The result is wrapped in
            // parentheses.
            var numberToImport = selectedContactIds?.Count ?? numberInGroup;
            ContactsNumberToImportSubLabel = $"({string.Format(Strings.ContactImportNumberOfSelectedContactsLabel, numberToImport, numberInGroup)})";
        }

        /// <summary>
        /// Shows an address book group in the group selector.
        /// </summary>
        private class GroupSelectorItem : ISelectorItem
        {
            public IAddressBookGroup Group { get; }

            public GroupSelectorItem(IAddressBookGroup group)
            {
                Group = group;
            }

            /// <summary>
            /// Null when the group has no id, since the conditional access stops before ToString.
            /// </summary>
            public string Id => Group.Id?.ToString();

            public string Name => Group.Name;

            /// <summary>
            /// Groups are listed without an icon.
            /// </summary>
            public ICrossImage Icon => null;

            /// <summary>
            /// Never assigned, so it keeps the default value of Color.
            /// </summary>
            public Color Color { get; }
        }
    }
}
