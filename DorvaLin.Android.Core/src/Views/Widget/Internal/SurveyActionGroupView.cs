/*
 * Shows a survey action group by inflating a layout with a container, icon and title, then binding
 * them to a SurveyActionGroupViewModel. The constructor inflates the layout, so SetBindings can
 * find the children, which it wires to the view model's caption, icon name and open-survey
 * command.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Core.DSL.ViewModel.Widget.Survey;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    [WidgetViewFor(typeof(SurveyActionGroupViewModel))]
    public sealed class SurveyActionGroupView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
    {
        /// <summary>
        /// Only this constructor exists, so the view is built from code rather than inflated from
        /// XML.
        /// </summary>
        public SurveyActionGroupView(Context context) : base(context)
        {
            Inflate(Context, Resource.Layout.Widget_SurveyActionGroup, this);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // Set before CreateBindingSet, which binds against this BindingContext.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var actionGroup = FindViewById<View>(Resource.Id.SurveyActionGroup);
            var icon = FindViewById<ImageView>(Resource.Id.SurveyActionGroupIcon);
            var title = FindViewById<TextView>(Resource.Id.SurveyActionGroupTitle);

            var set = this.CreateBindingSet<SurveyActionGroupView, SurveyActionGroupViewModel>();
            set.Bind(title).For(t => t.Text).To(vm => vm.Caption).OneWay();
            // Tapping anywhere on the group container, not just the icon or title, runs
            // OpenSurveyCommand.
            set.Bind(actionGroup).For("Click").To(vm => vm.OpenSurveyCommand);
            // Unlike the title, no binding mode is given here, so the default mode applies.
            set.Bind(icon).For("DrawableName").To(vm => vm.Icon);
            set.Apply();
        }
    }
}
