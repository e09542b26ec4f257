/*
 * A TextView that shows a LabelViewModel's Caption one way. It has only the (Context,
 * IAttributeSet) constructor that Android uses when inflating a view from XML, and the Register
 * attribute gives it the Java name such XML refers to.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    [WidgetViewFor(typeof(LabelViewModel))]
    [InflateWidgetView]
    [Register("dorvaLin.android.core.views.widget.internal.LabelView")]
    public class LabelView : TextView, IBindingOwnerWidgetView
    {
        public static readonly int LayoutId = Resource.Layout.Widget_Internal_Label;

        /// <summary>
        /// Casts Context to Activity, so it throws InvalidCastException when the view was created
        /// with a non-Activity context.
        /// </summary>
        public LayoutInflater LayoutInflater => ((Activity)Context).LayoutInflater;

        /// <summary>
        /// Assigned in SetBindings before the binding set is created.
        /// </summary>
        public IMvxBindingContext BindingContext { get; set; }

        public LabelView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxBindingContext(viewModel);
            var set = this.CreateBindingSet<LabelView, LabelViewModel>();
            set.Bind(this).For(t => t.Text).To(vm => vm.Caption).OneWay();
            set.Apply();
        }
    }
}
