/*
 * Edit-mode block that shows the participants list followed by a row that runs the
 * change-permissions command. The constructor inflates a layout without attaching it, takes the
 * list and the plus row from it by child position, and hands the layout to SetContentView.
 * SetBindings then binds the block's visibility, caption, style and disabled state, the list
 * items, and the plus row's text, icon and click to a TortaVelParticipantsViewModel.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Permissions.Internal.Lists;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Bindable;
using Cirrious.MvvmCross.Binding.Droid.Target;


namespace DorvaLin.Android.Core.Views.Widget.Permissions
{
    [WidgetViewFor(typeof(TortaVelParticipantsViewModel), FormState.Edit, FormStyle.Content)]
    public class TortaVelParticipantsEditView : BlockView, IBindingOwnerWidgetView
    {
        private readonly InternalPermissionAdaptiveListView _listView;
        private readonly LinearLayout _plusItem;

        /// <summary>
        /// Builds a new inflater from this view's context on every read rather than caching one.
        /// </summary>
        public LayoutInflater LayoutInflater => LayoutInflater.From(this.Context);

        /// <summary>
        /// Hides the base BindingContext with a plain settable property, which SetBindings assigns
        /// before it creates the binding set.
        /// </summary>
        public new IMvxBindingContext BindingContext { get; set; }

        public TortaVelParticipantsEditView(Context context) : base(context)
        {
            // attachToRoot is false, so the layout is not yet a child of this view. SetContentView
            // below places it.
            var inflatedView =
                (LinearLayout)LayoutInflater.Inflate(Resource.Layout.Widget_Permissions_Participants_Edit, this, false);

            // Children are taken by position. The layout must keep the list first and the plus row
            // second, or these casts throw InvalidCastException.
            _listView = (InternalPermissionAdaptiveListView)((ViewGroup)inflatedView).GetChildAt(0);
            _plusItem = (LinearLayout)((ViewGroup)inflatedView).GetChildAt(1);

            SetContentView(inflatedView);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // Text and icon are searched only inside the plus row, so their ids only need to be
            // unique within that row.
            var buttonItemMainText = _plusItem.FindViewById<TextView>(Resource.Id.itemMainText);
            var buttonItemIcon = _plusItem.FindViewById<ImageView>(Resource.Id.itemIcon);

            BindingContext =
                new MvxAndroidBindingContext(Context, (IMvxLayoutInflater)this, viewModel);

            var bindingSet =
                this.CreateBindingSet<TortaVelParticipantsEditView, TortaVelParticipantsViewModel>();
            bindingSet.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility", null)
                .OneWay();
            bindingSet.Bind(this)
                .For(view => view.Caption)
                .To(vm => vm.Caption.Value)
                .OneWay();
            bindingSet.Bind(this)
                .For(view => view.BlockStyle)
                .To(vm => vm.BlockStyle)
                .OneWay();
            bindingSet.Bind(this)
                .For(view => view.Disabled)
                .To(vm => vm.Disabled)
                .OneWay();

            bindingSet.Bind(_listView)
                .For(view => view.ItemsSource)
                .To(vm => vm.Items)
                .OneWay();

            // OneTime binds the caption, icon and click command once when Apply runs. Later
            // changes to these view model properties do not reach the row.
            bindingSet.Bind(buttonItemMainText)
                .For("TranslationText")
                .To(vm => vm.ChangePermissionsButtonCaption)
                .OneTime();

            bindingSet.Bind(buttonItemIcon)
                .For("DrawableName")
                .To(vm => vm.ChangePermissionsButtonIcon)
                .OneTime();

            // The Click target runs ChangePermissionsCommand when the plus row is tapped.
            bindingSet.Bind(_plusItem)
                .For("Click")
                .To(vm => vm.ChangePermissionsCommand)
                .OneTime();

            bindingSet.Apply();
        }
    }
}
