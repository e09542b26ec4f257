/*
 * Shows one section of the external permissions editor: a caption, a watermark caption, a tag
 * container of item strings, an edit button and an input line. The recycler that hosts the section
 * inflates it and then calls CreateBindings. That method looks up the child views and binds the
 * section's own Items, Editable and Click to the view model. The Items and Editable setters then
 * push each value into the child views. The binding context is created with the view and cleared
 * on dispose.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.External
{
    [Register("dorvaLin.android.core.views.widget.permissions.external.ExternalPermissionsEditSectionView")]
    public class ExternalPermissionsEditSectionView : ConstraintLayout, IBindingOwnerAdapterItem
    {
        private readonly IMvxBindingContext _bindingContext = new MvxBindingContext();

        public IMvxBindingContext BindingContext
        {
            get { return _bindingContext; }
            // The setter is ignored on purpose, so the context created with the view is used for
            // its whole life, and assignments from outside have no effect.
            set { }
        }

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }

        private TextView _captionView;

        private TextView _captionWatermarkView;

        private TagContainerView _itemContainerView;

        private ImageView _editButtonView;

        private InputLineView _inputLineView;

        public ExternalPermissionsEditSectionView(Context context)
            : base(context)
        {
        }

        public ExternalPermissionsEditSectionView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ExternalPermissionsEditSectionView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// CreateBindings must run after the layout is inflated, because the child lookups need the
        /// inflated children. Until it runs, the Items and Editable setters only store their
        /// values, since every child field is still null.
        /// </summary>
        public void CreateBindings()
        {
            _captionView = FindViewById<TextView>(Resource.Id.caption);
            _captionWatermarkView = FindViewById<TextView>(Resource.Id.captionWatermark);
            _editButtonView = FindViewById<ImageView>(Resource.Id.editButton);
            _itemContainerView = FindViewById<TagContainerView>(Resource.Id.itemContainer);
            _inputLineView = FindViewById<InputLineView>(Resource.Id.inputLine);

            var set = this.CreateBindingSet<ExternalPermissionsEditSectionView, ExternalPermissionsEditSectionViewModel>();

            set.Bind(_captionView).For(view => view.Text).To(vm => vm.Caption).OneWay();
            set.Bind(_captionWatermarkView).For(view => view.Text).To(vm => vm.Caption).OneWay();
            // Items and Editable are bound to this view itself, so their setters spread each new
            // value to the tag container, the captions, the edit button and the input line.
            set.Bind(this).For(view => view.Items).To(vm => vm.Items).OneWay();
            set.Bind(this).For(view => view.Editable).To(vm => vm.Editable).OneWay();
            // A click anywhere on the section runs EditCommand.
            set.Bind(this).For("Click").To(vm => vm.EditCommand).OneWay();

            set.Apply();
        }

        public IReadOnlyList<string> Items
        {
            get { return _items; }
            set
            {
                _items = value;

                if (_itemContainerView != null)
                {
                    _itemContainerView.Tags = value;
                }

                if (_captionView != null)
                {
                    // The caption and the watermark take turns. With one or more items the caption
                    // shows and the watermark hides; with none it is the reverse. Invisible rather
                    // than Gone keeps their space in the layout.
                    _captionView.Visibility = value.Any() ? ViewStates.Visible : ViewStates.Invisible;
                }

                if (_captionWatermarkView != null)
                {
                    _captionWatermarkView.Visibility = value.Any() ? ViewStates.Invisible : ViewStates.Visible;
                }
            }
        }

        public bool Editable
        {
            get { return _editable; }
            set
            {
                _editable = value;

                if (value)
                {
                    // A null filter removes the disabled tint, so the edit button shows its normal
                    // colour.
                    _editButtonView?.SetColorFilter(null);
                }
                else
                {
                    _editButtonView?.SetColorFilter(Colors.FieldWidgetActionButtonDisabledTintColor.ToAndroidColor());
                }

                if (_inputLineView != null)
                {
                    // The input line's enabled state follows the stored Editable value.
                    _inputLineView.Enabled = _editable;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the bindings when disposing stops view model updates from reaching this
                // view after it is gone.
                BindingContext?.ClearAllBindings();
            }
            base.Dispose(disposing);
        }

        #region Private Fields

        private IReadOnlyList<string> _items;

        /// <summary>
        /// A section starts as editable until a binding sets otherwise.
        /// </summary>
        private bool _editable = true;

        #endregion
    }
}
