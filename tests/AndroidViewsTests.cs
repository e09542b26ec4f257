using System;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Widget.Field.DateTimes;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using Xunit;

namespace DorvaLin.Tests
{
    public class AndroidWidgetViewTests
    {
        /// <summary>
        /// The date picker widget view shows its view model's date on the picker (months counted from 0 there), and a
        /// date picked on the picker goes back to the view model through the two-way "SelectedDate" binding that the
        /// platform registry registers for the view.
        /// </summary>
        [Fact]
        public void DatePickerViewShowsTheModelsDateAndWritesThePickedDateBack()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DorvaLin.Android.Core.Resource).TypeHandle);
            Cirrious.CrossCore.IoC.MvxSimpleIoCContainer.Initialize();
            if (!Mvx.TryResolve(out IMvxTargetBindingFactoryRegistry registry))
            {
                registry = new MvxTargetBindingFactoryRegistry();
                Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            }
            registry.RegisterCustomBindingFactory("SelectedDate", (DatePickerView view) => new DatePickerSelectedDateTargetBinding(view));

            var datePickerView = new DatePickerView(new global::Android.App.Activity());
            var viewModel = new DatePickerViewModel(new DateTime(2024, 3, 15));
            datePickerView.SetBindings(viewModel);
            var picker = datePickerView.FindViewById<DatePicker>(DorvaLin.Android.Core.Resource.Id.datePicker);

            Assert.Equal((2024, 2, 15), (picker.Year, picker.Month, picker.DayOfMonth));
            picker.UpdateDate(2025, 0, 31);
            Assert.Equal(new DateTime(2025, 1, 31), viewModel.SelectedDate);
            viewModel.SelectedDate = new DateTime(2023, 12, 24);
            Assert.Equal((2023, 11, 24), (picker.Year, picker.Month, picker.DayOfMonth));
        }
    }
}
