/*
 * Read-only view for a nullable integer percent field that inflates its own layout and, beyond the
 * base bindings, colours the value area from the view model.
 */
using System.Linq.Expressions;
using Android.Content;
using Android.Views;
using DorvaLin.Android.Core.Converters;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    [WidgetViewFor(typeof(PercentFieldViewModel))]
    public sealed class PercentFieldView : BaseFieldReadView<int?, PercentFieldViewModel>
    { 
        protected override int LayoutResourceId { get; } = Resource.Layout.Widget_Field_PercentField_Read;

        public PercentFieldView(Context context) : base(context)
        {
            
        }

        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldView, PercentFieldViewModel> set)
        {
            // The container's Background follows ColorValue one way through ColorConverter, so the
            // view never writes a colour back to the model.
            var valueContainer = FindViewById<View>(Resource.Id.valueContainer);
            set.Bind(valueContainer)
               .For(t => t.Background)
               .To(vm => vm.ColorValue)
               .WithConversion<ColorConverter>()
               .OneWay();
        }
    }
}
