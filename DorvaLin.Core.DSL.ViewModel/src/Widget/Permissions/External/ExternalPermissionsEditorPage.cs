/*
 * Lets the user edit a list of external participants, identified by email address, and hands the
 * net additions and removals to a callback. The page builds a header, a two-tab selector and one
 * container holding a search box, a message, two result lists and the current permission list. The
 * selected tab decides whether typed text runs a delayed contact query against the backend or a
 * delayed email-format check. Picking a result or tapping a row's delete icon goes through AddItem
 * or RemoveItem, which track changes against the original _permissionEntries and rebuild the
 * visible list. ApplyChanges passes both change sets to the apply handler and closes the page, and
 * OnUnload cancels pending work and detaches the controls.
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

using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.List;
using DorvaLin.Core.Framework.Common.Controls.Panel;
using DorvaLin.Core.Framework.Common.Controls.Search;
using DorvaLin.Core.Framework.Common.Controls.Standard;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.Backend.Services.Querying.SqlBuilder;
using LorleRix.Backend.Services.Querying.SqlBuilder.Select;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External
{
	/// <summary>
	/// Keeps its controls in fields once CreateContent has built them; until then, and after
	/// OnUnload clears them, ContentCreated is false and tab updates are skipped.
	/// </summary>
	public class ExternalPermissionsEditorPage : CrossPage, ICrossPageWithControlContent
	{
		/// <summary>
		/// Tab indices follow the order in which CreateTabSelector adds the tabs, contacts first
		/// and email second; reordering the AddTab calls would require swapping these values.
		/// </summary>
		private const int CONTACTS_TAB = 0;
		private const int EMAIL_TAB = 1;

		/// <summary>
		/// Quiet period for both delayed executors, converted to whole milliseconds (300) when they
		/// are created.
		/// </summary>
		private static readonly TimeSpan InputDelay = TimeSpan.FromMilliseconds(300);

		private readonly ICrossControlFactory _crossControlFactory;
		private readonly IBackend _backend;
		private readonly ISqlQueryBuilderFactory _sqlQueryBuilderFactory;
		private readonly IMainThreadDispatcher _mainThreadDispatcher;
		private readonly IDeviceInfoProvider _deviceInfoProvider;
		private readonly IDialogManager _dialogManager;
		/// <summary>
		/// _contactSearchExecutor runs SearchContactsAsync and _emailInputExecutor runs
		/// ValidateEmailAddressAsync, each after InputDelay; both are cancelled on a tab change and
		/// on unload.
		/// </summary>
		private readonly IDelayedExecutor _contactSearchExecutor;
		private readonly IDelayedExecutor _emailInputExecutor;
		
		private readonly string _title;
		private readonly CorePermissionInvitationStatus _invitationStatus;
		private readonly ExternalPermissionsEditorPageApplyHandler _applyHandler;
		/// <summary>
		/// _permissionEntries is the starting set, keyed by email address and never changed after
		/// construction. _removedEntries holds the starting entries the user removed, and
		/// _addedItems holds new addresses that are not in the starting set. All three compare keys
		/// ignoring case under the current culture.
		/// </summary>
		private readonly IDictionary<string, ICoreExternalPermissionEntry> _permissionEntries;
		private readonly IDictionary<string, ICoreExternalPermissionEntry> _removedEntries;
		private readonly HashSet<string> _addedItems = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
		
		private ICrossTabSelectorControl _tabSelector;
		private ICrossSearchBoxControl _searchBox;
		private ICrossRenderableListControl<ContactSearchResultItemViewModel> _contactSearchResultList;
		private ICrossRenderableListControl<EmailInputResultItemViewModel> _emailInputResultList;
		private ICrossRenderableListControl<ExternalPermissionItemViewModel> _externalPermissionList;
		private ICrossMessageControl _messageControl;

		/// <summary>
		/// -1 matches no tab, so the first UpdateTabContent call after the content exists always
		/// applies the selected tab's setup.
		/// </summary>
		private int _currentTab = -1;
		
		/// <summary>
		/// Format check for the email tab; the 250 ms timeout bounds each match attempt on user
		/// input.
		/// </summary>
		private readonly Regex _emailRegex = new Regex("^([a-zA-Z0-9_\\.\\-+])+@[a-zA-Z0-9-.]+\\.[a-zA-Z0-9-]{2,}$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
		
		public override Color? BackgroundColor => Colors.FormRecordBackground;

		/// <summary>
		/// Only stores dependencies and state; the controls are created later by CreateContent.
		/// </summary>
		public ExternalPermissionsEditorPage(
			ICrossControlFactory crossControlFactory,
			IBackend backend,
			ISqlQueryBuilderFactory sqlQueryBuilderFactory,
			IDelayedExecutorFactory delayedExecutorFactory,
			IMainThreadDispatcher mainThreadDispatcher,
			IDeviceInfoProvider deviceInfoProvider,
			IDialogManager dialogManager,
			string title,
			CorePermissionInvitationStatus invitationStatus,
			IReadOnlyList<ICoreExternalPermissionEntry> permissionEntries,
			ExternalPermissionsEditorPageApplyHandler applyHandler)
		{
			_crossControlFactory = crossControlFactory;
			_backend = backend;
			_sqlQueryBuilderFactory = sqlQueryBuilderFactory;
			_mainThreadDispatcher = mainThreadDispatcher;
			_deviceInfoProvider = deviceInfoProvider;
			_dialogManager = dialogManager;

			_contactSearchExecutor = delayedExecutorFactory.CreateDelayedExecutor(SearchContactsAsync, (int)InputDelay.TotalMilliseconds);
			_emailInputExecutor = delayedExecutorFactory.CreateDelayedExecutor(ValidateEmailAddressAsync, (int)InputDelay.TotalMilliseconds);

			_title = title;
			_invitationStatus = invitationStatus;

			_permissionEntries = permissionEntries.ToDictionarySafe(StringComparer.CurrentCultureIgnoreCase, entry => entry.EmailAddress);
			_removedEntries = new Dictionary<string, ICoreExternalPermissionEntry>(StringComparer.CurrentCultureIgnoreCase);
			_applyHandler = applyHandler;
		}

		#region Creation

		/// <summary>
		/// Because this is an iterator, each control is built only when the caller enumerates that
		/// element. The final UpdateTabContent and UpdateItems calls run only after the last
		/// element is requested, by which time every control field is set. Stopping enumeration
		/// early leaves the tab setup and the permission list unfilled.
		/// </summary>
		public IEnumerable<CrossPageElement> CreateContent()
		{
			yield return new CrossPageElement(CreateHeader());

			yield return new CrossPageElement(CreateSpacer(16));

			yield return new CrossPageElement(CreateTabSelector());
			// The container's layouter stacks the search box and the message above the three
			// lists.
			yield return new CrossPageElement(
				CreateContainer(
					CreateSearchBox(),
					CreateMessage(),
					CreateSearchResultList(),
					CreateEmailInputResultList(),
					CreateExternalPermissionList()),
				CrossPageElementSizing.Dynamic);
			
			UpdateTabContent();
			UpdateItems();

		}

		private ICrossSpacerControl CreateSpacer(int height)
		{
			var control = _crossControlFactory.CreateSpacer();
			control.Height = height;

			return control;
		}

		private ICrossTabSelectorControl CreateTabSelector()
		{
			_tabSelector = _crossControlFactory.CreateTabSelector();
			_tabSelector.AddTab(Strings.ExternalParticipantEditorContactsTabTitle);
			_tabSelector.AddTab(Strings.ExternalParticipantEditorEmailAddressesTabTitle);
			// Switching tabs resets the search box and the result lists through UpdateTabContent.
			_tabSelector.SelectedTabChanged += OnSelectedTabChanged;

			return _tabSelector;
		}

		private ICrossLayoutableContainerControl CreateContainer(params ICrossControl[] children)
		{
			var control = _crossControlFactory.CreateLayoutableContainer();
			// The layouter finds the search box and the message by control type. The three lists
			// are all laid out at the same position, so visibility decides which one shows.
			control.Layouter = new ExternalPermissionEditorLayouter();
			control.BackgroundColor = Colors.FormBackground;
			control.Children = children;

			return control;
		}

		private ICrossSearchBoxControl CreateSearchBox()
		{
			_searchBox = _crossControlFactory.CreateSearchBox();
			_searchBox.SearchTermChanged += OnSearchTermChanged;

			return _searchBox;
		}
		
		private ICrossMessageControl CreateMessage()
		{
			_messageControl = _crossControlFactory.CreateMessage();
			_messageControl.BackgroundColor = Color.Transparent;
			// The message and both result lists start hidden until a search or validation has
			// something to show.
			_messageControl.Visible = false;

			return _messageControl;
		}

		private ICrossRenderableListControl<ContactSearchResultItemViewModel> CreateSearchResultList()
		{
			_contactSearchResultList = _crossControlFactory.CreateRenderableList<ContactSearchResultItemViewModel>();
			_contactSearchResultList.ListRenderer = new  ContactSearchResultListRenderer();
			// Selecting a contact row adds its email address through AddContact.
			_contactSearchResultList.ItemSelectedCommand = new SimpleCommand<ContactSearchResultItemViewModel>(AddContact);
			_contactSearchResultList.Visible = false;

			return _contactSearchResultList;
		}

		private ICrossRenderableListControl<EmailInputResultItemViewModel> CreateEmailInputResultList()
		{
			_emailInputResultList = _crossControlFactory.CreateRenderableList<EmailInputResultItemViewModel>();
			_emailInputResultList.ListRenderer = new EmailInputResultListRenderer();
			_emailInputResultList.ItemSelectedCommand = new SimpleCommand<EmailInputResultItemViewModel>(AddEmail);
			_emailInputResultList.Visible = false;

			return _emailInputResultList;
		}

		private ICrossRenderableListControl<ExternalPermissionItemViewModel> CreateExternalPermissionList()
		{
			_externalPermissionList = _crossControlFactory.CreateRenderableList<ExternalPermissionItemViewModel>();
			_externalPermissionList.ListRenderer = new ExternalPermissionListRenderer();

			return _externalPermissionList;
		}

		#endregion

		#region Tabs and search

		private void OnSelectedTabChanged(object sender, EventArgs eventArgs)
		{
			UpdateTabContent();
		}

		/// <summary>
		/// Resets the search state only when the selected tab has actually changed. It returns
		/// early before the content exists, after unload, and when the tab equals _currentTab, so
		/// repeated events for the same tab don't clear the user's input.
		/// </summary>
		private void UpdateTabContent()
		{
			if (!ContentCreated() || _tabSelector.SelectedTab == _currentTab)
			{
				return;
			}

			_currentTab = _tabSelector.SelectedTab;

			// The executors are cancelled after the term is cleared, so any pending delayed run is
			// cancelled, including one queued if clearing the term raises SearchTermChanged.
			_searchBox.SearchTerm = string.Empty;
			_emailInputExecutor.Cancel();
			_contactSearchExecutor.Cancel();

			HideMessage();
			SetExternalPermissionListVisibility(true);

			// Each tab hides the other tab's result list, which also empties it; any other index
			// gets only the shared reset above.
			switch (_tabSelector.SelectedTab)
			{
				case CONTACTS_TAB:
					_searchBox.Placeholder = Strings.ExternalParticipantEditorContactSearchPlaceholder;
					_searchBox.SearchIconVisible = true;
					SetEmailInputResultListVisibility(false);
					break;
				case EMAIL_TAB:
					_searchBox.Placeholder = Strings.ExternalParticipantEditorEmailInputPlaceholder;
					_searchBox.SearchIconVisible = false;
					SetSearchResultListVisibility(false);
					break;
			}
		}

		/// <summary>
		/// On the contacts tab the query runs after the delay. On the email tab the message is
		/// hidden at once and validation runs after the delay. Other tab indices ignore the input.
		/// </summary>
		private void OnSearchTermChanged(object sender, EventArgs eventArgs)
		{
			switch (_tabSelector.SelectedTab)
			{
				case CONTACTS_TAB:
					_contactSearchExecutor.ExecuteDelayed();
					break;
				case EMAIL_TAB:
					OnEmailInputChanged();
					break;
			}
		}

		#endregion

		#region Contacts tab

		/// <summary>
		/// An empty term restores the permission list without querying. Otherwise every control
		/// change is marshalled through the main thread dispatcher, where a cancelled token
		/// discards the result so an older search cannot overwrite a newer one.
		/// </summary>
		private async Task SearchContactsAsync(CancellationToken cancellationToken)
		{
			// The term is read once, so the no-results message names the term that was actually
			// queried even if the user keeps typing.
			var searchTerm = _searchBox.SearchTerm;
			if (string.IsNullOrEmpty(searchTerm))
			{
				HideMessage();
				SetSearchResultListVisibility(false);
				SetExternalPermissionListVisibility(true);
				return;
			}

			try
			{
				var contacts = await QueryContactsAsync(searchTerm, cancellationToken);
				_mainThreadDispatcher.Invoke(() =>
				{
					if (cancellationToken.IsCancellationRequested)
					{
						return;
					}

					// The permission list is hidden whenever a search has answered, whether or not
					// it found contacts.
					SetExternalPermissionListVisibility(false);
					_contactSearchResultList.Items = new List<ContactSearchResultItemViewModel>(contacts);

					// Example: searching 'zz' with no matches shows SearchNoResults formatted with
					// 'zz' and hides the now empty result list.
					if (!_contactSearchResultList.Items.Any())
					{
						ShowMessage(string.Format(Strings.SearchNoResults, searchTerm));
						SetSearchResultListVisibility(false);
						return;
					}

					HideMessage();
					SetSearchResultListVisibility(true);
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
				// Errors are shown on the main thread and dropped after a cancel, like the success
				// path.
				ShowSearchError(cancellationToken, Strings.ErrorMessageSearchRequiresInternetConnection);
			}
			catch (Exception)
			{
				// Any other failure shows a generic message. The cancellation exceptions above end
				// the search silently and leave the controls as they were.
				ShowSearchError(cancellationToken, Strings.ErrorMessageUnknownError);
			}
		}

		/// <summary>
		/// Shared by both error paths. It hides the permission list so the message takes its place,
		/// unless the search was cancelled in the meantime.
		/// </summary>
		private void ShowSearchError(CancellationToken cancellationToken, string message)
		{
			_mainThreadDispatcher.Invoke(() =>
			{
				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				SetExternalPermissionListVisibility(false);
				ShowMessage(message);
			});
		}

		/// <summary>
		/// Builds a distinct Address select with the standard email index, the name fields, the
		/// company and every email field. Results are limited to contacts that have at least one
		/// email field set and are not deactivated, and are narrowed by the search term. Each
		/// returned row is turned into a list item, and rows for which
		/// CreateContactSearchResultItem returns null are filtered out by NotNull.
		/// </summary>
		private async Task<IReadOnlyList<ContactSearchResultItemViewModel>>QueryContactsAsync(
			string searchTerm, CancellationToken cancellationToken)
		{
			ISqlSelectQueryBuilder builder = _sqlQueryBuilderFactory.CreateSelect(ObjectTypeNames.Address)
				.WithDistinct(true)
				.SelectField(FieldNames.Address.StandardEmailIndex)
				.SelectField(FieldNames.Address.ChristianName)
				.SelectField(FieldNames.Address.Name)
				.SelectField(FieldNames.Address.CompanyName)
				.Select(QueryColumn.Constant(ObjectTypeNames.Address, "OBJECT_TYPE_FOR_CUSTOM_QUERY"));

			List<IQueryFilter> emailCheckFilter = new List<IQueryFilter>();
			// Every email field is selected, so the standard one can be read later, and is also
			// added to an OR of not-null checks.
			foreach (FieldName fieldName in FieldNames.Address.Email.AllFieldNames)
			{
				builder.SelectField(fieldName);
				emailCheckFilter.Add(new NullComparisonFilter(fieldName, ComparisonOperator.NotNull));
			}

			// The filter has the shape (email1 not null OR email2 not null OR ...) AND Deactivated
			// != true.
			string sql = builder.WithFilter(
					new LogicFilter(LogicFilterType.And,
						new LogicFilter(LogicFilterType.Or, emailCheckFilter),
						new BooleanComparisonFilter(FieldNames.Address.Deactivated, ComparisonOperator.NotEqual, true)))
				.WithSearchTerm(searchTerm)
				.Build()
				.Sql;

			IXrmObjectList<IDataObject> contacts = await _backend.Query(
				sql, 
				1, 
				20,
				false,
				cancellationToken);

			return contacts.Objects
				.Select(CreateContactSearchResultItem)
				.NotNull()
				.ToArray();
		}

		/// <summary>
		/// Turns one row into a list item, or null. The standard email index picks which email
		/// field holds the address; for index 2 the address is read from Email.Index(2). A missing
		/// or non-int index, an empty address or an empty name yields null.
		/// </summary>
		private ContactSearchResultItemViewModel CreateContactSearchResultItem(IDataObject dataObject)
		{
			if (!dataObject.TryGetField(FieldNames.Address.StandardEmailIndex, out object standardEmailIndexObject) ||
				!(standardEmailIndexObject is int standardEmailIndex))
			{
				// Should never happen.
				return null;
			}

			string emailAddress = dataObject.GetField<string>(FieldNames.Address.Email.Index(standardEmailIndex));
			if (string.IsNullOrEmpty(emailAddress))
			{
				// Only happens if the backend filter is lacking othe email comparisons and sorts out results without email address
				return null;
			}

			// The display name prefers first name plus surname and falls back to the company name.
			// A row with neither is dropped, because the list shows the name as its main line.
			string displayName = CreateCaption(dataObject, FieldNames.Address.ChristianName, FieldNames.Address.Name);
			if (string.IsNullOrEmpty(displayName))
			{
				displayName = CreateCaption(dataObject, FieldNames.Address.CompanyName);
			}
			if (string.IsNullOrEmpty(displayName))
			{
				return null;
			}

			return new ContactSearchResultItemViewModel(displayName, emailAddress);
		}

		/// <summary>
		/// Clears the term and swaps the result list back for the permission list before adding, so
		/// the added address is visible at once.
		/// </summary>
		private void AddContact(ContactSearchResultItemViewModel listItem)
		{
			_searchBox.SearchTerm = string.Empty;

			SetSearchResultListVisibility(false);
			SetExternalPermissionListVisibility(true);

			AddItem(listItem.EmailAddress);
		}

		#endregion

		#region Email tab

		private void OnEmailInputChanged()
		{
			HideMessage();
			_emailInputExecutor.ExecuteDelayed();
		}

		/// <summary>
		/// Completes synchronously. An empty term restores the permission list. A term that fails
		/// _emailRegex shows the invalid-address message. A match offers the typed text as the
		/// single selectable row, and the permission list stays hidden while any text is present.
		/// </summary>
		private Task ValidateEmailAddressAsync(CancellationToken cancellationToken)
		{
			string searchTerm = _searchBox.SearchTerm;
			if (string.IsNullOrEmpty(searchTerm))
			{
				HideMessage();
				SetEmailInputResultListVisibility(false);
				SetExternalPermissionListVisibility(true);
				return Task.CompletedTask;
			}
			
			SetExternalPermissionListVisibility(false);
			if (!_emailRegex.IsMatch(searchTerm))
			{
				ShowMessage(Strings.ExternalParticipantEditorInvalidEmailMessage);
				SetEmailInputResultListVisibility(false);
				return Task.CompletedTask;
			}

			HideMessage();
			_emailInputResultList.Items = new List<EmailInputResultItemViewModel>
			{
				new EmailInputResultItemViewModel(searchTerm)
			};

			SetEmailInputResultListVisibility(true);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Works like AddContact but adds the exact text the user typed, with its case unchanged;
		/// AddItem's case-insensitive sets keep 'A@x' and 'a@x' from both being added.
		/// </summary>
		private void AddEmail(EmailInputResultItemViewModel listItem)
		{
			_searchBox.SearchTerm = string.Empty;

			SetEmailInputResultListVisibility(false);
			SetExternalPermissionListVisibility(true);

			AddItem(listItem.EmailAddress);
		}

		#endregion
		
		#region Results

		/// <summary>
		/// Takes snapshots of both change sets before checking the connection. Without a server
		/// connection and with pending changes, it shows a hint dialog and keeps the page open.
		/// With no changes it calls the handler with empty arrays and closes, whether or not a
		/// connection is available.
		/// </summary>
		private void ApplyChanges()
		{
			var addedItems = _addedItems.ToArray();
			var removedItems = _removedEntries.Values.ToArray();
			if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
			{
				if (addedItems.Any() || removedItems.Any())
				{
					_dialogManager.ShowDialog(Strings.DialogHintTitle, Strings.ErrorMessageRequireInternetConnection);
					return;
				}
			}

			_applyHandler(_invitationStatus, addedItems, removedItems);
			RequestClose();
		}

		/// <summary>
		/// Tracks changes against the original entries. Example: with original entry a@x, removing
		/// it puts a@x in _removedEntries; adding a@x again only takes it out of _removedEntries,
		/// because an original address never goes into _addedItems. A new b@x goes into
		/// _addedItems, and adding it twice still leaves a single entry.
		/// </summary>
		private void AddItem(string emailAddress)
		{
			if (_removedEntries.ContainsKey(emailAddress))
			{
				_removedEntries.Remove(emailAddress);
			}
			if (!_permissionEntries.ContainsKey(emailAddress))
			{
				_addedItems.Add(emailAddress);
			}

			UpdateItems();
		}

		/// <summary>
		/// Mirrors AddItem. A newly added address is simply forgotten, while an original one is
		/// recorded in _removedEntries under the entry's own email text. Example: adding and then
		/// removing b@x leaves both sets unchanged, while removing the original a@x hides it and
		/// reports it as removed on apply.
		/// </summary>
		private void RemoveItem(string emailAddress)
		{
			if (_addedItems.Contains(emailAddress))
			{
				_addedItems.Remove(emailAddress);
			}

			if(_permissionEntries.TryGetValue(emailAddress, out var entry))
			{
				_removedEntries[entry.EmailAddress] = entry;
			}

			UpdateItems();
		}

		/// <summary>
		/// The visible list is the original addresses plus the added ones, minus the removed ones,
		/// with addresses that differ only in case merged. Each row gets RemoveItem as its delete
		/// action. This must be called after every change to the sets.
		/// </summary>
		private void UpdateItems()
		{
			_externalPermissionList.Items = _permissionEntries.Keys
				.Concat(_addedItems)
				.Except(_removedEntries.Keys, StringComparer.CurrentCultureIgnoreCase)
				.Distinct(StringComparer.CurrentCultureIgnoreCase)
				.Select(emailAddress => new ExternalPermissionItemViewModel(emailAddress, RemoveItem))
				.ToList();
		}

		#endregion

		#region Search result visibility

		private void ShowMessage(string message)
		{
			_messageControl.Message = message;
			_messageControl.Visible = true;
		}

		private void HideMessage()
		{
			_messageControl.Message = string.Empty;
			_messageControl.Visible = false;
		}

		/// <summary>
		/// Hiding the list also empties it, so old results are not shown again when it becomes
		/// visible before new items arrive.
		/// </summary>
		private void SetSearchResultListVisibility(bool visible)
		{
			_contactSearchResultList.Visible = visible;
			if (!visible)
			{
				_contactSearchResultList.Items = Array.Empty<ContactSearchResultItemViewModel>();
			}
		}

		private void SetEmailInputResultListVisibility(bool visible)
		{
			_emailInputResultList.Visible = visible;
			if (!visible)
			{
				_emailInputResultList.Items = Array.Empty<EmailInputResultItemViewModel>();
			}
		}

		/// <summary>
		/// Unlike the result lists, the permission list keeps its items when hidden, because only
		/// UpdateItems sets them.
		/// </summary>
		private void SetExternalPermissionListVisibility(bool visible)
		{
			_externalPermissionList.Visible = visible;
		}

		#endregion

		/// <summary>
		/// True only between CreateContent and OnUnload, once every control field is set.
		/// </summary>
		private bool ContentCreated()
		{
			return _tabSelector != null &&
				_searchBox != null &&
				_messageControl != null &&
				_contactSearchResultList != null &&
				_emailInputResultList != null &&
				_externalPermissionList != null;
		}

		#region Clean-up

		/// <summary>
		/// Cancels both executors first, then detaches the handlers and commands that point back
		/// into this page and clears the control fields, which makes ContentCreated false.
		/// </summary>
		public override void OnUnload()
		{
			_contactSearchExecutor.Cancel();
			_emailInputExecutor.Cancel();

			if (_tabSelector != null)
			{
				_tabSelector.SelectedTabChanged -= OnSelectedTabChanged;
				_tabSelector = null;
			}

			if (_searchBox != null)
			{
				_searchBox.SearchTermChanged -= OnSearchTermChanged;
				_searchBox = null;
			}

			_messageControl = null;

			if (_contactSearchResultList != null)
			{
				_contactSearchResultList.ItemSelectedCommand = null;
				_contactSearchResultList = null;
			}

			if (_emailInputResultList != null)
			{
				_emailInputResultList.ItemSelectedCommand = null;
				_emailInputResultList = null;
			}

			_externalPermissionList = null;

			base.OnUnload();
		}

		#endregion

		#region Internal classes

		/// <summary>
		/// Gives every row of the contact result list its own ContactSearchResultItemRenderer,
		/// whatever its view model.
		/// </summary>
		private class ContactSearchResultListRenderer : IListRenderer
		{
			public Color BackgroundColor { get; }
			public double? EstimatedItemHeight { get; }

			public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
			{
				return new ContactSearchResultItemRenderer();
			}
		}

		/// <summary>
		/// Two-line row with the display name above the email address, both bound from
		/// ContactSearchResultItemViewModel; setting either property invalidates the drawing.
		/// </summary>
		private class ContactSearchResultItemRenderer : ViewRendererBase, IBindableRenderer
		{
			private static readonly CrossFont MainFont = CrossFont.Create(CrossFontSize.Size4, CrossFontStyle.Regular);
			private static readonly CrossFont SecondaryFont = CrossFont.Create(CrossFontSize.Size3, CrossFontStyle.Regular);

			private const int HORIZONTAL_PADDING = 16;
			private const int VERTICAL_PADDING = 4;
			private const double SPACING_CAPTION_DESCRIPTION = 2;

			private CrossRect _mainTextRect;
			private CrossRect _secondaryTextRect;

			private string _displayName;
			private string _emailAddress;

			public override Color BackgroundColor { get; }

			public string DisplayName
			{
				get { return _displayName; }
				set
				{
					_displayName = value;
					InvalidateDrawing();
				}
			}

			public string EmailAddress
			{
				get { return _emailAddress; }
				set
				{
					_emailAddress = value;
					InvalidateDrawing();
				}
			}

			/// <summary>
			/// Computes the text rectangles that Draw uses, so Measure must run before Draw.
			/// Example with text heights 20 and 16: the name spans y 4 to 24, and the address
			/// starts 2 lower at 26 and ends at 42. The rectangle is then grown to that bottom and
			/// padded.
			/// </summary>
			public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
			{
				CrossDimensionSpec widthSpec = sizeSpec.WidthSpec;
				CrossPoint origin = CrossPoint.Origin;
				CrossRect rect = new CrossRect(origin, new CrossSize(widthSpec.Dimension, 0)).Shrink(HORIZONTAL_PADDING, 0);

				var displayNameSize = measuringCanvas.MeasureText(DisplayName, MainFont);
				_mainTextRect = new CrossRect(
					rect.TopLeft.Offset(0, VERTICAL_PADDING),
					new CrossSize(rect.Width, displayNameSize.Height));

				var emailSize = measuringCanvas.MeasureText(EmailAddress, SecondaryFont);
				_secondaryTextRect = new CrossRect(
					_mainTextRect.BottomLeft.Offset(0, SPACING_CAPTION_DESCRIPTION),
					new CrossSize(rect.Width, emailSize.Height));

				rect = rect.Expand(0, 0, 0 , _secondaryTextRect.Bottom);

				// Add padding after text
				rect = rect.Expand(HORIZONTAL_PADDING, VERTICAL_PADDING);

				return rect.Size;
			}
			
			public override void Draw(ICrossCanvas canvas)
			{
				canvas.DrawText(DisplayName, _mainTextRect, MainFont, Colors.ListWidgetItemMainText);
				canvas.DrawText(EmailAddress, _secondaryTextRect, SecondaryFont, Colors.ListWidgetItemSecondaryText);
			}
			
			public void CreateBindings(IRendererBindingFactory bindingFactory)
			{
				IRendererBindingSet<ContactSearchResultItemRenderer, ContactSearchResultItemViewModel> bindingSet 
					= bindingFactory.CreateBindingSet<ContactSearchResultItemRenderer, ContactSearchResultItemViewModel>();

				bindingSet.Bind(renderer => renderer.DisplayName, viewModel => viewModel.DisplayName);
				bindingSet.Bind(renderer => renderer.EmailAddress, viewModel => viewModel.EmailAddress);

				bindingSet.Apply();
			}
		}

		internal class ContactSearchResultItemViewModel : BaseViewModel
		{
			public string DisplayName { get; }
			public string EmailAddress { get; }

			public ContactSearchResultItemViewModel(string displayName, string emailAddress)
			{
				DisplayName = displayName;
				EmailAddress = emailAddress;
			}
		}

		private class EmailInputResultListRenderer : IListRenderer
		{
			public Color BackgroundColor { get; }
			public double? EstimatedItemHeight { get; }

			public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
			{
				return new EmailInputResultItemRenderer();
			}
		}

		private class EmailInputResultItemRenderer : ViewRendererBase, IBindableRenderer
		{
			private static readonly CrossFont Font = CrossFont.Create(CrossFontSize.Size4, CrossFontStyle.Regular);

			private const int HORIZONTAL_PADDING = 16;
			private const int PADDING = 8;

			private string _emailAddress;

			public string EmailAddress
			{
				get { return _emailAddress; }
				set
				{
					_emailAddress = value;
					InvalidateDrawing();
				}
			}

			public override Color BackgroundColor { get; }

			/// <summary>
			/// The height is the text height plus 8 above and below, and the width is the full
			/// given width. Draw computes its own text rectangle from the canvas size, so it does
			/// not depend on state left by Measure.
			/// </summary>
			public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
			{
				CrossSize textSize = measuringCanvas.MeasureText(EmailAddress, Font);
				return new CrossSize(
					sizeSpec.WidthSpec.Dimension,
					textSize.Height + PADDING * 2);
			}
			
			public override void Draw(ICrossCanvas canvas)
			{
				CrossRect textRect = new CrossRect(
				CrossPoint.Origin.Offset(HORIZONTAL_PADDING,  PADDING),
					canvas.Size.Shrink(HORIZONTAL_PADDING * 2, PADDING * 2));
				
				canvas.DrawText(EmailAddress, textRect, Font, Colors.ListWidgetItemMainText);
			}
			
			public void CreateBindings(IRendererBindingFactory bindingFactory)
			{
				IRendererBindingSet<EmailInputResultItemRenderer, EmailInputResultItemViewModel> bindingSet 
					= bindingFactory.CreateBindingSet<EmailInputResultItemRenderer, EmailInputResultItemViewModel>();

				bindingSet.Bind(renderer => renderer.EmailAddress, viewModel => viewModel.EmailAddress);

				bindingSet.Apply();
			}
		}

		internal class EmailInputResultItemViewModel : BaseViewModel
		{
			public string EmailAddress { get; }

			public EmailInputResultItemViewModel(string emailAddress)
			{
				EmailAddress = emailAddress;
			}
		}

		private class ExternalPermissionListRenderer : IListRenderer
		{
			public Color BackgroundColor { get; }
			public double? EstimatedItemHeight { get; }

			public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
			{
				return new ExternalPermissionItemRenderer();
			}
		}

		/// <summary>
		/// Row that shows an address with a delete icon at the right; a tap inside the icon area
		/// runs RemoveCommand.
		/// </summary>
		private class ExternalPermissionItemRenderer : ViewRendererBase, IInteractiveRenderer, IBindableRenderer
		{
			private static readonly CrossFont Font = CrossFont.Create(CrossFontSize.Size4, CrossFontStyle.Regular);
			private readonly ICrossImage _deleteIcon = new CrossImage("permission_delete");

			private const int HORIZONTAL_PADDING = 16;
			private const int PADDING = 8;

			private CrossRect _textRect;
			private CrossRect _iconRect;

			private string _emailAddress;

			public string EmailAddress
			{
				get { return _emailAddress; }
				set
				{
					_emailAddress = value;
					InvalidateDrawing();
				}
			}

			public ICommand RemoveCommand { get; set; }

			public override Color BackgroundColor { get; }

			/// <summary>
			/// The row height is at least the minimum touch size, so the icon stays tappable.
			/// Example with width 360 and a touch size of 44: the text starts at x 16 with width
			/// 284 and ends at 300, and the icon area starts 8 further at 308 and is 44 wide.
			/// </summary>
			public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
			{
				var size = measuringCanvas.MeasureText(EmailAddress, Font);
				var rowHeight = Math.Max(Dimensions.MinimumTouchAreaSize, size.Height);

				_textRect = new CrossRect(
					CrossPoint.Origin.Offset(HORIZONTAL_PADDING, 0),
					new CrossSize(sizeSpec.WidthSpec.Dimension - HORIZONTAL_PADDING * 2 - Dimensions.MinimumTouchAreaSize, rowHeight));

				_iconRect = new CrossRect(
					_textRect.TopRight.Offset(PADDING, 0),
					new CrossSize(Dimensions.MinimumTouchAreaSize, rowHeight));

				return new CrossSize(sizeSpec.WidthSpec.Dimension, rowHeight);
			}
			
			public override void Draw(ICrossCanvas canvas)
			{
				canvas.DrawText(EmailAddress, _textRect, Font, Colors.ListWidgetItemMainText);
				// The icon is drawn inside its area shrunk by 12, while OnTapped tests against the
				// whole area.
				canvas.DrawImage(_deleteIcon, _iconRect.Shrink(12));
			}
			
			public void OnTapped(CrossPoint location)
			{
				if (_iconRect.Contains(location))
				{
					RemoveCommand?.Execute(null);
				}
			}

			public void CreateBindings(IRendererBindingFactory bindingFactory)
			{
				IRendererBindingSet<ExternalPermissionItemRenderer, ExternalPermissionItemViewModel> bindingSet 
					= bindingFactory.CreateBindingSet<ExternalPermissionItemRenderer, ExternalPermissionItemViewModel>();

				bindingSet.Bind(renderer => renderer.EmailAddress, viewModel => viewModel.EmailAddress);
				bindingSet.Bind(renderer => renderer.RemoveCommand, viewModel => viewModel.RemoveCommand);

				bindingSet.Apply();
			}
		}

		internal class ExternalPermissionItemViewModel : BaseViewModel
		{
			private readonly Action<string> _removeItemAction;

			public string EmailAddress { get; }

			/// <summary>
			/// Each read wraps RemoveItem in a new SimpleCommand, which passes this row's address
			/// to the callback given at construction, the page's RemoveItem.
			/// </summary>
			public ICommand RemoveCommand => new SimpleCommand(RemoveItem);

			public ExternalPermissionItemViewModel(string emailAddress, Action<string> removeItemAction)
			{
				_removeItemAction = removeItemAction;
				EmailAddress = emailAddress;
			}

			private void RemoveItem()
			{
				_removeItemAction(EmailAddress);
			}
		}

		/// <summary>
		/// Stacks the container's children: a 16-unit gap, the visible search box, another gap,
		/// then the message and the three lists all starting at the same top. The lists fill the
		/// rest of the height, and the message is drawn over them rather than pushing them down.
		/// </summary>
		private class ExternalPermissionEditorLayouter : LayouterBase
		{
			private const double SPACE = 16;

			public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize)
			{
				// Without an exact width and height the container reports an empty size, because
				// the lists are sized to the remaining height.
				if (sizeSpec.WidthSpec.Unspecified || sizeSpec.HeightSpec.Unspecified)
				{
					return CrossSize.Empty;
				}

				// Example: a height of 600 with a 40-high search box gives usedHeight 16 + 16 + 40
				// = 72, so each list gets a height of 528.
				double usedHeight = SPACE;

				double width = sizeSpec.WidthSpec.Dimension;
				double height = sizeSpec.HeightSpec.Dimension;

				// Only a visible search box takes space, whereas the message is looked up among
				// all children whether visible or not.
				ICrossView searchBoxControl = GetVisibleChildren().FirstOrDefault(childView => childView.PlatformViewIs<ICrossSearchBoxControl>());
				if (searchBoxControl != null)
				{
					CrossSize searchBoxSize = searchBoxControl.Measure(
						new CrossSizeSpec(
							CrossDimensionSpec.CreateExact(Math.Max(0, width - SPACE * 2)),
							CrossDimensionSpec.CreateUnspecified()));

					if (searchBoxSize.Height > 0)
					{
						usedHeight += SPACE + searchBoxSize.Height;
					}
				}

				// The message is measured at the padded width only so that Layout has a size for
				// it; its height is not added to usedHeight.
				ICrossView messageControl = Children.FirstOrDefault(childView => childView.PlatformViewIs<ICrossMessageControl>());
				if (messageControl != null)
				{
					messageControl.Measure(
						new CrossSizeSpec(
							CrossDimensionSpec.CreateExact(Math.Max(0, width - SPACE * 2)),
							CrossDimensionSpec.CreateUnspecified()));
				}

				foreach (ICrossView childView in
					Children.Where(childView =>
						!childView.PlatformViewIs<ICrossSearchBoxControl>() &&
						!childView.PlatformViewIs<ICrossMessageControl>()))
				{
					childView.Measure(
						new CrossSizeSpec(
							CrossDimensionSpec.CreateExact(width),
							CrossDimensionSpec.CreateExact(Math.Max(0, height - usedHeight))));
				}

				return new CrossSize(width, height);
			}

			/// <summary>
			/// Repeats the arithmetic from Measure using the sizes Measure stored, so Measure must
			/// run first.
			/// </summary>
			public override void Layout(CrossRect rect)
			{
				double usedHeight = SPACE;

				ICrossView searchBoxControl = GetVisibleChildren().FirstOrDefault(childView => childView.PlatformViewIs<ICrossSearchBoxControl>());
				if (searchBoxControl != null)
				{
					searchBoxControl.Layout(new CrossRect(SPACE, usedHeight, rect.Width - SPACE * 2, searchBoxControl.Size.Height));
					usedHeight += SPACE + searchBoxControl.Size.Height;
				}

				ICrossView messageControl = Children.FirstOrDefault(childView => childView.PlatformViewIs<ICrossMessageControl>());
				if (messageControl != null)
				{
					messageControl.Layout(new CrossRect(SPACE, usedHeight, rect.Width - SPACE * 2, messageControl.Size.Height));
				}

				foreach (ICrossView childView in
					Children.Where(childView =>
						!childView.PlatformViewIs<ICrossSearchBoxControl>() &&
						!childView.PlatformViewIs<ICrossMessageControl>()))
				{
					// Each list spans from usedHeight to the bottom, using the width it was
					// measured with.
					childView.Layout(new CrossRect(0, usedHeight, childView.Size.Width, rect.Height - usedHeight));
				}
			}
		}

		#endregion
	}
}
