/*
 * Password field stacked above a checkbox that toggles whether the password is readable. The text,
 * error state and checkbox label pass straight through to the child views. Child events are
 * forwarded as PasswordChanged and Finished only while the control is attached to a window,
 * because handlers are added on attach and removed on detach. The checkbox drives
 * SetPasswordReadableState through the same attach-time wiring.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.Android.Core.Login.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Controls.Standard;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Android.Core.Views.Controls.App
{
    public class AppPasswordInputControl : LinearLayout, ICrossAppPasswordInputControl
    {
        #region Private fields

        private LoginInputView _passwordInput;
        private CheckboxControl _checkbox;

        #endregion


        #region Public properties

        public bool Visible { get => Visibility == ViewStates.Visible; set => Visibility = value ? ViewStates.Visible : ViewStates.Gone; }


        /// <summary>
        /// Setting this while detached still reaches the input, but any TextChanged it causes isn't
        /// forwarded, because the handlers are off.
        /// </summary>
        public string Password { get => _passwordInput.Text; set => _passwordInput.Text = value; }


        public bool HasError { get => _passwordInput.HasError; set => _passwordInput.HasError = value; }


        public string TogglePasswordVisibilityLabel { get => _checkbox.Label; set => _checkbox.Label = value; }

        #endregion


        #region Public events

        public event EventHandler PasswordChanged;

        public event EventHandler Finished;

        #endregion


        #region Construction and destruction

        public AppPasswordInputControl(Context context) : base(context)
        {
            SetupViews();
        }


        /// <summary>
        /// Sets up views for this appcontrol
        /// </summary>
        private void SetupViews()
        {
            Orientation = Orientation.Vertical;

            _passwordInput = new LoginInputView(Context);
            _passwordInput.IsPassword = true;
            // With the Go action, the input's Finished event is forwarded as this control's
            // Finished.
            _passwordInput.ImeOptions = ImeAction.Go;

            var passwordInputLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                                                          ViewGroup.LayoutParams.WrapContent);
            _passwordInput.LayoutParameters = passwordInputLayoutParams;
            AddView(_passwordInput);

            _checkbox = new CheckboxControl(Context)
            {
                LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
            };
            var spacing = Context.ConvertPointsToPixels(Dimensions.AppControlPasswordInputCheckboxSpacing);
            // Top padding spaces the checkbox below the input.
            _checkbox.SetPadding(0, spacing, 0, 0);
            AddView(_checkbox);

            // The change handler isn't attached yet, so the masked state is applied here directly
            // to match the unchecked box.
            _checkbox.Checked = false;
            SetPasswordReadableState(_checkbox.Checked);
        }

        #endregion


        #region Event handling

        private void OnPasswordEntered(object sender, EventArgs eventArgs)
        {
            Finished?.Invoke(this, EventArgs.Empty);
        }


        private void OnPasswordChanged(object sender, EventArgs eventArgs)
        {
            PasswordChanged?.Invoke(this, EventArgs.Empty);
        }


        private void OnCheckedStateChanged(object sender, EventArgs e)
        {
            SetPasswordReadableState(_checkbox.Checked);
        }


        private void SetPasswordReadableState(bool showPassword)
        {
            // True shows the password as plain text; false masks it.
            _passwordInput.PasswordVisible = showPassword;
        }

        #endregion


        #region View lifecycle

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Handlers live only while attached; events the children raise while detached are not
            // forwarded.
            _passwordInput.Finished     += OnPasswordEntered;
            _passwordInput.TextChanged  += OnPasswordChanged;

            _checkbox.CheckedStateChanged += OnCheckedStateChanged;
        }


        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            // Mirrors OnAttachedToWindow, so repeated attach and detach cycles don't stack
            // handlers.
            _passwordInput.Finished     -= OnPasswordEntered;
            _passwordInput.TextChanged  -= OnPasswordChanged;

            _checkbox.CheckedStateChanged -= OnCheckedStateChanged;
        }

        #endregion
    }
}
