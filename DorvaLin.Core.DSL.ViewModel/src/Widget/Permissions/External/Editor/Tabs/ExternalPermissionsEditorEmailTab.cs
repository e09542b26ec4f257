/*
 * Shows, adds and removes the email addresses held in ExternalPermissionsEditorData through a
 * search box, a message control and a rendered list. Every search term runs through UpdateContent.
 * Empty input lists the existing invites with delete buttons. Input that matches the email pattern
 * shows one tappable entry. Any other input starts a delayed backend contact query, and its
 * results replace the list on the main thread. Picking an entry adds it to the editor data and
 * clears the search box, while removing an invite updates the data and rebuilds the list.
 * CreateControls must be enumerated before input can arrive, because it fills the control fields,
 * and Unload cancels any pending search and detaches the search command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.List;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.Backend.Services.Querying.SqlBuilder;
using LorleRix.Backend.Services.Querying.SqlBuilder.Select;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Editor.Tabs
{
    /// <summary>
    /// One permissions editor tab whose list content depends only on the current search input and
    /// the editor data.
    /// </summary>
    public class ExternalPermissionsEditorEmailTab : IExternalPermissionEditorTab
    {
        public string Title => Strings.PermissionExternalEditorExternalTabTitle;

        /// <summary>
        /// Wait after the last term change before a contact query starts; it is passed to the
        /// executor as whole milliseconds (300).
        /// </summary>
        private static readonly TimeSpan ContactSearchDelay = TimeSpan.FromMilliseconds(300);

        private readonly Regex _emailRegex = new Regex(
            @"^([a-zA-Z0-9_\.\-+])+@[a-zA-Z0-9-.]+\.[a-zA-Z0-9-]{2,}$",
            RegexOptions.IgnoreCase,
            TimeSpan.FromMilliseconds(250)); // timeout in case of horrendous case

        private readonly ICrossControlFactory _crossControlFactory;
        private readonly IDelayedExecutorFactory _delayedExecutorFactory;
        private readonly ISqlQueryBuilderFactory _sqlQueryBuilderFactory;
        private readonly IBackend _backend;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ExternalPermissionsEditorData _editorData;
        private readonly IProgressTracker _progressTracker;

        /// <summary>
        /// Set by CreateControls and cleared by Unload; UpdateContent assumes the list and message
        /// controls are set.
        /// </summary>
        private ICrossSearchBoxControl _searchBox;
        private ICrossRenderableListControl<ExternalPermissionEmailItemViewModel> _listControl;
        private ICrossMessageControl _messageControl;

        /// <summary>
        /// Raw text from the last search command, which decides what UpdateContent shows.
        /// </summary>
        private string _currentInput;
        /// <summary>
        /// Created on the first contact search and reused afterwards, so each new term restarts the
        /// same delay.
        /// </summary>
        private IDelayedExecutor _contactSearchExecutor;
        /// <summary>
        /// Term of the last scheduled query; SearchContactsAsync reads it when it runs, and it is
        /// reset to empty when a search is cancelled.
        /// </summary>
        private string _contactSearchTerm;

        public ExternalPermissionsEditorEmailTab(ICrossControlFactory crossControlFactory,
            IDelayedExecutorFactory delayedExecutorFactory,
            ISqlQueryBuilderFactory sqlQueryBuilderFactory,
            IBackend backend,
            IMainThreadDispatcher mainThreadDispatcher,
            ExternalPermissionsEditorData editorData,
            IProgressTracker progressTracker)
        {
            _crossControlFactory = crossControlFactory;
            _delayedExecutorFactory = delayedExecutorFactory;
            _sqlQueryBuilderFactory = sqlQueryBuilderFactory;
            _backend = backend;
            _mainThreadDispatcher = mainThreadDispatcher;
            _editorData = editorData;
            _progressTracker = progressTracker;
        }

        /// <summary>
        /// An iterator, so each control is created only as the caller enumerates it. The initial
        /// UpdateContent runs when enumeration moves past the list, as foreach does, and by then
        /// all three control fields are set.
        /// </summary>
        public IEnumerable<ICrossControl> CreateControls()
        {
            // search
            yield return CreateSearchBox();

            // message (shown if list is empty)
            yield return CreateMessage();

            // existing invites
            yield return CreateList();

            // set results for initial search term
            UpdateContent();
        }

        /// <summary>
        /// The search command is the only path from typed input into this tab.
        /// </summary>
        private ICrossSearchBoxControl CreateSearchBox()
        {
            _searchBox = _crossControlFactory.CreateSearchBox();
            _searchBox.SearchAsYouType = true;
            _searchBox.SearchIconVisible = true;
            _searchBox.Placeholder = Strings.PermissionExternalEditorEmailInputPlaceholder;
            _searchBox.ExecuteSearchCommand = new SimpleCommand<string>(OnSearchTermChanged);
            return _searchBox;
        }

        /// <summary>
        /// Starts hidden; UpdateContent shows it only when it is given a message.
        /// </summary>
        private ICrossMessageControl CreateMessage()
        {
            _messageControl = _crossControlFactory.CreateMessage();
            _messageControl.BackgroundColor = Color.Transparent;
            _messageControl.Visible = false;
            return _messageControl;
        }

        /// <summary>
        /// Items are drawn by the nested renderers, so a row's layout depends on its item type.
        /// </summary>
        private ICrossRenderableListControl<ExternalPermissionEmailItemViewModel> CreateList()
        {
            _listControl = _crossControlFactory.CreateRenderableList<ExternalPermissionEmailItemViewModel>();
            _listControl.ListRenderer = new ExternalPermissionEmailListRenderer();
            return _listControl;
        }

        /// <summary>
        /// Stores the term before refreshing, because UpdateContent reads the field rather than a
        /// parameter.
        /// </summary>
        private void OnSearchTermChanged(string searchTerm)
        {
            _currentInput = searchTerm;
            UpdateContent();
        }

        private void UpdateContent()
        {
            if (string.IsNullOrEmpty(_currentInput))
            {
                CancelContactSearch();
                UpdateContent(GetExistingInvites().ToArray(), false /* no items selectable */);
                return;
            }

            if (TryCreateEmailAddressItem(_currentInput, out var item))
            {
                CancelContactSearch();
                UpdateContent(new[] {item}, true /* item selectable */);
                return;
            }

            SearchContacts(_currentInput);
        }

        /// <summary>
        /// Applies one state to the controls: the list items, whether rows are highlighted, and the
        /// message, which is shown only when it is non-empty.
        /// </summary>
        private void UpdateContent(IReadOnlyList<ExternalPermissionEmailItemViewModel> items, bool itemsSelectable, string message = null)
        {
            // Clears the items first, so an empty input list leaves the list blank instead of
            // showing the previous items.
            _listControl.Items = Array.Empty<ExternalPermissionEmailItemViewModel>();
            _listControl.ItemHighlightingEnabled = itemsSelectable;

            if (items.Any())
            {
                _listControl.Items = items;
            }

            _messageControl.Message = message ?? string.Empty;
            _messageControl.Visible = !string.IsNullOrEmpty(message);
        }

        /// <summary>
        /// Sorted case-insensitively. Each invite gets only a remove action, so its rows have no
        /// tap command, and the renderer gives them a delete area.
        /// </summary>
        private IEnumerable<ExternalPermissionEmailItemViewModel> GetExistingInvites()
        {
            return _editorData.GetEmailAddresses().OrderBy(emailAddress => emailAddress, StringComparer.OrdinalIgnoreCase).Select
            (
                emailAddress => new ExternalPermissionEmailItemViewModel(
                    ExternalPermissionEmailItemType.ExistingInvite,
                    emailAddress,
                    removeAction: Remove)
            );
        }

        private bool TryCreateEmailAddressItem(string input, out ExternalPermissionEmailItemViewModel itemViewModel)
        {
            itemViewModel = null;
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            input = input.Trim();
            if (!_emailRegex.IsMatch(input))
            {
                return false;
            }

            // Typed addresses carry no address GUID and can only be tapped to add them.
            itemViewModel = new ExternalPermissionEmailItemViewModel(
                ExternalPermissionEmailItemType.EnteredEmail,
                input,
                tapAction: OnListItemSelected);
            return true;
        }
        
        /// <summary>
        /// Schedules a delayed query for the term and shows the loading caption with an empty list
        /// while it waits.
        /// </summary>
        private void SearchContacts(string searchTerm)
        {
            // Repeating the term already scheduled or shown does not restart the search.
            if (string.Equals(_contactSearchTerm, searchTerm))
            {
                return;
            }

            _contactSearchTerm = searchTerm;

            // Cancelling before ExecuteDelayed means only the latest term runs, once the user has
            // paused for the delay.
            _contactSearchExecutor?.Cancel();

            // show loading indicator
            UpdateContent(
                Array.Empty<ExternalPermissionEmailItemViewModel>(),
                true /* must be selectable due to the loading indicator */,
                Strings.PageLoadingIndicatorCaption);

            if (_contactSearchExecutor == null)
            {
                _contactSearchExecutor = _delayedExecutorFactory.CreateDelayedExecutor(
                    SearchContactsAsync,
                    (int) ContactSearchDelay.TotalMilliseconds);
            }

            _contactSearchExecutor.ExecuteDelayed();
        }

        /// <summary>
        /// Runs after the delay and reads the term field at that moment, not when it was scheduled.
        /// An empty term means CancelContactSearch ran in between, so nothing is queried.
        /// </summary>
        private async Task SearchContactsAsync(CancellationToken cancellationToken)
        {
            var searchTerm = _contactSearchTerm;

            if (string.IsNullOrEmpty(searchTerm))
            {
                return;
            }

            // Optional tracker; Start here is balanced by Finish in the finally block on every
            // exit after this point.
            _progressTracker?.Start();

            try
            {
                var contacts = await QueryContactsAsync(searchTerm, cancellationToken);

                _mainThreadDispatcher.Invoke(() =>
                {
                    // Cancellation can happen after the query finishes but before this callback
                    // runs on the main thread, so stale results are dropped here.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    if (contacts.Any())
                    {
                        UpdateContent(contacts, true);
                    }
                    else
                    {
                        // A query with no results shows a no-results message built from the term.
                        UpdateContent(contacts, true, SearchUtils.CreateNoSearchResultMessage(searchTerm));
                    }
                });
            }
            catch (OperationCanceledException)
            {
            }
            catch (RequestCanceledException)
            {
            }
            catch (NoConnectionException)
            {
                // These error branches update the controls on the main thread, like the success
                // path.
                ShowSearchError(cancellationToken, Strings.ErrorMessageSearchRequiresInternetConnection);
            }
            catch (Exception)
            {
                // Any other failure shows the generic error message through the same
                // cancellation-checked main-thread path.
                ShowSearchError(cancellationToken, Strings.ErrorMessageUnknownError);
            }
            finally
            {
                _progressTracker?.Finish();
            }
        }

        /// <summary>
        /// Shows an error message with an empty list, unless the search was cancelled before the
        /// callback runs.
        /// </summary>
        private void ShowSearchError(CancellationToken cancellationToken, string message)
        {
            _mainThreadDispatcher.Invoke(() =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                UpdateContent(Array.Empty<ExternalPermissionEmailItemViewModel>(), true, message);
            });
        }

        /// <summary>
        /// Builds a distinct select over address records with the GUID, the standard email index,
        /// the name fields, the company name and a constant object-type column. It keeps only
        /// active records that have at least one email, applies the search term and the team
        /// filter, and maps each row to an item, dropping rows that fail the mapping.
        /// </summary>
        private async Task<IReadOnlyList<ExternalPermissionEmailItemViewModel>> QueryContactsAsync(string searchTerm, CancellationToken cancellationToken)
        {
            var sql = _sqlQueryBuilderFactory
                .CreateSelect(ObjectTypeNames.Address)
                .WithDistinct(true)
                .SelectField(FieldNames.Gguid)
                .SelectField(FieldNames.Address.StandardEmailIndex)
                .SelectField(FieldNames.Address.ChristianName)
                .SelectField(FieldNames.Address.Name)
                .SelectField(FieldNames.Address.CompanyName)
                .Select(QueryColumn.Constant(ObjectTypeNames.Address, "OBJECT_TYPE_FOR_CUSTOM_QUERY"));

            var notNullFilters = new List<IQueryFilter>();
            // Every email field is both selected and added to an OR of not-null filters, because
            // the mapping later reads whichever email field the standard index points to.
            foreach (var emailFieldName in FieldNames.Address.Email.AllFieldNames)
            {
                sql.SelectField(emailFieldName);
                notNullFilters.Add(new NullComparisonFilter(emailFieldName, ComparisonOperator.NotNull));
            }

            sql.WithFilter
                (
                    new LogicFilter(LogicFilterType.And, new IQueryFilter[]
                    {
                        new LogicFilter(LogicFilterType.Or, notNullFilters), // at least one email address is set
                        new BooleanComparisonFilter(FieldNames.Address.Deactivated, ComparisonOperator.NotEqual, true) // only active contacts
                    })
                ).WithSearchTerm(searchTerm)
                .WithTeamFilter(TeamFilter.CreateAllAccessible(ObjectTypeNames.Address));

            var result = await _backend.Query(sql.Build().Sql, 1, 20, false, cancellationToken);

            return result.Objects
                .Select(CreateContactSearchResultItem)
                .NotNull()
                .ToArray();
        }

        /// <summary>
        /// Returns null, which the caller filters out, when the index is missing or not an int,
        /// when the email at that index is empty, or when no display name can be found.
        /// </summary>
        private ExternalPermissionEmailItemViewModel CreateContactSearchResultItem(IDataObject dataObject)
        {
            // get email index
            if (!dataObject.TryGetField(FieldNames.Address.StandardEmailIndex, out object indexObj)
                || !(indexObj is int index))
            {
                return null;
            }

            // get email value
            var emailAddress = dataObject.GetField<string>(FieldNames.Address.Email.Index(index));
            if (string.IsNullOrEmpty(emailAddress))
            {
                return null;
            }

            // get display name
            var displayName = GetDataObjectFieldValue(FieldNames.Address.ChristianName, FieldNames.Address.Name);
            if (string.IsNullOrEmpty(displayName))
            {
                displayName = GetDataObjectFieldValue(FieldNames.Address.CompanyName);
            }

            // display name is mandatory
            if (string.IsNullOrEmpty(displayName))
            {
                return null;
            }

            // Local function over the captured record that returns the first non-empty value among
            // the given fields, or null.
            string GetDataObjectFieldValue(params FieldName[] fieldNames)
            {
                return fieldNames.Select(dataObject.GetField<string>).FirstOrDefault(value => !string.IsNullOrEmpty(value));
            }

            // Search results keep the record GUID, so Add can link the invite to the contact.
            return new ExternalPermissionEmailItemViewModel(
                ExternalPermissionEmailItemType.SearchResult,
                emailAddress,
                displayName,
                (GUID) dataObject.GGUID,
                OnListItemSelected);
        }

        /// <summary>
        /// Clearing the term makes the next SearchContacts call always differ from it, and makes a
        /// pending SearchContactsAsync return early.
        /// </summary>
        private void CancelContactSearch()
        {
            _contactSearchExecutor?.Cancel();
            _contactSearchTerm = string.Empty;
        }

        /// <summary>
        /// Invites are ignored here; they can only be removed. After adding, the search box is
        /// cleared.
        /// </summary>
        private void OnListItemSelected(ExternalPermissionEmailItemViewModel itemViewModel)
        {
            if (itemViewModel == null || itemViewModel.Type == ExternalPermissionEmailItemType.ExistingInvite)
            {
                return;
            }

            Add(itemViewModel);
            _searchBox.SearchTerm = string.Empty;
        }

        /// <summary>
        /// Checks the type a second time, so invites are never passed to the editor data. Typed
        /// addresses pass a null GUID.
        /// </summary>
        private void Add(ExternalPermissionEmailItemViewModel item)
        {
            if (item.Type == ExternalPermissionEmailItemType.ExistingInvite)
            {
                // no need to add
                return;
            }

            _editorData.Add(item.EmailAddress, item.AddressGuid);
        }

        /// <summary>
        /// Only invites can be removed. The list is rebuilt from the current input so the removed
        /// address disappears.
        /// </summary>
        private void Remove(ExternalPermissionEmailItemViewModel item)
        {
            if (item.Type != ExternalPermissionEmailItemType.ExistingInvite)
            {
                // not allowed to remove - verify to be sure
                return;
            }

            _editorData.Remove(item.EmailAddress);
            UpdateContent();
        }

        /// <summary>
        /// Cancels the pending search and drops the control references; the search command is
        /// detached so later input no longer reaches this tab.
        /// </summary>
        public void Unload()
        {
            CancelContactSearch();
            if (_searchBox != null)
            {
                _searchBox.ExecuteSearchCommand = null;
                _searchBox = null;
            }

            _messageControl = null;

            if (_listControl != null)
            {
                _listControl.ItemSelectedCommand = null;
                _listControl = null;
            }
        }

        /// <summary>
        /// One list row; its type decides the layout and which commands exist.
        /// </summary>
        internal class ExternalPermissionEmailItemViewModel : BaseViewModel
        {
            public ExternalPermissionEmailItemType Type { get; }

            public string EmailAddress { get; }

            public string DisplayName { get; }

            public GUID AddressGuid { get; }

            public ICommand TapCommand { get; }

            public ICommand RemoveCommand { get; }

            public ExternalPermissionEmailItemViewModel(
                ExternalPermissionEmailItemType type,
                string emailAddress,
                string displayName = null,
                GUID addressGuid = null,
                Action<ExternalPermissionEmailItemViewModel> tapAction = null,
                Action<ExternalPermissionEmailItemViewModel> removeAction = null)
            {
                Type = type;
                EmailAddress = emailAddress;
                DisplayName = displayName;
                AddressGuid = addressGuid;

                // Each command wraps its action with this item, so handlers get the tapped row. A
                // missing action leaves the command null.
                TapCommand = tapAction != null ? new SimpleCommand(() => tapAction(this)) : null;
                RemoveCommand = removeAction != null ? new SimpleCommand(() => removeAction(this)) : null;
            }
        }

        /// <summary>
        /// ExistingInvite rows show a delete area, SearchResult rows show a name above the email,
        /// and EnteredEmail rows show the email alone.
        /// </summary>
        internal enum ExternalPermissionEmailItemType
        {
            ExistingInvite,
            SearchResult,
            EnteredEmail
        }

        /// <summary>
        /// Hands out a fresh item renderer for every row; the estimated height matches the
        /// single-line minimum of 48.
        /// </summary>
        private class ExternalPermissionEmailListRenderer : IListRenderer
        {
            public Color BackgroundColor => Colors.ListWidgetBackground;

            public double? EstimatedItemHeight => ExternalPermissionEmailListItemRenderer.MinimumItemHeight;

            public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
            {
                return new ExternalPermissionEmailListItemRenderer();
            }
        }

        /// <summary>
        /// Draws one row. The property setters invalidate the size so Measure runs again. Measure
        /// stores the text and delete rectangles that Draw and OnTapped rely on, so those must run
        /// after it.
        /// </summary>
        private class ExternalPermissionEmailListItemRenderer : ViewRendererBase, IBindableRenderer, ITapInteractiveRenderer
        {
            private static readonly CrossFont MainFont = CrossFont.Create(CrossFontSize.Large);
            private static readonly CrossFont SecondaryFont = CrossFont.Create(CrossFontSize.Normal);

            private static readonly ICrossImage DeleteIcon = CrossImage.FromResource("permission_delete");

            /// <summary>
            /// Minimum row height, also used as the width and height of the delete area.
            /// </summary>
            public const double MinimumItemHeight = 48;

            private const int HORIZONTAL_PADDING = 16;
            private const int VERTICAL_PADDING = 4;

            private const int DELETE_AREA_SIZE = 48;
            private const int DELETE_ICON_SIZE = 24;

            private CrossRect _mainTextRect;
            private CrossRect? _secondaryTextRect;
            private CrossRect? _deleteRect;
            private bool _displayNameVisible;

            private ExternalPermissionEmailItemType _type;
            private string _emailAddress;
            private string _displayName;

            public override Color BackgroundColor => Color.Transparent;

            public ExternalPermissionEmailItemType Type
            {
                get => _type;
                set
                {
                    _type = value;
                    InvalidateSize();
                }
            }

            public string EmailAddress
            {
                get => _emailAddress;
                set
                {
                    _emailAddress = value;
                    InvalidateSize();
                }
            }

            public string DisplayName
            {
                get => _displayName;
                set
                {
                    _displayName = value;
                    InvalidateSize();
                }
            }

            public ICommand TapCommand { get; set; }

            public ICommand RemoveCommand { get; set; }

            /// <summary>
            /// Worked example for width 360: the text width is 360 − 2×16 = 328, or 280 for an
            /// invite that reserves the 48-wide delete area. A single-line row is max(48, text
            /// height + 8) tall. A two-line row puts the name at y 4 and the email 4 below it; with
            /// text heights of 20 and 16 the email ends at 44, so the height is max(48, 48) = 48. A
            /// width that is unspecified or not positive returns an empty size.
            /// </summary>
            public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
            {
                if (sizeSpec.WidthSpec.Unspecified)
                {
                    return CrossSize.Empty;
                }

                var width = sizeSpec.WidthSpec.Dimension;
                if (width <= 0)
                {
                    return CrossSize.Empty;
                }

                // Only search results show a display name above the email.
                _displayNameVisible = Type == ExternalPermissionEmailItemType.SearchResult;

                var textWidth = width - (HORIZONTAL_PADDING * 2);
                var containsDeleteOption = Type == ExternalPermissionEmailItemType.ExistingInvite;
                if (containsDeleteOption)
                {
                    textWidth -= MinimumItemHeight;
                }

                var height = MinimumItemHeight;
                if (!_displayNameVisible)
                {
                    var emailAddressSize = measuringCanvas.MeasureText(EmailAddress, MainFont, textWidth, 1, out var isTruncated);
                    height = Math.Max(height, emailAddressSize.Height + VERTICAL_PADDING * 2);
                    _mainTextRect = new CrossRect(
                        HORIZONTAL_PADDING,
                        0,
                        textWidth,
                        height);
                    _secondaryTextRect = null;
                }
                else
                {
                    var displayNameSize = measuringCanvas.MeasureText(DisplayName, MainFont, textWidth, 1, out var isTruncated);
                    _mainTextRect = new CrossRect(
                        HORIZONTAL_PADDING,
                        VERTICAL_PADDING,
                        textWidth,
                        displayNameSize.Height);

                    var emailAddressSize = measuringCanvas.MeasureText(EmailAddress, SecondaryFont, textWidth, 1, out isTruncated);
                    _secondaryTextRect = new CrossRect(
                        HORIZONTAL_PADDING,
                        _mainTextRect.Bottom + VERTICAL_PADDING,
                        textWidth,
                        emailAddressSize.Height);

                    height = Math.Max(height, _secondaryTextRect.Value.Bottom + VERTICAL_PADDING);
                }

                // The delete area is a 48 square at the right edge, centred vertically in the row.
                _deleteRect = containsDeleteOption
                    ? new CrossRect(width - MinimumItemHeight, (height - MinimumItemHeight) / 2, MinimumItemHeight, MinimumItemHeight)
                    : (CrossRect?) null;

                return new CrossSize(width, height);
            }

            /// <summary>
            /// Uses the layout from the last Measure call; the secondary text is drawn only in
            /// two-line mode.
            /// </summary>
            public override void Draw(ICrossCanvas canvas)
            {
                // main text
                var mainText = _displayNameVisible
                    ? DisplayName
                    : EmailAddress;
                canvas.DrawText(
                    mainText,
                    _mainTextRect,
                    MainFont,
                    Colors.ListWidgetItemMainText);

                // email address text
                if (_displayNameVisible && _secondaryTextRect.HasValue)
                {
                    canvas.DrawText(
                        EmailAddress,
                        _secondaryTextRect.Value,
                        SecondaryFont,
                        Colors.ListWidgetItemSecondaryText);
                }

                // delete
                if (_deleteRect.HasValue)
                {
                    // The 24-pixel icon is centred inside the 48 area, so the tap target is larger
                    // than the icon.
                    var deleteImageRect = _deleteRect.Value.Center.RectFromCenter(new CrossSize(DELETE_ICON_SIZE, DELETE_ICON_SIZE));
                    canvas.DrawImage(DeleteIcon, deleteImageRect);
                }
            }

            /// <summary>
            /// Copies each view model property to the renderer, so the setters invalidate the
            /// layout when the values change.
            /// </summary>
            public void CreateBindings(IRendererBindingFactory bindingFactory)
            {
                var bindingSet = bindingFactory.CreateBindingSet<ExternalPermissionEmailListItemRenderer, ExternalPermissionEmailItemViewModel>();
                bindingSet.Bind(renderer => renderer.Type, viewModel => viewModel.Type);
                bindingSet.Bind(renderer => renderer.EmailAddress, viewModel => viewModel.EmailAddress);
                bindingSet.Bind(renderer => renderer.DisplayName, viewModel => viewModel.DisplayName);
                bindingSet.Bind(renderer => renderer.TapCommand, viewModel => viewModel.TapCommand);
                bindingSet.Bind(renderer => renderer.RemoveCommand, viewModel => viewModel.RemoveCommand);
                bindingSet.Apply();
            }

            /// <summary>
            /// A tap inside the delete area runs remove when a remove command exists. Every other
            /// tap runs the tap command, which invites lack, so tapping an invite outside its
            /// delete area does nothing.
            /// </summary>
            public void OnTapped(CrossPoint location)
            {
                if (RemoveCommand != null && _deleteRect.HasValue && _deleteRect.Value.Contains(location))
                {
                    RemoveCommand.Execute(null);
                }
                else
                {
                    TapCommand?.Execute(null);
                }
            }
        }

    }
}
