/*
 * Recycler list of suggestion rows. Each row is inflated from the suggestion item layout as a
 * BindingOwnerRecyclerItemView. Its main text is bound one-way to the item's DisplayValue. All
 * three constructors call Setup, which caches the layout inflater so CreateItemView can use it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Plugin.CurrentActivity;
using DorvaLin.Android.Core.Util;
using Xamarin.Essentials;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Widget.Field.Suggestion;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion;

namespace DorvaLin.Android.Core.Views.Widget.Field.Suggestion
{
    [Register("dorvaLin.android.core.views.widget.field.suggestion.SuggestionListView")]
    public class SuggestionListView : BindableRecyclerView<BindingOwnerRecyclerItemView>
    {
        private LayoutInflater _layoutInflater;

        public SuggestionListView(Context context) : base(context)
        {
            Setup();
        }

        public SuggestionListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Setup();
        }

        public SuggestionListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Setup();
        }

        private void Setup()
        {
            _layoutInflater = LayoutInflater.From(Context);
        }

        protected override BindingOwnerRecyclerItemView CreateItemView()
        {
            // attachToRoot is false because the recycler attaches item views itself; the as cast
            // yields null if the layout's root is not a BindingOwnerRecyclerItemView.
            return _layoutInflater.Inflate(Resource.Layout.Widget_Field_SuggestionListItem, this, false) as BindingOwnerRecyclerItemView;
        }

        protected override void CreateItemBindings(BindingOwnerRecyclerItemView itemView)
        {
            var itemViewTxtMainText = itemView.FindViewById<TextView>(Resource.Id.itemMainText);

            // The set is typed to SuggestionItemViewModel, so DisplayValue resolves only when each
            // row's data source is that type.
            var it = itemView.CreateBindingSet<BindingOwnerRecyclerItemView, SuggestionItemViewModel>();
            it.Bind(itemViewTxtMainText).For(view => view.Text).To(vm => vm.DisplayValue).OneWay();
            it.Apply();
        }
    }
}
