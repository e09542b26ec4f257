/*
 * Shows a searchable list widget for a SearchListViewModel in the read state. The constructor
 * inflates the layout and keeps its child views in readonly fields. SetBindings must be called
 * afterwards to connect those views to the view model: the list, caption, search box, message,
 * spacer and display-all button. The nested LinkButtonWithArrow is the display-all button type; it
 * dims itself while pressed.
 */
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.Search;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.DSL.Model.Form;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Widget.List;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;

namespace DorvaLin.Android.Core.Views.Widget.Search
{
    [WidgetViewFor(typeof(SearchListViewModel), FormState.Read, FormStyle.Default)]
    public class SearchListView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        public SearchListView(Context context)
            : base(context)
        {
            // With this as the root, the layout's children are added to this view, so the lookups
            // below search inside it.
            var view = Inflate(Context, Resource.Layout.Widget_List_SearchList, this);

            // The fields are readonly, so they can only be assigned here, and SetBindings uses all
            // of them; each id must exist in Widget_List_SearchList.
            _caption = view.FindViewById<TextView>(Resource.Id.listCaption);
            _searchBox = view.FindViewById<SearchEditText>(Resource.Id.searchBox);
            _listView = view.FindViewById<MassDataAdaptiveListView>(Resource.Id.listView);
            _messageView = view.FindViewById<ListMessageView>(Resource.Id.listMessage);
            _spacer = view.FindViewById<View>(Resource.Id.spacer);
            _displayAllButton = view.FindViewById<LinkButtonWithArrow>(Resource.Id.displayAllButton);
        }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            // Bindings created from the set below resolve against this context, so it must be
            // assigned before CreateBindingSet.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var bindingSet = this.CreateBindingSet<SearchListView, SearchListViewModel>();

            bindingSet.Bind<MassDataAdaptiveListView>(_listView).For(l => l.ItemsSource).To(vm => vm.Items);
            bindingSet.Bind<MassDataAdaptiveListView>(_listView).For(l => l.ItemClick).To(vm => vm.ItemSelected);
            // "RadialMenuOnList" is a custom binding target resolved by its name rather than by a
            // property on the list.
            bindingSet.Bind<MassDataAdaptiveListView>(_listView).For("RadialMenuOnList").To(vm => vm.OpenRadialMenuCommand).OneWay();
            // The boolean KeepSelectionHighlighted is turned into a list choice mode by the
            // "BooleanChoiceMode" converter, one-way from the view model.
            bindingSet.Bind<MassDataAdaptiveListView>(_listView).For(l => l.ChoiceMode).To(vm => vm.KeepSelectionHighlighted).WithConversion("BooleanChoiceMode").OneWay();

            bindingSet.Bind<TextView>(_caption).For(textView => textView.Text).To(vm => vm.Caption);
            // The same Caption value also drives the caption's visibility, through the
            // "VisibilityString" converter.
            bindingSet.Bind<TextView>(_caption).For(textView => textView.Visibility).To(vm => vm.Caption).WithConversion("VisibilityString");

            // Two-way, so typing updates SearchField.SearchTerm and a term set by the view model
            // (for example by ClearSearchCommand) is written back into the box.
            bindingSet.Bind<EditText>(_searchBox.EditText).For(t => t.Text).To(vm => vm.SearchField.SearchTerm).TwoWay();
            bindingSet.Bind<EditText>(_searchBox.EditText).For(t => t.Hint).To(vm => vm.SearchField.Placeholder).OneWay();
            bindingSet.Bind<SearchEditText>(_searchBox).For("Search").To(vm => vm.SearchField.ExecuteSearchCommand);
            bindingSet.Bind<ImageButton>(_searchBox.ClearSearchButton).For("Click").To(vm => vm.ClearSearchCommand);

            // The text field and the start-search button both take their content description from
            // AccessibilityId, passed to the StringSuffix converter with a different parameter for
            // each, so the two controls get distinct descriptions.
            bindingSet.Bind<EditText>(_searchBox.EditText).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix","_value");
            bindingSet.Bind<ImageButton>(_searchBox.StartSearchButton).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_search");

            bindingSet.Bind<ListMessageView>(_messageView).For(view => view.Message).To(vm => vm.Message).OneWay();

            // The spacer's visibility follows SearchField.HasActiveOrEmptySearch.
            bindingSet.Bind<View>(_spacer).For(v=>v.Visibility).To(vm=>vm.SearchField.HasActiveOrEmptySearch).WithConversion("Visibility");

            bindingSet.Bind<LinkButtonWithArrow>(_displayAllButton).For(t => t.Text).To(vm => vm.DisplayAllButtonLabel);
            bindingSet.Bind<LinkButtonWithArrow>(_displayAllButton).For(v => v.Visibility).To(vm => vm.DisplayAllCommandVisible).WithConversion("Visibility");
            bindingSet.Bind<LinkButtonWithArrow>(_displayAllButton).For("Click").To(vm => vm.DisplayAllCommand).OneWay();

            // None of the bindings above take effect until Apply is called.
            bindingSet.Apply();
        }

        private readonly TextView _caption;
        private readonly SearchEditText _searchBox;
        private readonly MassDataAdaptiveListView _listView;
        private readonly ListMessageView _messageView;
        private readonly View _spacer;
        private readonly LinkButtonWithArrow _displayAllButton;

        /// <summary>
        /// The Java name lets layout XML refer to this nested class by that name.
        /// </summary>
        [Register("dorvaLin.android.core.views.widget.search.LinkButtonWithArrow")]
        public class LinkButtonWithArrow : Button
        {
            public LinkButtonWithArrow(Context context)
                : base(context)
            {
            }

            /// <summary>
            /// Layout inflation uses this (Context, IAttributeSet) constructor, so it must be kept.
            /// </summary>
            public LinkButtonWithArrow(Context context, IAttributeSet attrs)
                : base(context, attrs)
            {
            }

            public LinkButtonWithArrow(Context context, IAttributeSet attrs, int defStyleAttr)
                : base(context, attrs, defStyleAttr)
            {
            }

            /// <summary>
            /// Press feedback: Down sets alpha to 0.5 and HoverEnter sets it to 0.75. Every other
            /// action, including Move, Up and Cancel, restores full opacity.
            /// </summary>
            public override bool OnTouchEvent(MotionEvent e)
            {
                switch(e.Action)
                {
                    case MotionEventActions.Down:
                        Alpha = 0.5f;
                        break;

                    case MotionEventActions.HoverEnter:
                        Alpha = 0.75f;
                        break;

                    default:
                        Alpha = 1.0f;
                        break;
                }
                // The event is still passed to the base Button, so click handling and the bound
                // DisplayAllCommand work as normal.
                return base.OnTouchEvent(e);
            }
        }
    }
}
