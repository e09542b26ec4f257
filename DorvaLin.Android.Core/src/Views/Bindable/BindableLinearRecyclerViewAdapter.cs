/*
 * Adapts the bindable recycler adapter to a single item-view type. Item views come from a supplied
 * factory delegate, and their bindings come from a supplied action. On top of the base selection
 * check it adds a set of selected item indices. The set is created on first use, and every change
 * to it redraws all items through NotifyDataSetChanged.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using DorvaLin.Android.Core.Views.Custom;

#endregion

namespace DorvaLin.Android.Core.Views.Bindable;

/// <summary>
/// A <see cref="BindableRecyclerViewAdapter"/> with <see cref="ISelectableAdapter"/> functionality
/// built in.
/// </summary>
/// <typeparam name="TItemView">The type of item view that will be inflated within the recycler.</typeparam>
public class BindableLinearRecyclerViewAdapter<TItemView>
	: BindableRecyclerViewAdapter<TItemView>, ISelectableAdapter
	where TItemView : View
{
	public BindableLinearRecyclerViewAdapter(
		Func<TItemView> itemViewFactory,
		Action<TItemView> createViewBindingsAction)
	{
		_itemViewFactory = itemViewFactory;
		_createViewBindingsAction = createViewBindingsAction;
	}

	protected override TItemView CreateItemView(ViewGroup parent, int viewType)
	{
		return _itemViewFactory();
	}

	protected override void CreateItemBindings(TItemView itemView, int viewType)
	{
		_createViewBindingsAction(itemView);
	}

	/// <summary>
	/// Replaces any earlier selection with this one index, so SetSelection(1) then SetSelection(3)
	/// leaves only 3 selected.
	/// </summary>
	public void SetSelection(int itemIndex)
	{
		if (_selections == null)
		{
			_selections = new HashSet<int>();
		}
		else
		{
			_selections.Clear();
		}

		_selections.Add(itemIndex);
		NotifyDataSetChanged();
	}

	public void SetSelections(IEnumerable<int> itemIndices)
	{
		if (_selections == null)
		{
			_selections = new HashSet<int>();
		}
		else
		{
			_selections.Clear();
		}

		foreach (var itemIndex in itemIndices)
		{
			_selections.Add(itemIndex);
		}
		NotifyDataSetChanged();
	}

	public void ClearSelections()
	{
		// Skips the redraw when nothing is selected, so clearing an empty or never-created set
		// costs no rebind.
		if (_selections == null || !_selections.Any())
		{
			return;
		}
		_selections.Clear();
		NotifyDataSetChanged();
	}

	protected override bool IsItemSelected(int index)
	{
		// An item counts as selected if either the base adapter or this set says so; clearing this
		// set leaves the base's own answer as it is.
		return base.IsItemSelected(index) || (_selections != null && _selections.Contains(index));
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			_itemViewFactory = null;
			_createViewBindingsAction = null;
		}
		base.Dispose(disposing);
	}

	private ISet<int> _selections;
	private Func<TItemView> _itemViewFactory;
	private Action<TItemView> _createViewBindingsAction;
}
