using System;
using System.Collections.Generic;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using DorvaLin.Android.Core.RadialMenu.Controls;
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

        /// <summary>
        /// The time picker widget view shows its view model's time on the picker, also where hour and minute both
        /// differ from the time the picker showed before.
        /// </summary>
        [Fact]
        public void TimePickerViewShowsTheModelsTime()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DorvaLin.Android.Core.Resource).TypeHandle);
            Cirrious.CrossCore.IoC.MvxSimpleIoCContainer.Initialize();
            if (!Mvx.TryResolve(out IMvxTargetBindingFactoryRegistry registry))
            {
                registry = new MvxTargetBindingFactoryRegistry();
                Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            }
            registry.RegisterCustomBindingFactory("SelectedTime", (TimePickerView view) => new TimePickerSelectedTimeTargetBinding(view));

            var timePickerView = new TimePickerView(new global::Android.App.Activity());
            var picker = timePickerView.FindViewById<TimePicker>(DorvaLin.Android.Core.Resource.Id.timePicker);
            var time = new TimeSpan((picker.Hour + 1) % 24, (picker.Minute + 1) % 60, 0);
            timePickerView.SetBindings(new DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.TimePickerViewModel(time));

            Assert.Equal((time.Hours, time.Minutes), (picker.Hour, picker.Minute));
        }

        /// <summary>
        /// A single-choice list still answers a tap on its row after it has left its window and come back to it.
        /// </summary>
        [Fact]
        public void AdaptiveListRowAnswersATapAfterTheListIsAttachedAgain()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DorvaLin.Android.Core.Resource).TypeHandle);
            var activity = new global::Android.App.Activity();
            var frame = new FrameLayout(activity);
            var list = new TitleListView(activity) { ChoiceMode = ChoiceMode.Single, ItemsSource = new[] { "a" } };
            var taps = 0;
            list.ItemClick = new Command(() => taps++);
            frame.AddView(list);
            activity.SetContentView(frame);
            new global::Android.App.Instrumentation().CallActivityOnResume(activity);

            frame.RemoveView(list);
            frame.AddView(list);
            list.GetChildAt(0).PerformClick();

            Assert.Equal(1, taps);
        }

        /// <summary>
        /// A press on a row's icon that slides off the icon and lifts before the long-press timeout fires no long click.
        /// </summary>
        [Fact]
        public void TwoRowsItemFiresNoLongClickAfterALiftOffItsIcon()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DorvaLin.Android.Core.Resource).TypeHandle);
            var activity = new global::Android.App.Activity();
            var item = new DorvaLin.Android.Core.Views.Custom.TwoRowsListViewItem(activity, null);
            var icon = new ImageView(activity) { Id = DorvaLin.Android.Core.Resource.Id.itemIcon };
            item.AddView(icon);
            icon.Layout(0, 0, 50, 50);
            var longClicks = 0;
            item.LongClick += (sender, e) => longClicks++;

            item.OnTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 10, 10, MetaKeyStates.None));
            item.OnTouchEvent(MotionEvent.Obtain(0, 50, MotionEventActions.Up, 200, 10, MetaKeyStates.None));
            var waited = new System.Threading.ManualResetEventSlim();
            item.PostDelayed(new Java.Lang.Runnable(() => waited.Set()), ViewConfiguration.LongPressTimeout + 200);
            Assert.True(waited.Wait(5000));

            Assert.Equal(0, longClicks);
        }

        /// <summary>
        /// A touch-down on a disabled item of an open radial menu leaves the menu open.
        /// </summary>
        [Fact]
        public void RadialMenuStaysOpenOnATouchDownOnADisabledItem()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DorvaLin.Android.Core.Resource).TypeHandle);
            if (DorvaLin.Android.Core.Platform.CrossImageLoader.Instance == null)
            {
                DorvaLin.Core.Base.IOC.RegisterSingleton<DorvaLin.Android.Core.Platform.CrossImageLoader.IPlatformImageLoader>(new DorvaLin.Android.Core.Platform.CrossImageLoader(null, null));
            }
            var activity = new global::Android.App.Activity();
            var menu = new RadialMenuView(activity);
            menu.SetSize(300);
            var items = new List<RadialMenuItem> { new RadialMenuItem("Call", null, null, false), new RadialMenuItem("Mail", null, null) };
            menu.Show(items, 0, null, 500, 500, RadialMenuView.RadialMenuDisplayBehaviour.NoMove);

            // Section 0, the first item's, lies straight above the centre.
            var radius = TypedValue.ApplyDimension(ComplexUnitType.Dip, 300, activity.Resources.DisplayMetrics) / 2;
            menu.OnTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 500, 500 - radius * 0.6f, MetaKeyStates.None));

            Assert.True(menu.Visible);
        }

        /// <summary>A list whose rows are plain title text views.</summary>
        private sealed class TitleListView : DorvaLin.Android.Core.Views.Custom.AdaptiveListView<string>
        {
            public TitleListView(global::Android.Content.Context context) : base(context)
            {
                ItemTemplateId = DorvaLin.Android.Core.Resource.Layout.Widget_Field_Title;
            }

            protected override void CreateBindingsForItem(BindingOwnerListViewItem view, string viewModel)
            {
            }
        }

        private sealed class Command : System.Windows.Input.ICommand
        {
            private readonly Action _execute;

            public Command(Action execute) => _execute = execute;

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter) => _execute();
        }
    }
}
