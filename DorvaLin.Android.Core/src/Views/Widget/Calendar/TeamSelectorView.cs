/*
 * Shows a searchable list of teams where more than one row can be checked. The view model's Items
 * feed the list adapter, SelectedTeamItems decides which rows are checked, and a tap runs
 * ItemToggledCommand with the tapped item. The search box text binds two-way to SearchTerm, and a
 * label shows when a search has no results. The list's checked rows are always rebuilt from
 * SelectedTeamItems: whenever Items or SelectedTeamItems is set, and after each tap. Because of
 * that, the command must update SelectedTeamItems itself. The list subclass hides the keyboard
 * once a drag starts on a list that can scroll.
 */
using Android.Content;
using Android.Runtime;
using System.Linq;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Android.Core.Views.Bindable;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Android.Views;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Android.Core.Views.Custom;
using System.Collections.ObjectModel;
using DorvaLin.Core.Framework.Widget.View;
using Android.Util;

namespace DorvaLin.Android.Core.Views.Widget.Calendar
{
    [WidgetViewFor(typeof(TeamSelectorViewModel), FormState.Read, FormStyle.Default)]
    public class TeamSelectorView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
    {
        private readonly TeamSelectorListView _listView;
        private readonly SearchEditText _searchBox;
        private readonly TextView _noResultsLabel;
        private ObservableCollection<TeamSelectorItemViewModel> _items;
        private ObservableCollection<TeamSelectorItemViewModel> _selectedTeamItems;

        /// <summary>
        /// The setter resyncs the checked rows, because a new list can move selected items to other
        /// positions.
        /// </summary>
        public ObservableCollection<TeamSelectorItemViewModel> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                UpdateSelectedTeamItems();
            }
        }
        /// <summary>
        /// Replacing the whole collection resyncs the checked rows. Changes made inside the same
        /// collection are only picked up on a tap or when Items is set.
        /// </summary>
        public ObservableCollection<TeamSelectorItemViewModel> SelectedTeamItems
        {
            get { return _selectedTeamItems; }
            set
            {
                _selectedTeamItems = value;
                UpdateSelectedTeamItems();
            }
        }

        public System.Windows.Input.ICommand ItemToggledCommand { get; set; }

        public TeamSelectorView(Context context) : base(context)
        {
            // Inflates the layout into this view and keeps it full width and only as tall as its
            // content.
            var view = Inflate(Context, Resource.Layout.Widget_Calendar_TeamSelector, this);
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            _listView = view.FindViewById<TeamSelectorListView>(Resource.Id.listView);
            _searchBox = view.FindViewById<SearchEditText>(Resource.Id.searchBox);
            _noResultsLabel = view.FindViewById<TextView>(Resource.Id.searchNoResultsLabel);
        }

        public virtual void SetBindings(global::DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            // The adapter gets the same binding context, so the list rows can bind to their items.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            _listView.Adapter = new TeamSelectorViewAdapter(Context, BindingContext);
            // Dispose removes this handler.
            _listView.ItemClick += OnItemClick;

            var bindingSet = this.CreateBindingSet<TeamSelectorView, TeamSelectorViewModel>();
            bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

            bindingSet.Bind(_listView).For(l => l.ItemsSource).To(vm => vm.Items);
            // SelectedTeamItems is bound before Items. Either setter returns early until both are
            // available, so whichever arrives second triggers the first real sync.
            bindingSet.Bind(this).For(view => view.SelectedTeamItems).To(vm => vm.SelectedTeamItems);
            bindingSet.Bind(this).For(view => view.ItemToggledCommand).To(vm => vm.ItemToggledCommand);
            bindingSet.Bind(this).For(view => view.Items).To(vm => vm.Items);

            // Two-way binding, so typing updates SearchTerm and clearing SearchTerm in the view
            // model empties the box.
            bindingSet.Bind(_searchBox.EditText).For(t => t.Text).To(vm => vm.SearchTerm).TwoWay();
            bindingSet.Bind(_searchBox.EditText).For(t => t.Hint).To(vm => vm.SearchPlaceHolderText).OneWay();
            bindingSet.Bind(_searchBox.ClearSearchButton).For("Click").To(vm => vm.ClearSearchCommand);
            bindingSet.Bind(_noResultsLabel).For(l => l.Text).To(vm => vm.SearchNoResultsMessage);
            bindingSet.Bind(_noResultsLabel).For(l => l.Visibility).To(vm => vm.SearchNoResultsMessageVisible).WithConversion("Visibility").OneWay();

            bindingSet.Apply();
        }


        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            // A position outside the current Items list is ignored, so a stale click cannot index
            // past the end.
            if (itemClickEventArgs.Position < 0 || itemClickEventArgs.Position >= _items.Count)
            {
                return;
            }

            var itemSelected = _items[itemClickEventArgs.Position];
            ItemToggledCommand?.Execute(itemSelected);
            // The checked rows are resynced after the command runs, so the list shows whatever
            // selection the command left.
            UpdateSelectedTeamItems();
        }

        /// <summary>
        /// First unchecks every checked row, then checks each selected item's position in Items.
        /// For example, with Items [A, B, C] and SelectedTeamItems [C], only row 2 ends up checked.
        /// </summary>
        private void UpdateSelectedTeamItems()
        {
            // The method does nothing until the list view exists and a selection has been bound.
            if (_listView == null || SelectedTeamItems == null)
            {
                return;
            }

            var checkedPositions = _listView.CheckedItemPositions;
            for (int i = 0; i < checkedPositions.Size(); i++)
            {
                if (checkedPositions.ValueAt(i))
                {
                    _listView.SetItemChecked(checkedPositions.KeyAt(i), false);
                }
            }

            foreach (var selectedItem in SelectedTeamItems)
            {
                SelectItem(selectedItem);
            }
        }

        private void SelectItem(TeamSelectorItemViewModel item)
        {
            if (item == null || Items == null)
            {
                return;
            }

            // A selected item that is not in Items gets index -1 and is skipped. This happens, for
            // example, when a search has filtered it out.
            int position = Items.IndexOf(item);
            if (position >= 0)
            {
                _listView.SetItemChecked(position, true);
            }
        }

        /// <summary>
        /// Removes the click handler so the list view no longer refers back to this view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _listView != null)
            {
                _listView.ItemClick -= OnItemClick;
            }

            base.Dispose(disposing);
        }
    }

    [Register("dorvaLin.android.core.views.widget.calendar.TeamSelectorListView")]
    public class TeamSelectorListView : BindableListView
    {
        /// <summary>
        /// CanScrollList only checks the sign of its argument: negative means up and positive means
        /// down. These extreme values just carry that sign.
        /// </summary>
        const int SCROLL_DIRECTION_UP = int.MinValue;
        const int SCROLL_DIRECTION_DOWN = int.MaxValue;

        public TeamSelectorListView(Context context) : base(context)
        {
        }

        public TeamSelectorListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TeamSelectorListView(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {

            // The keyboard hides only when a drag starts on a list that can scroll in either
            // direction. A list short enough to fit on screen leaves it open.
            if (e.Action == MotionEventActions.Move && CanScrollList()) {
                Util.KeyboardExtensions.HideKeyboardOnWindow(this.Context, this.WindowToken);
            }

            return base.OnTouchEvent(e);
        }

        private bool CanScrollList()
        {            
            return this.CanScrollList(SCROLL_DIRECTION_UP) || this.CanScrollList(SCROLL_DIRECTION_DOWN);
        }
    }
}
