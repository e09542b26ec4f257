/*
 * Builds the internal-owner tab of the external permission editor: a search box, a hidden message
 * line and a checkbox list of the available internal owners. The list is built once from the
 * editor data, with owners that are already chosen ticked and rows sorted by display name ignoring
 * case. Typing filters the rows by display name, and a no-results message appears when nothing
 * matches. Tapping a row toggles it and adds or removes that owner in the shared editor data.
 * Unload detaches the commands and drops the controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.List;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Editor.Tabs
{
	public class ExternalPermissionsEditorInternalTab : IExternalPermissionEditorTab
	{
		private static readonly ICrossImage UserIconImage = CrossImage.FromResource("permissionowner_user");
		private static readonly ICrossImage ResourceIconImage = CrossImage.FromResource("permissionowner_resource");
		
		private readonly ICrossControlFactory _crossControlFactory;
		private readonly ExternalPermissionsEditorData _editorData;

		private ICrossSearchBoxControl _searchBox;
		private ICrossRenderableListControl<ExternalPermissionEditorInternalItemViewModel> _listControl;
		private ICrossMessageControl _messageControl;

		/// <summary>
		/// Last search term; it stays null until the first search, and UpdateContent treats null
		/// like a blank term and shows every item.
		/// </summary>
		private string _currentInput;
		/// <summary>
		/// Filled on the first UpdateContent and never rebuilt, so checks toggled on items survive
		/// later filtering.
		/// </summary>
		private List<ExternalPermissionEditorInternalItemViewModel> _allItems;

		public string Title => Strings.PermissionExternalEditorInternalTabTitle;

		public ExternalPermissionsEditorInternalTab(ICrossControlFactory crossControlFactory,
			ExternalPermissionsEditorData editorData)
		{
			_crossControlFactory = crossControlFactory;

			_editorData = editorData;
		}

		/// <summary>
		/// The method is an iterator, so controls are created only as the caller enumerates.
		/// UpdateContent runs only when a fourth item is requested, as a foreach does at its end.
		/// It must come after the three Create calls because it writes to the list and message
		/// fields they set.
		/// </summary>
		public IEnumerable<ICrossControl> CreateControls()
		{
			yield return CreateSearchBox();
			yield return CreateMessage();
			yield return CreateList();

			UpdateContent();
		}

		private ICrossSearchBoxControl CreateSearchBox()
		{
			_searchBox = _crossControlFactory.CreateSearchBox();
			_searchBox.SearchAsYouType = true;
			_searchBox.SearchIconVisible = true;
			_searchBox.Placeholder = Strings.SearchPlaceholder;
			_searchBox.ExecuteSearchCommand = new SimpleCommand<string>(OnSearchTermChanged);

			return _searchBox;
		}

		private ICrossMessageControl CreateMessage()
		{
			_messageControl = _crossControlFactory.CreateMessage();
			_messageControl.BackgroundColor = Color.Transparent;
			_messageControl.Visible = false;

			return _messageControl;
		}

		private ICrossRenderableListControl<ExternalPermissionEditorInternalItemViewModel> CreateList()
		{
			_listControl = _crossControlFactory.CreateRenderableList<ExternalPermissionEditorInternalItemViewModel>();
			_listControl.ItemSelectedCommand = new SimpleCommand<ExternalPermissionEditorInternalItemViewModel>(OnItemSelected);
			_listControl.ListRenderer = new ExternalPermissionEditorInternalListRenderer();

			return _listControl;
		}

		private void OnSearchTermChanged(string searchTerm)
		{
			_currentInput = searchTerm;
			UpdateContent();
		}

		/// <summary>
		/// Picks what the list shows. A null, empty or whitespace term shows all items, a term with
		/// matches shows just those, and a term matching no display name shows an empty list plus
		/// the no-results message.
		/// </summary>
		private void UpdateContent()
		{
			if(_allItems == null)
			{
				_allItems = CreateItems();
			}

			if(string.IsNullOrWhiteSpace(_currentInput))
			{
				UpdateContent(_allItems);
				return;
			}

			// ToList runs the lazy filter once, so Any and the list control see the same items.
			var items = GetFilteredItems().ToList();
			if(items.Any())
			{
				UpdateContent(items);
				return;
			}

			UpdateContent(items, Strings.SearchNoResults);
		}

		private List<ExternalPermissionEditorInternalItemViewModel> CreateItems()
		{
			// Owners already in the editor data, keyed by Gguid, so an available owner starts
			// ticked when its identifier is already chosen, regardless of object identity.
			var selectedOwnerGuids = new HashSet<GUID>(_editorData.GetInternalOwners().Select(owner => owner.Gguid));
			// Sorting uses the current culture ignoring case, so for example "bob" lands between
			// "Alice" and "Carol".
			return _editorData.AvailableInternalOwners.Select(owner => CreateItem(owner, selectedOwnerGuids.Contains(owner.Gguid))).OrderBy(
				owner => owner.DisplayName, StringComparer.CurrentCultureIgnoreCase).ToList();
		}

		private ExternalPermissionEditorInternalItemViewModel CreateItem(DorvaLin.Core.Framework.Data.Permission.Owner.ICorePermissionOwner owner, bool selected)
		{
			// Resource owners get the resource icon and every other owner type gets the user icon.
			var icon = owner.Type == Framework.Data.Permission.Owner.CorePermissionOwnerType.Resource ? ResourceIconImage : UserIconImage;
			return new ExternalPermissionEditorInternalItemViewModel(owner, icon, selected);
		}

		private IEnumerable<ExternalPermissionEditorInternalItemViewModel> GetFilteredItems()
		{
			var matcher = new SearchTermMatcher(_currentInput);
			foreach(var item in _allItems)
			{
				if(matcher.DoesMatchSearchTerm(item.DisplayName))
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// The message control is shown only for non-empty text; a null message clears and hides
		/// it.
		/// </summary>
		private void UpdateContent(IReadOnlyList<ExternalPermissionEditorInternalItemViewModel> items,
			string message = null)
		{
			_listControl.Items = items;
			_messageControl.Message = message ?? string.Empty;
			_messageControl.Visible = !string.IsNullOrEmpty(message);
		}

		/// <summary>
		/// Updates the editor data first, then flips Selected, which raises a property change so
		/// the bound renderer redraws its check box.
		/// </summary>
		private void OnItemSelected(ExternalPermissionEditorInternalItemViewModel itemViewModel)
		{
			if(itemViewModel.Selected)
			{
				_editorData.Remove(itemViewModel.InternalOwner);
				itemViewModel.Selected = false;
			}
			else
			{
				_editorData.Add(itemViewModel.InternalOwner);
				itemViewModel.Selected = true;
			}
		}

		/// <summary>
		/// Clearing the commands stops the controls from calling back into this tab after unload.
		/// The null checks let Unload run before CreateControls or run twice.
		/// </summary>
		public void Unload()
		{
			if(_searchBox != null)
			{
				_searchBox.ExecuteSearchCommand = null;
				_searchBox = null;
			}

			_messageControl = null;

			if(_listControl != null)
			{
				_listControl.ItemSelectedCommand = null;
				_listControl = null;
			}
		}

		internal class ExternalPermissionEditorInternalItemViewModel : BaseViewModel
		{
			private bool _selected;

			public DorvaLin.Core.Framework.Data.Permission.Owner.ICorePermissionOwner InternalOwner { get; }

			/// <summary>
			/// Falls back to the e-mail address when the display name is null or empty; this value
			/// drives both sorting and searching.
			/// </summary>
			public string DisplayName => string.IsNullOrEmpty(InternalOwner.DisplayName) ? InternalOwner.EmailAddress : InternalOwner.DisplayName;

			public ICrossImage Icon { get; }

			public bool Selected
			{
				get { return _selected; }
				set
				{
					_selected = value;
					OnPropertyChanged(nameof(Selected));
				}
			}

			public ExternalPermissionEditorInternalItemViewModel(
				DorvaLin.Core.Framework.Data.Permission.Owner.ICorePermissionOwner internalOwner, ICrossImage icon, bool selected)
			{
				InternalOwner = internalOwner;
				Icon = icon;
				Selected = selected;
			}
		}

		/// <summary>
		/// Every row gets the same renderer type, and the estimated height equals the fixed row
		/// height.
		/// </summary>
		private class ExternalPermissionEditorInternalListRenderer : IListRenderer
		{
			public Color BackgroundColor => Colors.ListWidgetBackground;

			public double? EstimatedItemHeight => ExternalPermissionEditorInternalListItemRenderer.ItemHeight;

			public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
			{
				return new ExternalPermissionEditorInternalListItemRenderer();
			}
		}

		private class ExternalPermissionEditorInternalListItemRenderer : ViewRendererBase, IBindableRenderer
		{
			public const double ItemHeight = 48.0;

			private static readonly CrossFont MainFont = CrossFont.Create(CrossFontSize.Normal);
			/// <summary>
			/// The 8 top offset centres the 32-unit icon in the 48-unit row: (48 - 32) / 2 = 8.
			/// </summary>
			private static readonly CrossRect IconRect = new CrossRect(16, 8, ICON_SIZE, ICON_SIZE);

			private const double ICON_SIZE = 32.0;
			private const double CHECK_SIZE = 32.0;

			private const double ICON_TITLE_SPACE = 8.0;
			private const double PADDING = 16.0;

			private static readonly ICrossImage SelectedIconImage = CrossImage.FromResource("control_checkbox_checked");
			private static readonly ICrossImage UnselectedIconImage = CrossImage.FromResource("control_checkbox_unchecked");

			private string _displayName;
			private ICrossImage _icon;
			private bool _selected;

			public override Color BackgroundColor => Color.Transparent;

			public string DisplayName
			{
				get { return _displayName; }
				set
				{
					_displayName = value;
					InvalidateDrawing();
				}
			}

			public ICrossImage Icon
			{
				get { return _icon; }
				set
				{
					_icon = value;
					InvalidateDrawing();
				}
			}

			public bool Selected
			{
				get { return _selected; }
				set
				{
					_selected = value;
					InvalidateDrawing();
				}
			}

			/// <summary>
			/// Each renderer setter invalidates drawing, so any change in the bound view model,
			/// such as a toggled Selected, redraws the row.
			/// </summary>
			public void CreateBindings(IRendererBindingFactory bindingFactory)
			{
				var bindingSet =
					bindingFactory
						.CreateBindingSet<ExternalPermissionEditorInternalListItemRenderer, ExternalPermissionEditorInternalItemViewModel
						>();

				bindingSet.Bind(renderer => renderer.DisplayName, viewModel => viewModel.DisplayName);
				bindingSet.Bind(renderer => renderer.Icon, viewModel => viewModel.Icon);
				bindingSet.Bind(renderer => renderer.Selected, viewModel => viewModel.Selected);

				bindingSet.Apply();
			}

			public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
			{
				// Without a width constraint the row reports an empty size; otherwise it takes the
				// full offered width and the fixed 48 height.
				if(sizeSpec.WidthSpec.Unspecified)
				{
					return CrossSize.Empty;
				}

				return new CrossSize(sizeSpec.WidthSpec.Dimension, ItemHeight);
			}

			/// <summary>
			/// The owner's icon at IconRect, the check box (ticked when selected) at the right edge inside
			/// PADDING, and the display name between them, vertically centred and ellipsized.
			/// </summary>
			public override void Draw(ICrossCanvas canvas)
			{
				var width = canvas.Size.Width;

				if (Icon != null)
				{
					canvas.DrawImage(Icon, IconRect);
				}

				// The check box sits PADDING from the right edge and is centred vertically at y =
				// 8. On a 360-wide row it spans x 312 to 344.
				var checkRect = new CrossRect(width - PADDING - CHECK_SIZE, (ItemHeight - CHECK_SIZE) / 2, CHECK_SIZE, CHECK_SIZE);
				canvas.DrawImage(Selected ? SelectedIconImage : UnselectedIconImage, checkRect);

				var textLeft = IconRect.Right + ICON_TITLE_SPACE;
				// Text starts 8 after the icon (16 + 32 + 8 = 56) and stops 8 before the check
				// box, so a 360-wide row gives it 312 - 8 - 56 = 248. Math.Max keeps the width
				// from going negative on very narrow rows.
				var textRect = new CrossRect(textLeft, 0, Math.Max(0, checkRect.Left - ICON_TITLE_SPACE - textLeft), ItemHeight);
				canvas.DrawText(DisplayName ?? string.Empty, textRect, MainFont, Colors.ListWidgetItemMainText,
					CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Middle, CrossTextOptions.Ellipsize);
			}
		}
	}
}
