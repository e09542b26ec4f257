using VelreRa.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Standard;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.CrossApp.Core.Pages;
using DorvaLin.CrossApp.Core.Pages.Controls;

namespace DorvaLin.CrossApp.Core.Session.Security.Verifier
{
    /// <summary>
    /// This page implements simple verification of PIN session security option.
    /// </summary>
    public class SessionSecurityPinVerifierPage : CrossAppControlPage<SessionSecurityVerificationResult>
    {
        /// <summary>
        /// Number of digits in PIN code.
        /// </summary>
        private const int PIN_LENGTH = 4;

        /// <summary>
        /// Maximum number of failed verification attempts without activating lockout timeout.
        /// </summary>
        private const int MAX_FAILED_VERIFICATIONS = 3;

        /// <summary>
        /// Factory which creates additional application controls.
        /// </summary>
        private readonly ICrossAppControlFactory _crossAppControlFactory;

        /// <summary>
        /// Factory which creates basic UI controls.
        /// </summary>
        private readonly ICrossControlFactory _crossControlFactory;

        /// <summary>
        /// Application-level states.
        /// </summary>
        private readonly IApplicationStates _applicationStates;

        /// <summary>
        /// Informs about current date and time.
        /// </summary>
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        /// <summary>
        /// Dispatcher which dispatches actions (i.e. request page refresh) to a main / UI thread.
        /// </summary>
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// Allows displaying application dialogs.
        /// </summary>
        private readonly IDialogManager _dialogManager;

        /// <summary>
        /// Owner of app session.
        /// </summary>
        private readonly ISessionOwner _sessionOwner;

        /// <summary>
        /// PIN session security service.
        /// </summary>
        private readonly PinSessionSecurity _sessionSecurity;

        /// <summary>
        /// Timer used to abort any ongoing lockout timeout.
        /// </summary>
        private readonly IAsyncTimer _lockoutIntervalTimer;

        /// <summary>
        /// Time when unblocked after invalid verification attempts.
        /// </summary>
        private DateTime? _lockoutTime;

        /// <summary>
        /// PIN input control.
        /// </summary>
        private ICrossAppPinInputControl _pinInputControl;

        /// <summary>
        /// Label which shows error message.
        /// </summary>
        private ICrossAppLabelControl _errorLabelControl;

        /// <summary>
        /// Spacer which is displayed only when we need to display logout button.
        /// </summary>
        private ICrossSpacerControl _logoutSpacerControl;

        /// <summary>
        /// Button to logout user session.
        /// </summary>
        private ICrossAppLinkControl _logoutLinkControl;

        /// <inheritdoc/>
        public override ICrossControl DefaultFocusedControl
        {
            get { return _pinInputControl; }
        }

        internal SessionSecurityPinVerifierPage(
            ICrossAppControlFactory crossAppControlFactory,
            ICrossControlFactory crossControlFactory,
            IApplicationStates applicationStates,
            IDateTimeInfoProvider dateTimeInfoProvider,
            ITimerFactory timerFactory,
            IMainThreadDispatcher mainThreadDispatcher,
            IDialogManager dialogManager,
            ISessionOwner sessionOwner,
            PinSessionSecurity sessionSecurity)
        {
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _applicationStates = applicationStates;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _mainThreadDispatcher = mainThreadDispatcher;
            _dialogManager = dialogManager;
            _sessionOwner = sessionOwner;
            _sessionSecurity = sessionSecurity;

            // Fires every 1000 ms while a lockout runs, to refresh the countdown and end the
            // lockout within about a second.
            _lockoutIntervalTimer = timerFactory.CreateAsyncTimer(1000, true);
            _lockoutIntervalTimer.TimerAction += OnVerificationLockoutTimerInterval;
        }

        /// <inheritdoc/>
        public override IEnumerable<ICrossControl> CreateContent()
        {
            yield return CreateLogo();
            yield return CreateSpacer(24, true);
            yield return CreateTitle();
            yield return CreateSpacer(24, true);
            yield return CreatePinInput();
            yield return CreateSpacer(12, true);
            yield return CreateError();
            yield return _logoutSpacerControl = CreateSpacer(12, false);
            yield return CreateLogoutButton();

            // This runs only after the caller has enumerated every control above, because the
            // method is an iterator. SetPinError and DisablePinInput need those fields to be set
            // already.
            InitializePinVerificationLockout();
        }

        /// <summary>
        /// Creates header logo.
        /// </summary>
        private ICrossControl CreateLogo()
        {
            return _crossAppControlFactory.CreateLogo();
        }

        /// <summary>
        /// Creates spacer with given height.
        /// </summary>
        private ICrossSpacerControl CreateSpacer(int height, bool visible = true)
        {
            var spacer = _crossControlFactory.CreateSpacer();
            spacer.Height = new CrossDimension(height);
            spacer.Visible = visible;
            return spacer;
        }

        /// <summary>
        /// Creates page header title.
        /// </summary>
        private ICrossControl CreateTitle()
        {
            var titleControl = _crossAppControlFactory.CreateTitleWithIcon();
            titleControl.Text = Strings.SecurityVerificationPinTitle;
            titleControl.Icon = CrossImage.FromResource("security_lock_small");
            return titleControl;
        }

        /// <summary>
        /// Creates PIN input control and subscribes to its changes.
        /// </summary>
        private ICrossControl CreatePinInput()
        {
            _pinInputControl = _crossAppControlFactory.CreatePinInput();
            _pinInputControl.PinChanged += OnPinChanged;
            return _pinInputControl;
        }

        /// <summary>
        /// Creates error label.
        /// </summary>
        private ICrossControl CreateError()
        {
            _errorLabelControl = _crossAppControlFactory.CreateLabel();
            _errorLabelControl.Font = CrossFont.Create(CrossFontSize.Small, CrossFontStyle.Regular);
            _errorLabelControl.TextColor = Colors.AppControlInputErrorColor;
            // A single space is also what ResetPinError writes, so this is the page's "no error"
            // text.
            _errorLabelControl.Text = " ";
            return _errorLabelControl;
        }

        /// <summary>
        /// Creates logout button.
        /// </summary>
        private ICrossControl CreateLogoutButton()
        {
            _logoutLinkControl = _crossAppControlFactory.CreateLink();
            _logoutLinkControl.Caption = Strings.LogoutButtonLabel;
            _logoutLinkControl.Visible = false;
            _logoutLinkControl.Command = new AsyncCommand(LogoutAsync);
            return _logoutLinkControl;
        }

        /// <summary>
        /// Asynchronously logout from current session.
        /// </summary>
        private async Task LogoutAsync()
        {
            // Ask the user if he really wishes to logout
            bool isLogoutConfirmed = await AppSessionUtils.AskForLogoutConfirmationAsync(_dialogManager, _sessionOwner);
            if (isLogoutConfirmed)
            {
                // Logout clears the failure count and lockout, so the next session does not start
                // blocked.
                ResetVerificationLockoutTime();
                RequestCloseWithResult(SessionSecurityVerificationResult.Logout);
            }
        }

        /// <summary>
        /// Called every time something is entered either directly by a user or via API.
        /// </summary>
        private void OnPinChanged(object sender, EventArgs eventArgs)
        {
            // Check if entering is currently disabled
            if (_lockoutTime.HasValue && _lockoutTime.Value > _dateTimeInfoProvider.Now)
            {
                // This shouldn't be happening but let's be sure
                return;
            }

            // A null PIN is handled like an empty one.
            var pin = _pinInputControl.Pin ?? String.Empty;
            if (pin.Length == 0)
            {
                // PIN is empty, do nothing
                return;
            }

            // Reset error indicator if it is being displayed
            if (_pinInputControl.HasError)
            {
                ResetPinError();
            }

            // Shorter input does nothing more; verification runs only at exactly four characters.
            if (pin.Length != PIN_LENGTH)
            {
                // Nothing else to do, wait for more chars
                return;
            }

            // Make sure the PIN is correct
            if (_sessionSecurity.Verify(pin))
            {
                // PIN ok
                OnPinVerificationSuccessful();
            }
            else
            {
                // PIN NOT ok
                OnPinVerificationFailed();
            }
        }

        /// <summary>
        /// Called when PIN verification was successful.
        /// </summary>
        private void OnPinVerificationSuccessful()
        {
            // Success clears both the in-memory and the stored lockout state. Without this, a
            // later page would resume an old count.
            ResetVerificationLockoutTime();
            RequestCloseWithResult(SessionSecurityVerificationResult.Success);
        }

        /// <summary>
        /// Called when PIN verification was NOT successful.
        /// </summary>
        private void OnPinVerificationFailed()
        {
            // Clear wrong PIN and show error message
            _pinInputControl.Pin = "";
            // The counter is kept in application states, so it survives restarts and only goes
            // back to 0 after a successful PIN or a confirmed logout. It is increased before
            // SetPinError so the logout link shows on the third failure. If clearing the PIN above
            // raises PinChanged, that call stops at the empty-PIN check.
            var attempts = ++_applicationStates.FailedVerificationAttempts.Value;
            SetPinError(attempts);

            // The first failure only shows the message. Every later failure also locks input.
            if (attempts > 1)
            {
                // Failed more than once - lockout time is calculated exponentially
                DisablePinInput();
                // Passes an absolute end time rather than a duration, so the same value can be
                // stored and resumed after a restart.
                StartVerificationLockout(CalculateLockoutTime(attempts));
            }
            else
            {
                // Failed first time - show error
                SetPinErrorMessage(Strings.SecurityVerificationPinWrongError);
            }
        }

        /// <summary>
        /// Initializes PIN verification lookout - i.e. when session security dialog is
        /// opened for example.
        /// </summary>
        private void InitializePinVerificationLockout()
        {
            // Check if we have stored remaining lockout time from before
            var lockoutTimestamp = _applicationStates.VerificationLockoutTimestamp.Value;
            // A stored value of 0 means no lockout is pending.
            if (lockoutTimestamp == 0)
            {
                return;
            }

            // Create date time from timestamp
            DateTime lockoutTime = new DateTime(lockoutTimestamp);
            // An expired lockout only clears the timestamp. The failure count is kept, so the next
            // wrong PIN still gets the longer lockout.
            if (lockoutTime <= _dateTimeInfoProvider.Now)
            {
                // Lockout time has already expired (it was running in background for example) - exit
                _applicationStates.VerificationLockoutTimestamp.Value = 0;
                return;
            }

            // Start lockout limit
            SetPinError(_applicationStates.FailedVerificationAttempts.Value);
            DisablePinInput();
            StartVerificationLockout(lockoutTime);
        }

        /// <summary>
        /// Called every verification lockout timer interval.
        /// </summary>
        private Task OnVerificationLockoutTimerInterval()
        {
            // The timer callback is pushed to the UI thread, because it changes control state.
            _mainThreadDispatcher.Invoke(() =>
            {
                // The controls are set to null in OnUnload, so a tick that was already queued when
                // the page unloaded exits here.
                if (_pinInputControl == null || _errorLabelControl == null)
                {
                    // Page was already unloaded
                    return;
                }

                // Lifted subtraction: this is null when no lockout is set, and then it is treated
                // as finished.
                TimeSpan? lockoutTimeRemaining = _lockoutTime - _dateTimeInfoProvider.Now;
                if (lockoutTimeRemaining == null || lockoutTimeRemaining <= TimeSpan.Zero)
                {
                    // Lockout finished
                    StopVerificationLockout();
                    // After the lockout ends, the wrong-PIN message stays without a countdown, and
                    // input is enabled again.
                    SetPinErrorMessage(Strings.SecurityVerificationPinWrongError);
                    EnablePinInput();
                }
                else
                {
                    // Lockout pending - update remaining time
                    SetPinErrorMessage(Strings.SecurityVerificationPinWrongError + "\n" + CreateLockoutMessage(lockoutTimeRemaining.Value));
                }
            });

            return Task.CompletedTask;
        }

        /// <summary>
        /// Creates message about remaining lockout time.
        /// </summary>
        private string CreateLockoutMessage(TimeSpan duration)
        {
            // Whole minutes are truncated and seconds are the remainder. For example, 90 s gives 1
            // minute 30 seconds. Under a second left gives 0 and 0, which falls through to the
            // one-second message.
            var minutes = (int)duration.TotalMinutes;
            var seconds = duration.Seconds;

            // The order matters: the more-than-one-minute checks must come before the one-minute
            // checks, which must come before the seconds-only checks.
            if (minutes > 1 && seconds == 1)
            {
                // Display message about more than one minute but only 1 second
                return String.Format(Strings.SecurityVerificationPinBlockedXMinute1Second, minutes);
            }
            else if (minutes > 1 && seconds == 0)
            {
                // Display message about more than one minute but only 0 seconds
                return String.Format(Strings.SecurityVerificationPinBlockedXMinute, minutes);
            }
            else if (minutes > 1)
            {
                // Display message about several minutes and remaining seconds
                return String.Format(Strings.SecurityVerificationPinBlockedXMinuteYSecond, minutes, seconds);
            }
            else if (minutes == 1 && seconds == 1)
            {
                // Display message about one minute and one second remaining
                return Strings.SecurityVerificationPinBlocked1Minute1Second;
            }
            else if (minutes == 1 && seconds == 0)
            {
                // Display message about one minute remaining
                return Strings.SecurityVerificationPinBlocked1Minute;
            }
            else if (minutes == 1)
            {
                // Display message about one minute and several seconds
                return String.Format(Strings.SecurityVerificationPinBlocked1MinuteXSecond, seconds);
            }
            else if (seconds > 1)
            {
                // Display message about several seconds
                return String.Format(Strings.SecurityVerificationPinBlockedXSecond, seconds);
            }
            else
            {
                // Display message about one second
                return Strings.SecurityVerificationPinBlocked1Second;
            }
        }

        /// <summary>
        /// Sets PIN error state.
        /// </summary>
        private void SetPinError(int attempts)
        {
            _pinInputControl.HasError = true;
            // The logout link appears from the third failure on, and it stays visible for later
            // failures.
            var logoutVisible = attempts >= MAX_FAILED_VERIFICATIONS;
            _logoutSpacerControl.Visible = logoutVisible;
            _logoutLinkControl.Visible = logoutVisible;
        }

        /// <summary>
        /// Resets PIN error state.
        /// </summary>
        private void ResetPinError()
        {
            _pinInputControl.HasError = false;
            // Only the label and the error flag are reset. Any running lockout is left alone.
            _errorLabelControl.Text = " ";
        }

        /// <summary>
        /// Resets lockout time to disable lockout.
        /// </summary>
        private void ResetVerificationLockoutTime()
        {
            _lockoutTime = null;
            _applicationStates.FailedVerificationAttempts.Value = 0;
            _applicationStates.VerificationLockoutTimestamp.Value = 0;
        }

        /// <summary>
        /// Starts verification lockout timeout.
        /// </summary>
        private void StartVerificationLockout(DateTime lockoutTime)
        {
            // Save timestamp in case app goes to background - we can continue lockout after
            _lockoutTime = lockoutTime;
            // Stored as ticks so InitializePinVerificationLockout can rebuild the same DateTime.
            // It is never 0 here, because 0 is reserved for no lockout.
            _applicationStates.VerificationLockoutTimestamp.Value = _lockoutTime.Value.Ticks;

            // Start timer used for changing remaining time and aborting lockout ASAP
            _lockoutIntervalTimer.Start();
            // Called directly so the remaining time appears at once instead of after the first
            // one-second tick.
            OnVerificationLockoutTimerInterval();
        }

        /// <summary>
        /// Stops verification lockout timeout.
        /// </summary>
        private void StopVerificationLockout()
        {
            // Clears the stored timestamp so a restart does not resume a lockout that has ended.
            // The failure count is not changed.
            _lockoutIntervalTimer?.Stop();
            _lockoutTime = null;
            _applicationStates.VerificationLockoutTimestamp.Value = 0;
        }

        /// <summary>
        /// Disables PIN input.
        /// </summary>
        private void DisablePinInput()
        {
            _pinInputControl.Enabled = false;
        }

        /// <summary>
        /// Enables PIN input.
        /// </summary>
        private void EnablePinInput()
        {
            // Focus is restored so the user can type again without tapping.
            _pinInputControl.Enabled = true;
            _pinInputControl.RequestFocus();
        }

        /// <summary>
        /// Sets lookout error message.
        /// </summary>
        private void SetPinErrorMessage(string message)
        {
            _errorLabelControl.Text = message;
        }

        /// <summary>
        /// Calculates lockout time according to number of failed attempts.
        /// </summary>
        private DateTime CalculateLockoutTime(int attempts)
        {
            // Lockout doubles with each failure from the second one on: 2 attempts give 2^0 = 1 s,
            // 3 give 2 s, 4 give 4 s, 5 give 8 s. Math.Max keeps the exponent at 0 or above, so
            // the shortest lockout is one second.
            var lockoutTimeInSeconds = Math.Pow(2, Math.Max(0, attempts - MAX_FAILED_VERIFICATIONS + 1));
            return _dateTimeInfoProvider.Now + TimeSpan.FromSeconds(lockoutTimeInSeconds);
        }

        /// <inheritdoc/>
        public override void OnUnload()
        {
            if (_lockoutIntervalTimer != null)
            {
                // Unhooked first so no later tick reaches this page after unload.
                _lockoutIntervalTimer.TimerAction -= OnVerificationLockoutTimerInterval;
                _lockoutIntervalTimer.Stop();
            }

            if (_pinInputControl != null)
            {
                _pinInputControl.PinChanged -= OnPinChanged;
            }

            // Nulling the controls is what the tick callback checks to detect that the page has
            // been unloaded.
            _pinInputControl = null;
            _errorLabelControl = null;
            _logoutSpacerControl = null;

            if (_logoutLinkControl != null)
            {
                // Drops the command so the link no longer refers to this page's LogoutAsync.
                _logoutLinkControl.Command = null;
            }

            _logoutLinkControl = null;

            base.OnUnload();
        }
    }
}
