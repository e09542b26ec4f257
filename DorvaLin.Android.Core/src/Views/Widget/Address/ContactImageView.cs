/*
 * Edit-mode widget for a contact image, built from a layout resource that holds a caption, the
 * picture, and edit and delete icons. SetBindings looks those children up by id, so it relies on
 * the layout already being present. It then hooks press feedback onto the icons and binds caption,
 * visibility, icons, commands and the image to a ContactImageViewModel. Assigning Image starts an
 * asynchronous load that reports the loaded item through ImageLoadedCommand and then shows the
 * drawable. Detaching from the window disposes the picture view and removes the touch handlers.
 */
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using VelreRa.Extensions;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Java.Lang;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Address;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Resource = DorvaLin.Android.Core.Resource;

namespace DorvaLin.Android.Core.Views.Widget.Address
{
    [WidgetViewFor(typeof(ContactImageViewModel), FormState.Edit)]
    [InflateWidgetView]
    [global::Android.Runtime.Register("dorvaLin.android.core.views.widget.address.ContactImageView")]
    public class ContactImageView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        public static readonly int LayoutId = Resource.Layout.Widget_ContactImage;

        private TextView _captionView;

        private View _pictureView;

        private ImageView _editIconView;

        private ImageView _deleteIconView;

        public ICrossImage Image
        {
            get => _image;
            set
            {
                // The load is started but not awaited, so the setter returns at once. If two
                // assignments come in quick succession, two loads run, and whichever finishes last
                // decides which drawable is shown.
                _image = value;
                UpdateImageAsync().Forget();
            }
        }

        private ICrossImage _image;

        public ICommand ImageLoadedCommand { get; set; }

        public ContactImageView(Context context) : base(context)
        {
        }

        public ContactImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ContactImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            _captionView = FindViewById<TextView>(Resource.Id.contactImageCaption);
            _pictureView = FindViewById<View>(Resource.Id.contactImage);
            _editIconView = FindViewById<ImageView>(Resource.Id.editContactImageIcon);
            _deleteIconView = FindViewById<ImageView>(Resource.Id.deleteContactImageIcon);

            if (_editIconView != null)
            {
                _editIconView.Touch += OnIconTouch;
            }

            if (_deleteIconView != null)
            {
                _deleteIconView.Touch += OnIconTouch;
            }

            var set = this.CreateBindingSet<ContactImageView, ContactImageViewModel>();
            set.Bind(_captionView)
                .For(view => view.Text)
                .To(vm => vm.Caption)
                .OneWay();
            set.Bind(_captionView)
                .For(view => view.Visibility)
                .To(vm => vm.ShowCaption)
                .WithConversion("VisibilityString")
                .OneWay();
            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();
            set.Bind(_editIconView)
                .For("CrossImage")
                .To(vm => vm.ChangeIcon)
                .OneWay();
            set.Bind(_deleteIconView)
                .For("CrossImage")
                .To(vm => vm.DeleteIcon)
                .OneWay();
            set.Bind(_editIconView)
                .For("Click")
                .To(vm => vm.ChangeContactImageCommand)
                .OneWay();
            set.Bind(_deleteIconView)
                .For("Click")
                .To(vm => vm.DeleteContactImageCommand)
                .OneWay();
            set.Bind(_deleteIconView)
                .For(view => view.Visibility)
                .To(vm => vm.DeleteButtonVisible)
                .WithConversion("Visibility")
                .OneWay();
            set.Bind(this)
                .For(view => view.ImageLoadedCommand)
                .To(vm => vm.ImageLoadedCommand)
                .OneWay();
            set.Bind(this)
                .For(view => view.Image)
                .To(vm => vm.AddressImage)
                .OneWay();
            set.Apply();
        }

        private void OnIconTouch(object sender, View.TouchEventArgs eventArgs)
        {
            // A touch with no MotionEvent, or a sender that is not an ImageView, is left alone and
            // not marked handled.
            if (eventArgs.Event is not { Action: var action } || sender is not ImageView view)
            {
                eventArgs.Handled = false;
                return;
            }

            // This gives the same feedback as the action buttons: Down dims the icon to half
            // alpha, Move keeps it dimmed, and Up, Cancel and any other action restore it.
            switch (action)
            {
                case MotionEventActions.Down:
                    view.Alpha = 0.5f;
                    break;

                case MotionEventActions.Move:
                    break;

                default:
                    view.Alpha = 1.0f;
                    break;
            }

            // Handled stays false on every path, so Android still runs the icon's own touch
            // handling, which raises the bound Click command.
            eventArgs.Handled = false;
        }

        private async Task UpdateImageAsync()
        {
            // Image is read before the first await, so each call loads the image that was current
            // when that call started.
            var (drawable, item) = await Image.GetDrawableWithLoadedItemAsync();
            // The command receives the loaded item before the drawable is set. It also receives it
            // when there is no ImageView to show the drawable in.
            ImageLoadedCommand?.Execute(item);

            // After OnDetachedFromWindow has nulled the picture view, a load that finishes later
            // fails this check and its drawable is dropped.
            if (_pictureView is ImageView imageView)
            {
                imageView.SetImageDrawable(drawable);
            }
        }

        protected override void OnDetachedFromWindow()
        {
            // The picture view is disposed and cleared here. The touch handlers are removed so the
            // icons stop referencing this view, and only another SetBindings call adds them back.
            _pictureView?.Dispose();
            _pictureView = null;

            if (_editIconView != null)
            {
                _editIconView.Touch -= OnIconTouch;
            }

            if (_deleteIconView != null)
            {
                _deleteIconView.Touch -= OnIconTouch;
            }

            base.OnDetachedFromWindow();
        }
    }
}
