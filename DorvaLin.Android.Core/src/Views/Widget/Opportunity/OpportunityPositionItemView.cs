/*
 * Shows one opportunity position row that switches between a read container of plain text fields
 * and an edit container of four editable fields, driven by an EditMode bound from the view model.
 * SetBindings must be called first: it finds the child views, hooks their focus events and binds
 * captions, indents, colors, flags and field view models. Changing EditMode after its first value
 * runs a staged fade-and-slide animation whose end action swaps container visibility; the first
 * value only sets visibility. When focus leaves all edit fields the view executes
 * SwitchToReadModeCommand, and Dispose unhooks the focus handlers.
 */
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using System.Windows.Input;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Opportunity;

namespace DorvaLin.Android.Core.Views.Widget.Opportunity
{
    [Register("dorvaLin.android.core.views.widget.opportunity.OpportunityPositionItemView")]
    public sealed class OpportunityPositionItemView : OpportunityPositionBaseItemView
    {
        private const int FADE_ANIMATION_DURATION = 300;
        private const int TRANSLATE_ANIMATION_DURATION = 600;

        private TextView _caption;
        private TextView _productId;
        private OpportunityPositionItemEditableField _quantityEdit;
        private OpportunityPositionItemEditableField _priceEdit;
        private OpportunityPositionItemEditableField _discountEdit;
        private OpportunityPositionItemEditableField _sumEdit;
        private ImageView _pencil;
        private ColorStateList _defaultCaptionColors;

        private ViewGroup _readContainer;
        private ViewGroup _editContainer;

        private bool _valueEditHasFocus;

        /// <summary>
        /// Null until the view model sends a first value; ShowHideContainers does nothing while it
        /// is null.
        /// </summary>
        private bool? _editMode;
        private bool _isEditable;
        private bool _isOptional;

        public ICommand SwitchToReadModeCommand { get; set; }

        public bool? EditMode
        {
            get { return _editMode; }

            set
            {
                bool? oldValue = _editMode;
                // Null is ignored, so EditMode never goes back to null, and repeating the current
                // value neither re-lays out nor re-animates.
                if (_editMode == value || !value.HasValue)
                {
                    return;
                }
                _editMode = value;
                // Only the first non-null value arrives with oldValue null, so it is applied
                // without animation; later changes animate.
                EditModeChanged(_editMode.Value, oldValue.HasValue);
            }
        }

        public bool IsEditable
        {
            get => _isEditable;

            set
            {
                _isEditable = value;
                SetCaptionColor();
            }
        }

        /// <summary>
        /// If the item is neither editable nor optional, the caption's original colors are
        /// restored.
        /// </summary>
        private void SetCaptionColor()
        {
            // Editable takes precedence over optional, which takes precedence over the colors
            // saved in Initialize.
            if (IsEditable)
            {
                _caption.SetTextColor(Colors.OpportunityPositionListItemNavigableCaptionColor.ToAndroidColor());
            }
            else if (IsOptional)
            {
                _caption.SetTextColor(Colors.OpportunityPositionListItemGreyTextColor.ToAndroidColor());
            }
            else if (_defaultCaptionColors != null)
            {
                _caption.SetTextColor(_defaultCaptionColors);
            }
        }

        public bool IsOptional
        {
            get => _isOptional;

            set
            {
                _isOptional = value;
                // Both fonts are loaded from assets on every set; optional items get the light
                // italic face on caption and product ID, others the light regular one.
                var fontReadMode = Typeface.CreateFromAsset(Context.Assets, "fonts/Lato-Light.ttf");
                var fontOptionalMode = Typeface.CreateFromAsset(Context.Assets, "fonts/Lato-LightItalic.ttf");
                var selectedFont = _isOptional ? fontOptionalMode : fontReadMode;
                var typeFaceStyle = _isOptional ? TypefaceStyle.Italic : TypefaceStyle.Normal;
                _caption.SetTypeface(selectedFont, typeFaceStyle);
                _productId.SetTypeface(selectedFont, typeFaceStyle);
                // Re-applied because being optional changes the caption color only when the item
                // is not editable.
                SetCaptionColor();
            }
        }

        public EditText ProductSearchEditView { get; set; }

        public OpportunityPositionItemView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            // Lets the row itself take focus, also in touch mode.
            Clickable = true;
            Focusable = true;
            FocusableInTouchMode = true;
        }

        public override void SetBindings()
        {
            // Must run before the binding set is built, since the bindings target the fields it
            // assigns.
            Initialize();

            var set = this.CreateBindingSet<OpportunityPositionItemView, PositionItemViewModel>();

            set.Bind(_caption).For(item => item.Text).To(vm => vm.Caption).OneWay();
            set.Bind(_productId).For(item => item.Text).To(vm => vm.ProductIDText).OneWay();
            set.Bind(this).For(view => view.EditMode).To(vm => vm.EditMode).OneWay();

            set.Bind(this).For(view => view.AdditionalIndentWidth).To(vm => vm.AdditionalIndentWidth).OneWay();
            set.Bind(this).For(view => view.GroupIndentWidth).To(vm => vm.GroupIndentWidth).OneWay();
            set.Bind(this).For(view => view.GroupColors).To(vm => vm.GroupColors).OneWay();
            set.Bind(this).For(view => view.IsEditable).To(vm => vm.IsEditable).OneWay();
            set.Bind(this).For(view => view.IsOptional).To(vm => vm.IsOptional).OneWay();

            ReadBindings(set);
            EditBindings(set);

            set.Apply();
        }

        private void ReadBindings(MvxFluentBindingDescriptionSet<OpportunityPositionItemView, PositionItemViewModel> set)
        {
            var quantityRead = FindViewById<TextView>(Resource.Id.opportunityPositionQuantityRead);
            var priceRead = FindViewById<TextView>(Resource.Id.opportunityPositionPriceRead);
            var discountRead = FindViewById<TextView>(Resource.Id.opportunityPositionDiscountRead);
            var sumRead = FindViewById<TextView>(Resource.Id.opportunityPositionSumRead);

            set.Bind(quantityRead).For(item => item.Text).To(vm => vm.QuantityText).OneWay();
            set.Bind(priceRead).For(item => item.Text).To(vm => vm.ProductPrice).OneWay();
            set.Bind(discountRead).For(item => item.Text).To(vm => vm.DiscountText).OneWay();
            set.Bind(sumRead).For(item => item.Text).To(vm => vm.SumText).OneWay();
        }

        private void EditBindings(MvxFluentBindingDescriptionSet<OpportunityPositionItemView, PositionItemViewModel> set)
        {
            // Field view model indices map as 0 quantity, 1 discount, 2 price, 3 sum, which
            // differs from the field declaration order; these bindings use the default mode,
            // unlike the one-way ones around them.
            set.Bind(_quantityEdit).For(item => item.Field).To(vm => vm.FieldViewModels[0]);
            set.Bind(_discountEdit).For(item => item.Field).To(vm => vm.FieldViewModels[1]);
            set.Bind(_priceEdit).For(item => item.Field).To(vm => vm.FieldViewModels[2]);
            set.Bind(_sumEdit).For(item => item.Field).To(vm => vm.FieldViewModels[3]);

            set.Bind(_pencil).For("CrossImage").To(vm => vm.EditIcon).OneWay();

            // The pencil's visibility follows EditMode through the Visibility converter, while
            // PlaySwitchModeAnimation separately fades its alpha.
            set.Bind(_pencil).For(item => item.Visibility).To(vm => vm.EditMode).WithConversion("Visibility");

            set.Bind(_pencil).For("Click").To(vm => vm.OpenEditFormCommand).OneWay();

            set.Bind(this).For(view => view.SwitchToReadModeCommand).To(vm => vm.SwitchToReadModeCommand).OneWay();
        }

        /// <summary>
        /// Find children
        /// </summary>
        private void Initialize()
        {
            _caption = FindViewById<TextView>(Resource.Id.opportunityPositionCaption);
            _defaultCaptionColors = _caption.TextColors;
            _productId = FindViewById<TextView>(Resource.Id.opportunityPositionProductId);

            _quantityEdit = FindViewById<OpportunityPositionItemEditableField>(Resource.Id.opportunityPositionQuantityEdit);
            _quantityEdit.ValueViewFocusChange += OnEditFieldFocusChanged;

            _priceEdit = FindViewById<OpportunityPositionItemEditableField>(Resource.Id.opportunityPositionPriceEdit);
            _priceEdit.ValueViewFocusChange += OnEditFieldFocusChanged;

            _discountEdit = FindViewById<OpportunityPositionItemEditableField>(Resource.Id.opportunityPositionDiscountEdit);
            _discountEdit.ValueViewFocusChange += OnEditFieldFocusChanged;

            _sumEdit = FindViewById<OpportunityPositionItemEditableField>(Resource.Id.opportunityPositionSumEdit);
            _sumEdit.ValueViewFocusChange += OnEditFieldFocusChanged;
            // ProductSearchEditView is read here, so it must be set before SetBindings; the value
            // held at that moment is what the sum field receives.
            _sumEdit.NextFocusableView = ProductSearchEditView;

            _readContainer = FindViewById<ViewGroup>(Resource.Id.readModeFieldContainer);
            _editContainer = FindViewById<ViewGroup>(Resource.Id.editModeFieldContainer);

            _pencil = FindViewById<ImageView>(Resource.Id.opportunityPositionPencil);
        }

        private void OnEditFieldFocusChanged(object sender, FocusChangeEventArgs e)
        {
            // Gaining focus marks an edit field as active and selects its whole value so typing
            // replaces it.
            if (e.HasFocus)
            {
                _valueEditHasFocus = true;
                var view = sender as OpportunityPositionItemEditableField;
                view?.SelectAll();
            }
            else
            {
                _valueEditHasFocus = false;
                // this is necessary since _quantity with IME.ACTION_NEXT and _priceEdit would set this to true
                Post(() =>
                {
                    // Runs after the current focus change settles: if another edit field gained
                    // focus meanwhile, its handler set the flag back to true and the row stays in
                    // edit mode; read mode is requested only when focus has left all four fields.
                    if (!_valueEditHasFocus)
                    {
                        SwitchToReadModeCommand?.Execute(null);
                    }
                });
            }
        }

        private void EditModeChanged(bool editMode, bool animate)
        {
            if (!animate)
            {
                ShowHideContainers();
            }
            else if (editMode)
            {
                // Entering edit mode: the read container waits 300 ms and fades out over 300 ms,
                // then the edit container slides and fades in from 600 to 1200 ms while the pencil
                // goes from transparent to opaque.
                PlaySwitchModeAnimation(_readContainer, _editContainer, 0, FADE_ANIMATION_DURATION);
            }
            else
            {
                // Leaving edit mode starts at once: the edit container fades out by 300 ms, the
                // read container comes in from 300 to 900 ms and the pencil fades from opaque to
                // transparent.
                PlaySwitchModeAnimation(_editContainer, _readContainer, 1, 0);
            }
        }

        private void PlaySwitchModeAnimation(View containerToHide, View containerToShow,
            float pencilOriginalAlpha, long initialDelay)
        {
            containerToHide.Alpha = 1;
            containerToShow.Alpha = 0;
            // Starts the incoming container one of its own heights above its place, so
            // TranslationY(0) slides it down into position.
            containerToShow.TranslationY = -containerToShow.Height;
            _pencil.Alpha = pencilOriginalAlpha;

            // This is a hack to make animation perform before measurements from WrapLayout.OnMeasure are done
            containerToShow.Visibility = ViewStates.Gone;

            // The hide fade ends exactly when the show animations start, and its end action makes
            // the incoming container visible at that moment.
            containerToHide.Animate()
                .SetStartDelay(initialDelay)
                .SetDuration(FADE_ANIMATION_DURATION)
                .Alpha(0)
                .WithEndAction(new Java.Lang.Runnable(ShowHideContainers));

            // Both Animate calls on this view act on the same property animator, so the alpha and
            // translation run together with one delay and duration.
            containerToShow.Animate()
                .SetStartDelay(FADE_ANIMATION_DURATION + initialDelay)
                .SetDuration(TRANSLATE_ANIMATION_DURATION)
                .Alpha(1);

            containerToShow.Animate()
                .SetStartDelay(FADE_ANIMATION_DURATION + initialDelay)
                .SetDuration(TRANSLATE_ANIMATION_DURATION)
                .TranslationY(0);

            _pencil.Animate()
                .SetStartDelay(FADE_ANIMATION_DURATION + initialDelay)
                .SetDuration(TRANSLATE_ANIMATION_DURATION)
                .Alpha(1 - pencilOriginalAlpha);
        }

        private void ShowHideContainers()
        {
            // Before the first EditMode value the visibility stays as the layout defined it.
            if (!EditMode.HasValue)
                return;

            _editContainer.Visibility = EditMode.Value ? ViewStates.Visible : ViewStates.Gone;
            _readContainer.Visibility = EditMode.Value ? ViewStates.Gone : ViewStates.Visible;

            // Returning to read mode re-lays out the read container's content; entering edit mode
            // focuses the quantity field, which through OnEditFieldFocusChanged selects its value
            // and marks edit focus.
            if (!EditMode.Value)
            {
                _readContainer.RelayoutContent(false);
            }
            else
            {
                _quantityEdit.RequestFocus();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Null checks cover disposal of a view whose SetBindings, and so Initialize, never
                // ran.
                if (_quantityEdit != null)
                {
                    _quantityEdit.ValueViewFocusChange -= OnEditFieldFocusChanged;
                }
                if (_discountEdit != null)
                {
                    _discountEdit.ValueViewFocusChange -= OnEditFieldFocusChanged;
                }
                if (_priceEdit != null)
                {
                    _priceEdit.ValueViewFocusChange -= OnEditFieldFocusChanged;
                }
                if (_sumEdit != null)
                {
                    _sumEdit.ValueViewFocusChange -= OnEditFieldFocusChanged;
                }
            }

            base.Dispose(disposing);
        }
    }
}
