#region

using System.Collections;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using AndroidX.RecyclerView.Widget;

#endregion

namespace DorvaLin.Android.Core.Views.Bindable;

/// <summary>
/// A <see cref="RecyclerView"/> with its <see cref="Adapter"/> controlled by MvvmCross bindings.
/// </summary>
public abstract class BindableRecyclerView : RecyclerView
{
	protected BindableRecyclerView(Context context) : base(context)
	{
		Setup();
	}

	protected BindableRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
	{
		Setup();
	}

	protected BindableRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
	{
		Setup();
	}

	protected abstract BindableRecyclerViewAdapter CreateAdapter();

	protected abstract LayoutManager CreateLayoutManager();

	private void Setup()
	{
		Adapter = CreateAdapter();
		var layoutManager = CreateLayoutManager();
		SetLayoutManager(layoutManager);
	}

	protected override void OnDetachedFromWindow()
	{
		/* Note:
		 * It is very important to dispose of our bindings at detachment time because,
		 * otherwise, our bindings may be attached when we leave this context & destroyed if our adapter is garbage collected.
		 * */
		var adapter = Adapter;
		adapter?.EnableDetachedItemDisposal();
		Adapter = null;
		adapter?.Dispose();

		base.OnDetachedFromWindow();
	}

	public new BindableRecyclerViewAdapter Adapter
	{
		get => GetAdapter() as BindableRecyclerViewAdapter;
		private set
		{
			var adapter = Adapter;
			if (adapter == value)
			{
				return;
			}
			// SwapAdapter is used only when replacing one adapter with another; it is called with
			// false, so existing views are not kept. Setting or clearing from null uses
			// SetAdapter.
			if (value != null && adapter != null)
			{
				SwapAdapter(value, false);
			}
			else
			{
				SetAdapter(value);
			}

			// The old adapter's items are cleared so it no longer holds the bound list.
			if (adapter != null)
			{
				adapter.ItemsSource = null;
			}
		}
	}

	[Cirrious.MvvmCross.Binding.Attributes.MvxSetToNullAfterBinding]
	public IList ItemsSource
	{
		get => Adapter?.ItemsSource;
		set
		{
			// Ignored when no adapter exists, for example after detachment, where the adapter was
			// set to null.
			if (Adapter != null)
			{
				Adapter.ItemsSource = value;
			}
		}
	}

	public ICommand ItemSelectedCommand
	{
		get => Adapter?.ItemSelectedCommand;
		set
		{
			if (Adapter != null)
			{
				Adapter.ItemSelectedCommand = value;
			}
		}
	}
}
