using System;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Droid.Target;
using DorvaLin.Android.Core.Views.Widget.Internal.MultipleChoiceSelector;
using DorvaLin.Android.Core.Views.Widget.Settings;
using DorvaLin.Android.Core.Views.Widget.Tags;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ObjectTypeSelector;
using DorvaLin.Core.DSL.ViewModel.Widget.Settings;
using DorvaLin.Core.DSL.ViewModel.Widget.Tags;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;
using Xunit;

namespace DorvaLin.Tests
{
    public class AndroidWidgetsTests
    {
        [Flags]
        public enum Days
        {
            None = 0,
            Monday = 1,
            Tuesday = 2,
        }

        private sealed class StoredSetting<T> : ISetting<T>
        {
            public StoredSetting(T value)
            {
                Value = value;
            }

            public T Value { get; set; }
        }

        /// <summary>
        /// A settings row (ToggleSettingView over a flag toggle setting) shows its caption and whether its flag is set
        /// in the stored setting; flipping the switch sets or clears only that flag in the setting, through the
        /// two-way "Checked" binding the platform registry registers for compound buttons.
        /// </summary>
        [Fact]
        public void ToggleSettingViewShowsTheFlagAndWritesTheSwitchBackToTheSetting()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DorvaLin.Android.Core.Resource).TypeHandle);
            Cirrious.CrossCore.IoC.MvxSimpleIoCContainer.Initialize();
            if (!Mvx.TryResolve(out IMvxTargetBindingFactoryRegistry registry))
            {
                registry = new MvxTargetBindingFactoryRegistry();
                Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            }
            registry.RegisterPropertyInfoBindingFactory(typeof(MvxCompoundButtonCheckedTargetBinding), typeof(CompoundButton), "Checked");

            var setting = new StoredSetting<Days>(Days.Monday);
            var viewModel = new FlagToggleSettingViewModel<Days>(Days.Tuesday, setting) { Caption = "Tuesday" };
            var view = new ToggleSettingView(new global::Android.App.Activity());
            view.SetBindings(viewModel);
            var caption = view.FindViewById<TextView>(DorvaLin.Android.Core.Resource.Id.settingsToggleText);
            var toggle = view.FindViewById<SwitchCompat>(DorvaLin.Android.Core.Resource.Id.settingsToggleSwitch);

            Assert.Equal("Tuesday", caption.Text);
            Assert.False(toggle.Checked);
            toggle.Checked = true;
            Assert.Equal(Days.Monday | Days.Tuesday, setting.Value);
            toggle.Checked = false;
            Assert.Equal(Days.Monday, setting.Value);
        }

        /// <summary>
        /// The tags widget is shown by its edit view (tags, edit icon and input line) in an edit form and by its read
        /// view in a read form: the widget view lookup over the Android part's registrations picks them by form state.
        /// </summary>
        [Fact]
        public void TagsWidgetUsesTheEditViewInEditFormsAndTheReadViewInReadForms()
        {
            var viewTypes = new WidgetViewTypeCache(typeof(TagsEditView).Assembly);

            Assert.Equal(typeof(TagsEditView), viewTypes.FindViewTypeEntry(typeof(TagsViewModel), FormState.Edit, FormStyle.Default).Type);
            Assert.Equal(typeof(TagsReadView), viewTypes.FindViewTypeEntry(typeof(TagsViewModel), FormState.Read, FormStyle.Default).Type);
        }

        /// <summary>
        /// A multiple-choice row bound to a disabled item is faded and ignores a tap: its select command does not run.
        /// </summary>
        [Fact]
        public void MultipleChoiceRowOfADisabledItemIgnoresATap()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DorvaLin.Android.Core.Resource).TypeHandle);
            Cirrious.CrossCore.IoC.MvxSimpleIoCContainer.Initialize();
            if (!Mvx.TryResolve(out IMvxTargetBindingFactoryRegistry _))
            {
                Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(new MvxTargetBindingFactoryRegistry());
            }

            var taps = 0;
            var item = new ObjectTypeSelectorItemViewModel(null, false, "Tasks", null,
                new DorvaLin.Core.Framework.Common.Executable.SimpleCommand(() => taps++)) { Enabled = false };
            var row = (MultipleChoiceSelectorListItemView)global::Android.Views.LayoutInflater.From(new global::Android.App.Activity())
                .Inflate(DorvaLin.Android.Core.Resource.Layout.Widget_Internal_MultipleChoiceSelectorItem, null);
            row.SetBindings(item);

            row.DispatchTouchEvent(global::Android.Views.MotionEvent.Obtain(0, 0, global::Android.Views.MotionEventActions.Down, 1, 1, 0));
            row.DispatchTouchEvent(global::Android.Views.MotionEvent.Obtain(0, 0, global::Android.Views.MotionEventActions.Up, 1, 1, 0));

            Assert.Equal(0.4f, row.Alpha);
            Assert.Equal(0, taps);
        }
    }
}
