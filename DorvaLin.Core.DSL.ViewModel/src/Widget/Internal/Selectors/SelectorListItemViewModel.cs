/*
 * Defines the rows of a multi-toggle list and the list view model that tracks which rows are on.
 * Each row holds a caption, a payload object, a selected flag, an optional icon and description,
 * and optional left and right decorations. Running ItemSelectedCommand on a row flips that row's
 * flag, rebuilds the Selections array (raising a property change), then calls the optional
 * callback with the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Widget;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.Selectors
{
	public class SelectorListItemViewModel
	{
		private readonly RendererFactory _leftDecorationRendererFactory;

		private IRenderer _leftDecorationRenderer;

		public string Caption { get; }

		public object Object { get; }

		public bool Selected { get; set; }

		public ICrossImage Icon { get; }

		public string Description { get; }

		public IRenderer LeftDecorationRenderer
		{
			get
			{
				// Built on first read and cached. If the factory is null, or returns null, the
				// field stays null and the next read tries the factory again.
				return _leftDecorationRenderer 
						?? (_leftDecorationRenderer = _leftDecorationRendererFactory?.Invoke());
			}
		}

		public ICrossImage RightDecorationIcon { get; }

		public SelectorListItemViewModel
		(
			string caption,
			object itemObject,
			bool selected,
			ICrossImage icon = null,
			string description = null,
			RendererFactory leftDecorationRendererFactory = null,
			ICrossImage rightDecorationIcon = null
		)
		{
			// A null caption becomes empty so bindings never see null.
			Caption = caption ?? string.Empty;
			Object = itemObject;
			Selected = selected;
			Icon = icon;
			Description = description;
			_leftDecorationRendererFactory = leftDecorationRendererFactory;
			RightDecorationIcon = rightDecorationIcon;
		}
	}

	public class SelectorListViewModel : WidgetViewModel
	{
		private readonly Action<SelectorListItemViewModel> _selectedAction;

		private bool[] _selections;

		public List<SelectorListItemViewModel> Items { get; }

		public ICommand<SelectorListItemViewModel> ItemSelectedCommand
		{
			// Each read returns a new command object, but every one wraps the same handler.
			get { return new SimpleCommand<SelectorListItemViewModel>(OnItemSelected); }
		}

		public bool[] Selections
		{
			get { return _selections; }
			private set { _selections = value; OnPropertyChanged(); }
		}

		public bool IconsVisible { get; }

		public SelectorListViewModel(IEnumerable<SelectorListItemViewModel> items, Action<SelectorListItemViewModel> selectedAction = null)
		{
			_selectedAction = selectedAction;

			// Copies the passed sequence, so later changes to it do not reach Items.
			Items = new List<SelectorListItemViewModel>(items);
			UpdateSelections();

			// Computed once here, so the icon column only shows if some item had an icon at
			// construction.
			IconsVisible = Items.Any(item => item.Icon != null);
		}

		private void OnItemSelected(SelectorListItemViewModel itemViewModel)
		{
			itemViewModel.Selected = !itemViewModel.Selected;

			UpdateSelections();
			_selectedAction?.Invoke(itemViewModel);
		}

		private void UpdateSelections()
		{
			// A fresh array each time lets the setter raise its change notification; Selections[i]
			// mirrors Items[i].Selected.
			Selections = Items.Select(item => item.Selected).ToArray();
		}
	}
}
