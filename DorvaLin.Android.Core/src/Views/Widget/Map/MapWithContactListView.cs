/*
 * Shows a map with a contacts list panel beside it that slides in and out horizontally.
 * SetChildren picks the map and list children by their view model types and inserts them into the
 * inflated layout. Bindings push ListWidth, ListVisible and ResizeCommand from the view model into
 * this view. Setting ListVisible posts work to the main looper, and only a real change plays a
 * translationX animation. When the list shows, the map narrows after the slide ends; when it
 * hides, the map widens as the slide starts and the container is set to Gone afterwards. Every
 * size change is sent back to the view model in points through ResizeCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.Animation;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Map;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Map
{
	[WidgetViewForAttribute(typeof(MapWithContactsListViewModel))]
	public sealed partial class MapWithContactListView: BindingOwnerRelativeLayout, IBindingOwnerWidgetView, IChildOwnerWidgetView
	{
		/// <summary>
		/// This main-looper handler defers layout requests, visibility changes and command
		/// execution onto the UI thread's queue.
		/// </summary>
		private Handler _handler;
		private View _mapView;
		private RelativeLayout _listContainer;
		private ImageView _hideButton;
		private ImageView _showButton;
		private ViewGroup _contactsListContainer;
		private TextView _captionTextView;
		private ImageView _navigateToSelectionListButton;
		private View _contactsListView;
		private LinearLayout.LayoutParams _listLayoutParams;
		private View _footerView;
		private TextView _totalNumberOfContactsLabelTextView;
		private TextView _resetSelectionButtonLabelTextView;

		/// <summary>
		/// The field defaults to false, so the list container starts as Gone once SetChildren runs.
		/// </summary>
		private bool _listVisible;

		public bool ListVisible
		{
			get { return this._listVisible; }
			set
			{
				// The change check runs inside the posted action, so two posts of true play at
				// most one animation: the first flips the flag and animates, and the second sees
				// no change.
				new Handler(Looper.MainLooper).Post(() =>
				{
					var playAnimation = this._listVisible != value;
					this._listVisible = value;
					if (playAnimation)
					{
						PlayAnimation();
					}
				});
			}
		}
		
		private double _listWidth;
		public double ListWidth
		{
			get { return this._listWidth; }
			set
			{
				// The stored value is in pixels, converted from the points the view model sends,
				// and the getter returns that pixel value.
				this._listWidth = this.Context.ConvertPointsToPixels(value);
				// This uses _listLayoutParams, which AddContactsListView creates.
				UpdateListViewWidth();
			}
		}
	
		/// <summary>
		/// The value is in milliseconds, as ObjectAnimator.SetDuration expects.
		/// </summary>
		private const int ANIMATION_DURATION = 500;

		public ICommand ResizeCommand { get; set; }

		public MapWithContactListView(Context context) : base(context)
		{
			_handler = new Handler(Looper.MainLooper);
			
			var view = View.Inflate(this.Context, Resource.Layout.Widget_MapWithContactsList, this);
			
			_listContainer = view.FindViewById<RelativeLayout>(Resource.Id.ListContainer);
			_hideButton = view.FindViewById<ImageView>(Resource.Id.HideButton);
			_showButton = view.FindViewById<ImageView>(Resource.Id.ShowButton);
			_contactsListContainer = view.FindViewById<LinearLayout>(Resource.Id.ContactsListContainer);
			_captionTextView = view.FindViewById<TextView>(Resource.Id.Caption);
			_navigateToSelectionListButton = view.FindViewById<ImageView>(Resource.Id.NavigateToSelectionListButton);
			_footerView = view.FindViewById<LinearLayout>(Resource.Id.Footer);
			_totalNumberOfContactsLabelTextView = view.FindViewById<TextView>(Resource.Id.TotalNumberOfContactsLabel);
			_resetSelectionButtonLabelTextView = view.FindViewById<TextView>(Resource.Id.ResetSelectionButtonLabel);
		}

		private void PlayAnimation()
		{
			// The container is made visible for both directions, because it may be Gone before a
			// show and must stay visible while a hide slides it out.
			_listContainer.Visibility = ViewStates.Visible;

			if (_listVisible)
			{
				PlayShowAnimation();
			}
			else
			{
				PlayHideAnimation();
			}
		}

		private void PlayShowAnimation()
		{
			// With a list width of 300 px, translationX runs from 300 to 0, moving the panel in
			// from the right edge.
			var animation = ObjectAnimator.OfFloat(_listContainer, "translationX", (float)_listWidth, 0);
			animation.SetDuration(ANIMATION_DURATION);
			animation.AnimationEnd += OnShowAnimationEnd;
			
			animation.Start();
		}

		private void OnShowAnimationEnd(object sender, EventArgs eventArgs)
		{
			var animator = (Animator)sender;
			// The map is narrowed only after the list has fully slid in, so the map doesn't shrink
			// ahead of the panel.
			animator.AnimationEnd -= OnShowAnimationEnd;
			
			UpdateMapViewWidth();
		}

		private void PlayHideAnimation()
		{
			var animation = ObjectAnimator.OfFloat(_listContainer, "translationX", 0, (float)_listWidth);
			animation.AnimationStart += OnHideAnimationStart;
			animation.AnimationEnd += OnHideAnimationEnd;
			animation.SetDuration(ANIMATION_DURATION);
			animation.Start();
		}

		private void OnHideAnimationStart(object sender, EventArgs e)
		{
			// The map is widened at the start, so it fills the space the list leaves as it slides
			// away.
			UpdateMapViewWidth();
		}

		private void UpdateListViewWidth()
		{
			// The list's LinearLayout params take the new pixel width; their height stays at 0
			// with weight 1.
			_listLayoutParams.Width = (int)_listWidth;

			_handler.Post(() => { _listContainer.RequestLayout(); });

			_handler.Post(() => { _contactsListView.RequestLayout(); });
		}
		
		private void OnHideAnimationEnd(object sender, EventArgs e)
		{
			var animation = (Animator)sender;
			
			animation.AnimationStart -= OnHideAnimationStart;
			animation.AnimationEnd -= OnHideAnimationEnd;

			// The flag is checked again because it may have turned true during the 500 ms slide,
			// and then the container must stay visible.
			if (!_listVisible)
			{
				_handler.Post(() => { _listContainer.Visibility = ViewStates.Gone; });
			}
		}

		private void UpdateMapViewWidth()
		{
			if (_listVisible)
			{
				// With a view width of 1080 px and a list width of 300 px, the map gets 780 px.
				_mapView.LayoutParameters.Width = (int)(Width - _listWidth);
			}
			else
			{
				_mapView.LayoutParameters.Width = Width;
			}

			_handler.Post(() => { _mapView.RequestLayout(); });
		}

		public void SetChildren(IEnumerable<ICrossWidgetView<View>> children)
		{
			var childrenArray = children.ToArray();
			
			// Each lookup takes the first child whose view model has the matching type, and yields
			// null if there is none.
			_mapView = childrenArray.FirstOrDefault(child => child.ViewModel is MapViewModel)?.PlatformView;
			_contactsListView =
				childrenArray.FirstOrDefault(child => child.ViewModel is MapListViewModel)?.PlatformView;

			// If either child is missing, nothing is added and the container's visibility is left
			// as inflated.
			if (_mapView == null || _contactsListView == null)
			{
				return;
			}
			
			AddMapView();
			
			AddContactsListView();
			
			// The container is synced with the current flag here without animating.
			_listContainer.Visibility = _listVisible ? ViewStates.Visible : ViewStates.Gone;
		}
		
		private void AddMapView()
		{
			_mapView.Id = GenerateViewId();
			var mapViewLayoutParams = new RelativeLayout.LayoutParams(
				RelativeLayout.LayoutParams.MatchParent,
				RelativeLayout.LayoutParams.MatchParent);
			AddView(_mapView, mapViewLayoutParams);
			// The map is added after the inflated views and would draw over them, so the show
			// button and list container are brought back to the front.
			BringChildToFront(_showButton);
			BringChildToFront(_listContainer);
		}
		
		private void AddContactsListView()
		{
			_contactsListView.Id = GenerateViewId();
			
			// The width is the list width in pixels; a height of 0 with weight 1 lets the list
			// fill the vertical space the footer leaves.
			_listLayoutParams = new LinearLayout.LayoutParams(
				(int)this.ListWidth, 0)
			{
				Weight = 1
			};
			
			// The footer is removed and added again so that it sits below the newly added list.
			_contactsListContainer.RemoveView(_footerView);
			_contactsListContainer.AddView(_contactsListView, _listLayoutParams);
			_contactsListContainer.AddView(_footerView, new LinearLayout.LayoutParams(
				LinearLayout.LayoutParams.MatchParent,
				LinearLayout.LayoutParams.WrapContent));
		}

		private void ExecuteResize(int width)
		{
			// The command runs later on the UI thread with the pixel width converted to points,
			// and it is skipped while no ResizeCommand is bound.
			_handler.Post(() =>
			{
				double widthInPoints = base.Context.ConvertPixelsToPoints(width);
				ResizeCommand?.Execute(widthInPoints);
			});
		}
		
		public void SetBindings(WidgetViewModel viewModel)
        {
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
			
			var bindingSet = this.CreateBindingSet<MapWithContactListView, MapWithContactsListViewModel>();
			
			bindingSet.Bind(_captionTextView)
				.For(v => v.Text)
				.To(vm => vm.Caption)
				.OneWay();
			
			bindingSet.Bind(_navigateToSelectionListButton)
				.For("Click")
				.To(vm => vm.NavigateToTableViewCommand);
			
			bindingSet.Bind(this)
				.For(v => v.ListWidth)
				.To(vm => vm.ListWidth)
				.OneWay();
			
			bindingSet.Bind(this)
				.For(v => v.ListVisible)
				.To(vm => vm.ListVisible)
				.OneWay();

			bindingSet.Bind(this)
				.For(v => v.ResizeCommand)
				.To(vm => vm.ResizeCommand)
				.OneWay();
			
			// The hide and show buttons both run ShowHideListCommand, so the view model decides
			// which way the toggle goes.
			bindingSet.Bind(_hideButton)
				.For("Click")
				.To(vm => vm.ShowHideListCommand);
			
			bindingSet.Bind(_showButton)
				.For("Click")
				.To(vm => vm.ShowHideListCommand);
			
			bindingSet.Bind(_totalNumberOfContactsLabelTextView)
				.For(v => v.Text)
				.To(vm => vm.TotalNumberOfContactsLabel)
				.OneWay();
			
			bindingSet.Bind(_resetSelectionButtonLabelTextView)
				.For(v => v.Visibility)
				.To(vm => vm.ResetSelectionButtonVisibility)
				.WithConversion("Visibility")
				.OneWay();

			bindingSet.Bind(_resetSelectionButtonLabelTextView)
				.For("Text")
				.To(vm => vm.ResetSelectionButtonLabel)
				.OneWay();
			
			bindingSet.Bind(_resetSelectionButtonLabelTextView)
				.For("Click")
				.To(vm => vm.ResetSelectionClickCommand);
			
			bindingSet.Apply();
		}

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			// Every size change reports the new width, including the first layout from zero.
			base.OnSizeChanged(w, h, oldw, oldh);
			
			ExecuteResize(w);
		}
	}
}
