/*
 * Provides one decimal field of an opportunity position: a caption, a read-only text and an edit
 * text that replace each other as focus comes and goes. Bindings to a DecimalFieldViewModel supply
 * the texts, the editor, the editing commands and the input state. The input state drives whether
 * the edit text is enabled and read-only, and what colours the texts use. When the keyboard's Next
 * action fires, focus follows the NextFocusableView chain set by the wrap layout and skips
 * disabled fields. The desired width is reported to the layout for column sizing.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget.View;
using BaseResource = DorvaLin.Core.Base.Resource;

namespace DorvaLin.Android.Core.Views.Widget.Opportunity
{
    [Register("dorvaLin.android.core.views.widget.opportunity.OpportunityPositionItemEditableField")]
    public class OpportunityPositionItemEditableField : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
	{
		/// <summary>
		/// The field must be wide enough to show this sample text.
		/// </summary>
		private const string MUST_FIT_TEXT = "20000000";

		/// <summary>
		/// The measured width is static, so one value, measured with the first instance's paint,
		/// serves every instance. Zero means it has not been measured yet.
		/// </summary>
		private static int _widthOfMustFitText;

	    private FieldValueEditText _valueView;

		private TextView _valueShowOnly;
		private TextView _caption;
	    private FieldInputState _inputState;
		public event EventHandler<FocusChangeEventArgs> ValueViewFocusChange;
		public DecimalFieldViewModel Field
		{
			get
			{
				// Reads the data context of the current binding context. It is null when no
				// bindings exist or when the context is not a DecimalFieldViewModel.
				return BindingContext?.DataContext as DecimalFieldViewModel;
			}
			set
			{
				// Old bindings are cleared before new ones are built. Assigning null therefore
				// only removes bindings, and the getter then still returns the old data context.
				BindingContext?.ClearAllBindings();
				if (value != null)
				{
                    SetBindings(value);
				}
			}
		}

		public View NextFocusableView { private get; set; }

		public OpportunityPositionItemEditableField(Context context) : base(context)
		{
			Initialize();
		}

		public OpportunityPositionItemEditableField(Context context, IAttributeSet attrs): base(context, attrs)
		{
			Initialize();
		}

		public OpportunityPositionItemEditableField(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			Initialize();
		}

		private void Initialize()
		{
			Inflate(Context, Resource.Layout.Widget_ListItem_OpportunityPositionItem_EditableField, this);
			Focusable = true;
			FocusableInTouchMode = true;
			Clickable = true;
			_caption = FindViewById<TextView>(Resource.Id.caption);
			_valueShowOnly = FindViewById<TextView>(Resource.Id.valueShowOnly);
			_valueView = FindViewById<FieldValueEditText>(Resource.Id.value);
			// Handlers are attached here as well as in OnAttachedToWindow, which removes them
			// first so that they are never attached twice.
			_valueView.FocusChange += ValueViewOnFocusChange;
			_valueView.EditorAction += ValueViewOnEditorAction;
		}

		private void ValueViewOnFocusChange(object sender, FocusChangeEventArgs focusChangeEventArgs)
		{
			ValueViewFocusChange?.Invoke(sender, focusChangeEventArgs);
			if (!focusChangeEventArgs.HasFocus)
			{
				OnLostFocus();
			}
		}

		/// <summary>
		/// Switches back to the read-only text and the normal caption colour, then relays out the
		/// content because the visible child changed.
		/// </summary>
		private void OnLostFocus()
		{
			_valueView.Visibility = ViewStates.Gone;
			_valueShowOnly.Visibility = ViewStates.Visible;
			_caption.SetTextColor(BaseResource.Colors.FieldWidgetCaption);
			this.RelayoutContent();
		}

		private void ValueViewOnEditorAction(object sender, TextView.EditorActionEventArgs editorActionEventArgs)
		{
			if (editorActionEventArgs.ActionId == ImeAction.Next)
			{
				// Next moves to the next enabled field. When no such field exists, focus is
				// cleared so the edit text closes.
				var nextAvailableView = GetNextAvailableView();
				if (nextAvailableView != null)
				{
					nextAvailableView.RequestFocus();
				}
				else
				{
					_valueView.ClearFocus();
				}
			}
		}

		private View GetNextAvailableView()
		{
			// The walk skips only disabled editable fields. Any other kind of view is returned as
			// it is. The walk ends at null when the chain runs out.
			var nextView = NextFocusableView;
			while (nextView != null)
			{
				var widget = nextView as OpportunityPositionItemEditableField;
				if (widget == null || widget.InputState != FieldInputState.Disabled)
				{
					return nextView;
				}
				nextView = widget.NextFocusableView;
			}
			return null;
		}

		public int GetDesiredWidth()
		{
            // The field is as wide as its caption or the sample number, whichever is wider in
            // pixels.
            return Math.Max(GetWithOfMustFixText(), CalculteCaptionWidth());
		}

		private int CalculteCaptionWidth()
		{
            var caption = FindViewById<TextView>(Resource.Id.caption);

            return (int)caption.Paint.MeasureText(caption.Text);
		}

	    private int GetWithOfMustFixText()
	    {
            // The width is measured once per process. If the measurement returns 0, it is measured
            // again on each call.
            if (_widthOfMustFitText == 0)
            {
                var value = FindViewById<TextView>(Resource.Id.value);
                _widthOfMustFitText = (int) value.Paint.MeasureText(MUST_FIT_TEXT);
            }

            return _widthOfMustFitText;
	    }

	    public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
		{
			// A new binding context is created for each call, so bindings from an earlier view
			// model do not carry over.
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<OpportunityPositionItemEditableField, DecimalFieldViewModel>();

			set.Bind(_caption).For(v => v.Text).To(vm => vm.Title).OneWay();
			set.Bind(_valueShowOnly).For(v => v.Text).To(vm => vm.StringValue).OneWay();
			set.Bind(_valueView).For(view => view.ValueEditor).To(vm => vm.ValueEditor).OneWay();
			set.Bind(_valueView).For(view => view.EditingStartedCommand).To(vm => vm.EditingStartedCommand).OneWay();
			set.Bind(_valueView).For(view => view.EditingFinishedCommand).To(vm => vm.EditingFinishedCommand).OneWay();
			set.Bind(this).For(t => t.InputState).To(vm => vm.InputState).OneWay();

			set.Apply();

		}

		public override bool RequestFocus(FocusSearchDirection direction, Rect previouslyFocusedRect)
		{
			// A disabled field refuses focus, so GetNextAvailableView and the layout's focus
			// search pass over it.
			if (InputState == FieldInputState.Disabled)
			{
				return false;
			}

			// The edit text is shown before it is asked for focus. Otherwise it would still be
			// Gone and could not take focus.
			OnGetFocus();
			if (_valueView?.RequestFocus() ?? false)
			{
				// Posting defers the keyboard until after the current message, once the focus
				// change has settled.
				Post(() =>
				{
					_valueView.ShowKeyboard();
				});
			}
			return false;
		}

		private void OnGetFocus()
		{
			_valueView.Visibility = ViewStates.Visible;
			_valueShowOnly.Visibility = ViewStates.Gone;
			_caption.SetTextColor(BaseResource.Colors.FieldWidgetCaptionFocused);
            this.RelayoutContent();
		}

        public void SelectAll()
        {
            _valueView?.SelectAll();
        }

	    public FieldInputState InputState
	    {
	        get { return _inputState; }
	        set
	        {
	            var oldState = _inputState;
                _inputState = value;
                UpdateInputState(oldState);
	        }
	    }

	    protected virtual void UpdateInputState(FieldInputState oldInputState)
	    {
	        UpdateEnabledState();
	        UpdateReadOnlyState();
            UpdateEditTextColor();
            UpdateReadTextColor();

	        // Selecting all text happens only when a field that already has focus changes from
	        // read-only to editable, so the user can overwrite the value at once.
	        if (oldInputState == FieldInputState.ReadOnly && InputState == FieldInputState.Editable && _valueView.IsFocused)
	        {
	            SelectAll();
	        }
	    }

	    private void UpdateEnabledState()
	    {
	        _valueView.Enabled = !(InputState == FieldInputState.Disabled);
	    }

	    private void UpdateReadOnlyState()
	    {
	        // The edit text is read-only in both the ReadOnly and the Disabled states.
	        _valueView.Readonly = InputState == FieldInputState.Editable ? false : true;
	    }

        private void UpdateEditTextColor()
        {
            // Only the ReadOnly state gets the fixed disabled colour. The Editable and Disabled
            // states use the colour selector, which resolves by view state, such as enabled.
            if (InputState == FieldInputState.ReadOnly)
            {
                _valueView.SetTextColor(BaseResource.Colors.FieldWidgetDisabledText);
            }
            else
            {
                var colorStates = ContextCompat.GetColorStateList(Context, Resource.Color.FieldWidgetValueTextSelector);
                _valueView.SetTextColor(colorStates);
            }
        }

	    private void UpdateReadTextColor()
	    {
	        // Only the Editable state shows the read-only text in the normal value colour.
	        if (InputState == FieldInputState.Editable)
	        {
	            _valueShowOnly.SetTextColor(BaseResource.Colors.FieldWidgetValueText);
	        }
	        else
	        {
	            _valueShowOnly.SetTextColor(BaseResource.Colors.FieldWidgetDisabledText);
	        }
	    }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            if (_valueView != null)
            {
                // Each handler is removed before it is added, so repeated attaches or the
                // subscription from Initialize leave exactly one handler.
                _valueView.FocusChange -= ValueViewOnFocusChange;
                _valueView.EditorAction -= ValueViewOnEditorAction;
                _valueView.FocusChange += ValueViewOnFocusChange;
                _valueView.EditorAction += ValueViewOnEditorAction;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            if (_valueView != null)
            {
                _valueView.FocusChange -= ValueViewOnFocusChange;
                _valueView.EditorAction -= ValueViewOnEditorAction;
            }
        }
	}
}
