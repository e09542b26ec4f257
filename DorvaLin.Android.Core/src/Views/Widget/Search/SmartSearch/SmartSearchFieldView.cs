/*
 * Shows a tappable row with a caption that opens the smart search through its view model. Each
 * constructor runs Setup, which inflates the layout and sets the row's orientation, minimum height
 * and vertical centering. SetBindings binds the caption text and a click on the whole row.
 */
using Android.Content;
using Android.Views;
using Android.Util;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.DSL.Model.Form;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget.Search.SmartSearch
{
    [WidgetViewFor(typeof(SmartSearchFieldViewModel), FormState.Read, FormStyle.Default)]
    public class SmartSearchFieldView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        public SmartSearchFieldView(Context context) : base(context)
        {
            Setup();
        }

        public SmartSearchFieldView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Setup();
        }

        public SmartSearchFieldView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Setup();
        }

        private void Setup()
        {
            // With this as the root, the caption can later be found with FindViewById on this
            // view.
            Inflate(Context, Resource.Layout.Widget_Field_SmartSearchField, this);
            Orientation = Orientation.Vertical;
            // MinimumTouchAreaSize is in points and is converted to pixels for the current
            // display.
            this.SetMinimumHeight(Context.ConvertPointsToPixels(DorvaLin.Core.Base.Resource.Dimensions.MinimumTouchAreaSize));
            SetGravity(GravityFlags.CenterVertical);
        }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            var caption = FindViewById<TextView>(Resource.Id.smartSearchFieldCaption);
            // This binding context is built without an Android context, unlike the other search
            // views.
            BindingContext = new MvxBindingContext(viewModel);

            var bindingSet = this.CreateBindingSet<SmartSearchFieldView, SmartSearchFieldViewModel>();
            bindingSet.Bind(caption).For(view => view.Text).To(vm => vm.Caption).OneWay();
            // Because the click is bound on the whole view, a tap anywhere in the row runs
            // OpenSearchCommand.
            bindingSet.Bind<SmartSearchFieldView>(this).For("Click").To(vm => vm.OpenSearchCommand).OneWay();
            bindingSet.Apply();
        }
    }
}
