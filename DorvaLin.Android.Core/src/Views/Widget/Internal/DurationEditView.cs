/*
 * Edits a duration with four NumberPickers for days, hours, minutes and seconds, plus a preview
 * text, all driven by a DurationEditViewModel. The constructor lays the view out vertically and
 * inflates its children. SetBindings centres the children, binds each picker's range once and
 * binds its value continuously. The seconds picker has its own visibility binding, so the view
 * model can hide it while the other pickers stay visible.
 */
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Duration;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    [WidgetViewFor(typeof(DurationEditViewModel))]
    public class DurationEditView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        private readonly TextView _previewText;
        private readonly NumberPicker _day;
        private readonly NumberPicker _hour;
        private readonly NumberPicker _minute;
        private readonly NumberPicker _second;

        public DurationEditView(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
            var view = Inflate(Context, Resource.Layout.Widget_Internal_DurationEdit, this);

            _previewText = view.FindViewById<TextView>(Resource.Id.duration_preview_text);
            _day = view.FindViewById<NumberPicker>(Resource.Id.duration_day);
            _hour = view.FindViewById<NumberPicker>(Resource.Id.duration_hour);
            _minute = view.FindViewById<NumberPicker>(Resource.Id.duration_minute);
            _second = view.FindViewById<NumberPicker>(Resource.Id.duration_second);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // This runs on every SetBindings call and centres the inflated children.
            SetGravity(global::Android.Views.GravityFlags.Center);
            BindingContext = new MvxBindingContext(viewModel);
            var set = this.CreateBindingSet<DurationEditView, DurationEditViewModel>();
            // The ranges are OneTime bindings. They are read when Apply runs, and later changes to
            // the Min and Max properties do not reach the pickers.
            set.Bind(_day).For(c => c.MaxValue).To(vm => vm.DayMaxValue).OneTime();
            set.Bind(_day).For(c => c.MinValue).To(vm => vm.DayMinValue).OneTime();
            set.Bind(_hour).For(c => c.MaxValue).To(vm => vm.HourMaxValue).OneTime();
            set.Bind(_hour).For(c => c.MinValue).To(vm => vm.HourMinValue).OneTime();
            set.Bind(_minute).For(c => c.MaxValue).To(vm => vm.MinuteMaxValue).OneTime();
            set.Bind(_minute).For(c => c.MinValue).To(vm => vm.MinuteMinValue).OneTime();
            set.Bind(_second).For(c => c.MaxValue).To(vm => vm.SecondMaxValue).OneTime();
            set.Bind(_second).For(c => c.MinValue).To(vm => vm.SecondMinValue).OneTime();

            // The value bindings name no mode, so the framework's default mode for the custom
            // "NumberPickerValue" target applies. This differs from the explicit OneTime and
            // OneWay bindings around them.
            set.Bind(_day).For("NumberPickerValue").To(vm => vm.Day);
            set.Bind(_hour).For("NumberPickerValue").To(vm => vm.Hour);
            set.Bind(_minute).For("NumberPickerValue").To(vm => vm.Minute);
            set.Bind(_second).For("NumberPickerValue").To(vm => vm.Second);

            set.Bind(_second).For(t => t.Visibility).To(vm => vm.SecondsVisibility).WithConversion("Visibility").OneWay();

            set.Bind(this).For(t => t.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

            // Binds the preview text by property name, with the default mode.
            set.Bind(_previewText).For("Text").To(vm => vm.PreviewText);

            set.Apply();
        }
    }
}
