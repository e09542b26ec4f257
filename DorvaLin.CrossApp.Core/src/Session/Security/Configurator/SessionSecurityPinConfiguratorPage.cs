/*
 * Runs a two-step PIN setup page whose content is logo, title, PIN input, error label and back
 * link, separated by spacers. Every PIN change drives a small state machine held in _enteredPin. A
 * full first entry is remembered and the input is cleared for confirmation. A matching second
 * entry closes the page with a PIN security, while a different one resets the state and shows an
 * error. Unloading detaches the PIN handler and the back link's command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Standard;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.CrossApp.Core.Pages;
using DorvaLin.CrossApp.Core.Pages.Controls;

namespace DorvaLin.CrossApp.Core.Session.Security.Configurator
{
    /// <summary>
    /// Sets up PIN security: the PIN is entered, then entered again to confirm; a mismatch starts
    /// over. Closing without a confirmed PIN gives no security (null).
    /// </summary>
    public class SessionSecurityPinConfiguratorPage : CrossAppControlPage<ISessionSecurity>
    {
        /// <summary>
        /// Only a PIN of exactly this many characters is evaluated; shorter input just waits for
        /// more digits.
        /// </summary>
        private const int PIN_LENGTH = 4;

        private readonly ICrossAppControlFactory _crossAppControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;

        private ICrossAppTitleWithIconControl _title;
        private ICrossAppPinInputControl _pinInput;
        private ICrossAppLabelControl _errorLabel;
        private ICrossAppLinkControl _backLink;

        /// <summary>
        /// Null while waiting for the first entry; holds the first PIN while the confirmation is
        /// being typed.
        /// </summary>
        private string _enteredPin;

        public SessionSecurityPinConfiguratorPage(ICrossAppControlFactory crossAppControlFactory,
                                                  ICrossControlFactory crossControlFactory)
        {
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
        }

        /// <summary>
        /// CreateContent is an iterator, so _pinInput and the other control fields are set only as
        /// its sequence is enumerated; before that this returns null.
        /// </summary>
        public override ICrossControl DefaultFocusedControl => _pinInput;

        public override bool CaptureNativeBackAction => true;

        /// <summary>
        /// The native back action goes the same way as the back link, through RequestClose, and a
        /// new command is created on each read.
        /// </summary>
        public override ICommand NativeBackCommand => new SimpleCommand(RequestClose);

        public override IEnumerable<ICrossControl> CreateContent()
        {
            yield return _crossAppControlFactory.CreateLogo();
            yield return CreateSpacer(24);
            yield return CreateTitle();
            yield return CreateSpacer(24);
            yield return CreatePinInput();
            yield return CreateSpacer(12);
            yield return CreateErrorLabel();
            yield return CreateSpacer(12);
            yield return CreateBackLink();
        }

        private ICrossControl CreateTitle()
        {
            _title = _crossAppControlFactory.CreateTitleWithIcon();
            _title.Text = Strings.SecurityConfigurationPinTitleEnter;
            _title.Icon = CrossImage.FromResource("security_lock_small");
            return _title;
        }

        private ICrossControl CreatePinInput()
        {
            _pinInput = _crossAppControlFactory.CreatePinInput();
            _pinInput.PinChanged += OnPinChanged;
            return _pinInput;
        }

        private ICrossControl CreateErrorLabel()
        {
            _errorLabel = _crossAppControlFactory.CreateLabel();
            _errorLabel.Font = CrossFont.Create(CrossFontSize.Small, CrossFontStyle.Regular);
            _errorLabel.TextColor = DorvaLin.Core.Base.Resource.Colors.AppControlInputErrorColor;
            _errorLabel.Text = " ";
            return _errorLabel;
        }

        private ICrossControl CreateBackLink()
        {
            _backLink = _crossAppControlFactory.CreateLink();
            _backLink.Caption = Strings.SecurityConfigurationBackButton;
            _backLink.Command = new SimpleCommand(RequestClose);
            return _backLink;
        }

        private ICrossSpacerControl CreateSpacer(int height)
        {
            var spacer = _crossControlFactory.CreateSpacer();
            spacer.Height = new CrossDimension(height);
            return spacer;
        }

        private void OnPinChanged(object sender, EventArgs eventArgs)
        {
            var pin = _pinInput.Pin ?? string.Empty;
            // An empty PIN returns here. So if clearing the input below raises this event, the
            // mismatch error stays shown until the next digit is typed.
            if (pin.Length == 0)
            {
                return;
            }

            // The first digit typed after an error removes the error marking and blanks the label
            // again.
            if (_pinInput.HasError)
            {
                _pinInput.HasError = false;
                _errorLabel.Text = " ";
            }

            if (pin.Length != PIN_LENGTH)
            {
                return;
            }

            if (_enteredPin == null)
            {
                // First entry: ask for the same PIN again.
                _enteredPin = pin;
                _title.Text = Strings.SecurityConfigurationPinTitleConfirm;
                _pinInput.Pin = string.Empty;
                return;
            }

            // Plain string equality decides the result. For example, a first entry "1234" with
            // confirmation "1234" closes the page with that PIN, while "1243" takes the mismatch
            // path.
            if (_enteredPin == pin)
            {
                RequestCloseWithResult(new PinSessionSecurity(pin));
                return;
            }

            // Mismatch: start over with a new first entry.
            _enteredPin = null;
            _title.Text = Strings.SecurityConfigurationPinTitleEnter;
            _pinInput.Pin = string.Empty;
            _pinInput.HasError = true;
            _errorLabel.Text = Strings.SecurityConfigurationPinMismatchError;
        }

        public override void OnUnload()
        {
            // The null check covers an unload before the content was enumerated, when no input has
            // been created yet.
            if (_pinInput != null)
            {
                _pinInput.PinChanged -= OnPinChanged;
            }
            _pinInput = null;
            if (_backLink != null)
            {
                _backLink.Command = null;
            }
            _backLink = null;

            base.OnUnload();
        }
    }
}
