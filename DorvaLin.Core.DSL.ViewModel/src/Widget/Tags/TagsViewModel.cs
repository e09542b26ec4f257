/*
 * Shows the tags of a form context's primary data object as one sorted group, and in edit mode
 * lets the user pick user tags through a selector popup. ApplyContext stores the data object,
 * loads its tags and subscribes to the object's Changed event so that UpdateTagsAsync runs again;
 * OnUnload removes that subscription. Read mode fetches a collection that may be filtered by the
 * definition's TagSource, and tapping a tag opens its details. Edit mode reads a cached user tag
 * editor, and the popup's OK button replaces that editor's tags. Visibility is a condition
 * registered in Initialize and re-evaluated on the main thread after each load, so Initialize must
 * run before any load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Tags
{
	public partial class TagsViewModel
		: WidgetViewModel<ITagSelectorWidgetDefinition>, ITagViewerViewModel
	{
		/// <summary>
		/// Sort order used by CreateTags through its single shared Instance.
		/// </summary>
		private class TagViewModelComparer
			: IComparer<TagViewModel>
		{
			public static TagViewModelComparer Instance { get; } = new TagViewModelComparer();

			/// <summary>
			/// A null tag sorts before any tag. Otherwise tags compare by type rank, then by Source
			/// (ordinal, ignoring case), then by Title (current culture, ignoring case). Example: a
			/// User tag with Source "a" against a ThirdParty tag with Source "z" gives ranks 1 and
			/// 0, so the ThirdParty tag comes first even though its source sorts later.
			/// </summary>
			public int Compare(TagViewModel left, TagViewModel right)
			{
				// Third-party tags sort first, then User, then Aia, and any other type last,
				// whatever the enum's own numeric order.
				int GetTypeOrder(CoreTagType tagType)
				{
					switch (tagType)
					{
						case CoreTagType.User:
							return 1;
						case CoreTagType.Aia:
							return 2;
						case CoreTagType.ThirdParty:
							return 0;
						default:
							return 3;
					}
				}

				if (left is null && right is null)
					return 0;
				if (left is null)
					return -1;
				if (right is null)
					return 1;

				var result = GetTypeOrder(left.Type).CompareTo(GetTypeOrder(right.Type));
				if (result != 0)
					return result;

				result = StringComparer.OrdinalIgnoreCase.Compare(left.Source, right.Source);
				if (result != 0)
					return result;

				result = StringComparer.CurrentCultureIgnoreCase.Compare(left.Title, right.Title);
				return result;
			}
		}

		private readonly IMainThreadDispatcher _mainThreadDispatcher;
		private readonly ISystemServices _systemServices;
		private readonly IDelayedExecutorFactory _delayedExecutorFactory;
		private readonly IPopupViewModelFactory _popupViewModelFactory;
		private readonly IDeviceInfoProvider _deviceInfoProvider;
		private readonly IWindowManager _windowManager;
		private readonly ICustomPopupFactory _customPopupFactory;
		private readonly IImageProviders _imageProviders;

		/// <summary>
		/// Registered in Initialize; UpdateTagsAsync calls Reevaluate on it, so it must exist
		/// before the first load.
		/// </summary>
		private IConditionToken _visibilityConditionToken;
		private ICoreDataObject _coreDataObject;
		/// <summary>
		/// Only assigned in read mode. IsVisible checks it for at least one tag.
		/// </summary>
		private ICoreTagCollection _readTagCollection;

		/// <summary>
		/// Created lazily in edit mode and kept across reloads. It is cleared when creating it
		/// fails or when tags are unavailable. ShowSelector does nothing while it is null.
		/// </summary>
		private ICoreUserTagEditor _userTagEditor;

		/// <summary>
		/// Holds at most one group, because UpdateTagsAsync assigns either a single group or none.
		/// </summary>
		private IReadOnlyList<IReadOnlyList<TagViewModel>> _tagGroups;
		public string Caption => Definition?.Caption ?? string.Empty;

		public IReadOnlyList<IReadOnlyList<TagViewModel>> TagGroups
		{
			// Returns an empty list instead of null, so bindings and ShowAllTagsInPopup can
			// enumerate it safely.
			get => _tagGroups ?? Array.Empty<IReadOnlyList<TagViewModel>>();
			private set
			{
				_tagGroups = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Tapping a tag works only in read mode; otherwise the binding gets no command.
		/// </summary>
		public ICommand<TagViewModel> OnTagTappedCommand => Mode != FormState.Read ? null : new SimpleCommand<TagViewModel>(ShowTagDetails);
		public bool DisplayAllTagsActionVisible => Mode == FormState.Read;
		public ICommand DisplayAllTagsActionCommand => new SimpleCommand(ShowAllTagsInPopup);
		public ICrossImage DisplayAllTagsActionIcon { get; } = CrossImage.FromResource("command_expand");
		public ICommand<TagViewModel> OnTagRemovedCommand => null; // Tags removal is handled in separate editable selector
		public bool LimitDisplayedTags => Mode == FormState.Read;

		public ICommand ShowSelectorCommand => new SimpleCommand(ShowSelector);

		public TagsViewModel(
			IMainThreadDispatcher mainThreadDispatcher,
			ISystemServices systemServices,
			IDelayedExecutorFactory delayedExecutorFactory,
			IPopupViewModelFactory popupViewModelFactory,
			IDeviceInfoProvider deviceInfoProvider,
			IWindowManager windowManager,
			ICustomPopupFactory customPopupFactory,
			IImageProviders imageProviders)
		{
			_mainThreadDispatcher = mainThreadDispatcher;
			_systemServices = systemServices;
			_delayedExecutorFactory = delayedExecutorFactory;
			_popupViewModelFactory = popupViewModelFactory;
			_deviceInfoProvider = deviceInfoProvider;
			_windowManager = windowManager;
			_customPopupFactory = customPopupFactory;
			_imageProviders = imageProviders;
		}

		public override void Initialize()
		{
			base.Initialize();

			_visibilityConditionToken = VisibilityAggregator.AddConditionFunc(IsVisible, false);
		}

		private bool IsVisible()
		{
			// && binds tighter than ||. The widget is visible when the read collection holds at
			// least one tag, or whenever an editor exists, even an empty one.
			return _readTagCollection != null && _readTagCollection.Tags.Any() || _userTagEditor != null;
		}

		public override async Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context).ConfigureAwait(false);

			// Without a primary item that carries a data object, nothing is loaded and nothing is
			// subscribed.
			if (context.TryGetPrimary(out IContextItemWithDataObject contextItemWithDataObject))
			{
				_coreDataObject = contextItemWithDataObject.DataObject;
				await UpdateTagsAsync().ConfigureAwait(false);

				// Subscribes under the same condition that OnUnload checks before unsubscribing.
				if (!(_coreDataObject is null) && _coreDataObject.Tags.Available)
					_coreDataObject.Tags.Changed += OnTagsChanged;
			}
		}

		private void OnTagsChanged(object sender, EventArgs eventArgs)
		{
			// Fire-and-forget: the event handler returns before the reload finishes.
			UpdateTagsAsync().Forget();
		}

		private async Task UpdateTagsAsync()
		{
			// Clearing both sources makes IsVisible false at its next evaluation. TagGroups keeps
			// its previous value.
			if (_coreDataObject is null || !_coreDataObject.Tags.Available)
			{
				_readTagCollection = null;
				_userTagEditor = null;
				return;
			}

			var tags = await GetTagsAsync().ConfigureAwait(false);

			// TagGroups raises PropertyChanged, so the assignment and the visibility re-evaluation
			// are moved to the main thread.
			_mainThreadDispatcher.Invoke(() =>
			{
				// An empty result gives no groups rather than one empty group, so
				// ShowAllTagsInPopup returns early.
				TagGroups = tags.Any() ? new IReadOnlyList<TagViewModel>[] { tags } : Array.Empty<IReadOnlyList<TagViewModel>>();
				_visibilityConditionToken.Reevaluate();
			});
		}

		private async Task<IReadOnlyList<TagViewModel>> GetTagsAsync()
		{
			switch (Mode)
			{
				case FormState.Read:
				{
					var tagFilter = GetTagFilter();

					var coreTags = await GetReadModeTagsAsync(tagFilter.type, tagFilter.source).ConfigureAwait(false);

					// Example: TagSource "TAG_SOURCE_USER" yields type User, so only User tags are
					// kept. A source-only filter keeps all three known types.
					var tagsTypeToCreateGroups = tagFilter.type.HasValue
												? new[] { tagFilter.type.Value }
												: new[] { CoreTagType.ThirdParty, CoreTagType.User, CoreTagType.Aia };

					return CreateTags(coreTags, tagsTypeToCreateGroups);
				}

				case FormState.Edit:
				{
					var coreTags = await GetEditableUserTagsAsync().ConfigureAwait(false);
					// Edit mode shows only User tags, even if the editor returns other types.
					return CreateTags(coreTags, CoreTagType.User);
				}

				default:
					return Array.Empty<TagViewModel>();
			}
		}

		/// <summary>
		/// Maps TagSource to a filter. Null or empty means no filter, the user constant becomes a
		/// type filter, and any other string is used as a source name.
		/// </summary>
		private (CoreTagType? type, string source) GetTagFilter()
		{
			var tagSource = Definition?.TagSource;
			if (string.IsNullOrEmpty(tagSource))
				return (null, null);

			switch (tagSource)
			{
				case "TAG_SOURCE_USER":
					return (CoreTagType.User, null);
				default:
					return (null, tagSource);
			}
		}

		private async Task<IEnumerable<ICoreTag>> GetReadModeTagsAsync(CoreTagType? type, string source)
		{
			// The result is stored in a field so that IsVisible can see it; an unfiltered request
			// uses GetAllAsync.
			_readTagCollection = (type is null && string.IsNullOrEmpty(source))
				? await _coreDataObject.Tags.GetAllAsync().ConfigureAwait(false)
				: await _coreDataObject.Tags.GetFilteredAsync(type, source).ConfigureAwait(false);

			return _readTagCollection.Tags;
		}

		private async Task<IEnumerable<ICoreTag>> GetEditableUserTagsAsync()
		{
			// For a non-editable object this returns no tags and leaves any existing editor in
			// place.
			if (!_coreDataObject.Tags.Editable)
				return Enumerable.Empty<ICoreTag>();

			try
			{
				if (_userTagEditor is null)
				{
					var tagEditor = await _coreDataObject.Tags.GetUserTagEditorAsync().ConfigureAwait(false);
					_userTagEditor = tagEditor;
				}
				
				return _userTagEditor.Tags;
			}
			catch (Exception)
			{
				// Dropping the editor lets the next reload try again, and keeps ShowSelector
				// disabled until then.
				_userTagEditor = null;
				return Enumerable.Empty<ICoreTag>();
			}
		}

		private IReadOnlyList<TagViewModel> CreateTags(IEnumerable<ICoreTag> coreTags, params CoreTagType[] tagTypesToCreateGroups)
		{
			// Tags whose type is not in the requested set are dropped before view models are
			// built. ToArray runs the query once, so the sort is not repeated on each enumeration.
			return (coreTags ?? Enumerable.Empty<ICoreTag>())
				.Where(coreTag => tagTypesToCreateGroups.Contains(coreTag.Type))
				.Select(coreTag => new TagViewModel(_systemServices, _imageProviders, coreTag))
				.OrderBy(
					tagViewModel => tagViewModel,
					TagViewModelComparer.Instance)
				.ToArray();
		}

		private void ShowSelector()
		{
			// Works on a local copy, so a reload that clears the field cannot affect the popup's
			// callbacks.
			var userTagEditor = _userTagEditor;
			if (userTagEditor is null)
				return;

			// Smart tags need a server connection; without one the user gets a hint dialog and no
			// selector.
			if (_coreDataObject.Tags.IsSmart && !_deviceInfoProvider.ConnectionToTheServerAvailable)
			{
				_windowManager.ShowDialog(Strings.DialogHintTitle, Strings.ErrorMessageRequireInternetConnection);
				return;
			}

			// The selector calls this to get every known tag title from the captured editor.
			async Task<IReadOnlyCollection<string>> GetAllTagNamesAsync()
			{
				var tags = await userTagEditor.GetAllTagsAsync().ConfigureAwait(false);
				return tags.Select(tag => tag.Title).ToArray();
			}

			// The editor's current tag titles are passed in as the initial selection.
			var selectorViewModel = new TagSelectorViewModel(
				_delayedExecutorFactory,
				_mainThreadDispatcher,
				_coreDataObject.Tags.IsSmart,
				GetAllTagNamesAsync,
				userTagEditor.Tags.Select(tag => tag.Title));

			var popup = _popupViewModelFactory.CreateFromWidget(
				selectorViewModel,
				new BaseWidgetDefinition(),
				Caption,
				new DialogPopupButton[]
				{
					new DialogPopupActionButton(
						Strings.DialogOkButtonText,
						DialogPopupButtonType.Positive,
						() => userTagEditor.Replace(selectorViewModel.SelectedTags),
						PopupClosingStrategy.CloseAfterAction),
					new DialogPopupCloseButton()
				});

			_windowManager.ShowPopup(popup);
		}

		private void ShowTagDetails(TagViewModel tagViewModel)
		{
			_customPopupFactory.CreateOverlayPopup(new TagDetailsFormContent(tagViewModel))
				.Show();
		}

		private void ShowAllTagsInPopup()
		{
			// Only the first, and in practice only, group is shown.
			var tags = TagGroups.FirstOrDefault();
			if (tags is null)
				return;

			var customForm = new TagGroupsFormContent(Caption, tags, ShowTagDetails);

			_customPopupFactory.CreateOverlayPopup(customForm)
				.Show();
		}

		public override void OnUnload()
		{
			// Unsubscribes before the reference is cleared, using the same condition as
			// ApplyContext.
			if (!(_coreDataObject is null) && _coreDataObject.Tags.Available)
				_coreDataObject.Tags.Changed -= OnTagsChanged;

			_coreDataObject = null;

			base.OnUnload();
		}
	}
}
