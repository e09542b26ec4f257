/*
 * Lists cockpit sections as settings rows, each with a title and a switch, plus a nested switch
 * for each sub-option a section has. The base list view creates each row from ItemTemplateId and
 * calls CreateBindingsForItem with the row and its view model. That method binds the row's own
 * controls and, when sub-options exist, calls CreateAndBindSubOptions to inflate and bind them
 * into the same binding set before applying the set once.
 */
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Cockpit;

namespace DorvaLin.Android.Core.Views.Widget.Settings
{
    /// <summary>
    /// Gives the Java-side class name this view is registered under, so layouts can refer to it by
    /// that name.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.internal.SettingsCockpitSectionsView")]
    public class SettingsCockpitSectionsView : AdaptiveListView<CockpitSectionViewModel>
    {
        private readonly Context _context;
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_Settings_Cockpit_Section_Activator;

        public SettingsCockpitSectionsView(Context context) 
            : base(context)
        {
            _context = context;
        }

        public SettingsCockpitSectionsView(Context context, IAttributeSet attrs) 
            : base(context, attrs)
        {
            _context = context;
        }

        public SettingsCockpitSectionsView(Context context, IAttributeSet attrs, int defStyleAttr) 
            : base(context, attrs, defStyleAttr)
        {
            _context = context;
        }

        protected override void CreateBindingsForItem(BindingOwnerListViewItem view, CockpitSectionViewModel viewModel)
        {
            var cockpitTextView = view.FindViewById<TextView>(Resource.Id.theText);
            var cockpitSwitcher = view.FindViewById<SwitchCompat>(Resource.Id.theSwitch);
            var subOptionContainer = view.FindViewById<LinearLayout>(Resource.Id.subOptionContainer);

            var set = view.CreateBindingSet<BindingOwnerListViewItem, CockpitSectionViewModel>();
            
            set.Bind(cockpitTextView).For(s => s.Text).To(vm => vm.MainTitle);
            set.Bind(cockpitSwitcher).For(s => s.Checked).To(vm => vm.IsActive).TwoWay();
            set.Bind(cockpitSwitcher).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();
            
            // Sections without sub-options leave the container unbound; otherwise its visibility
            // follows IsActive through the Visibility converter.
            if (viewModel.SubOptions.Any())
            {
                CreateAndBindSubOptions(viewModel, subOptionContainer, set);
                set.Bind(subOptionContainer).For(soc => soc.Visibility).To(vm => vm.IsActive).WithConversion("Visibility").OneWay();
            }
            
            set.Apply();
        }

        private void CreateAndBindSubOptions(
            CockpitSectionViewModel viewModel, 
            ViewGroup container, 
            MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, CockpitSectionViewModel> set)
        {
            for (var i = 0; i < viewModel.SubOptions.Count; i++)
            {
                // Copied for each iteration because the for loop's i is one variable shared by
                // every iteration; with two sub-options the expressions must read SubOptions[0]
                // and SubOptions[1], not both read the final value of i.
                var index = i;
                // Inflated with attachToRoot false so the container supplies the layout params,
                // then added explicitly on the next line.
                var subOptionView = LayoutInflater.From(Context).Inflate(Resource.Layout.Widget_Settings_Cockpit_Section_Activator_Sub_Option, container, false);
                container.AddView(subOptionView);
                
                var subOptionDescriptionTextView = subOptionView.FindViewById<TextView>(Resource.Id.theText);
                var subOptionSwitcher = subOptionView.FindViewById<SwitchCompat>(Resource.Id.theSwitch);
                
                // These bindings go into the row's set, so the caller's single Apply applies them
                // together with the row's own bindings.
                set.Bind(subOptionDescriptionTextView).For(s => s.Text).To(vm => vm.SubOptions[index].MainTitle);
                set.Bind(subOptionSwitcher).For(s => s.Checked).To(vm => vm.SubOptions[index].IsActive).TwoWay();
                set.Bind(subOptionSwitcher).For("ContentDescription").To(vm => vm.SubOptions[index].AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();
            }
        }
    }
}
