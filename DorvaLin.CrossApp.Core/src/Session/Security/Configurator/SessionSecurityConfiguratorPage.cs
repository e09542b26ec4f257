/*
 * Shows a lock icon, a title and a message, then four security-type buttons (biometrics, PIN,
 * server password, none), each with a spacer above it, and all of them start hidden. Once the
 * content sequence has been enumerated to its end, a background query asks the configurator which
 * types are available and reveals only the matching buttons with their spacers. Pressing a button
 * runs the configurator for that type, and the page closes with the resulting security object when
 * one comes back. Unloading clears each button's command, drops the references and empties the
 * button map.
 */
namespace DorvaLin.CrossApp.Core.Session.Security.Configurator
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using DorvaLin.Core.Base.Resource.Strings;
    using DorvaLin.Core.Base.Session;
    using VelreRa.Extensions;
    using DorvaLin.Core.Framework.Common.Controls;
    using DorvaLin.Core.Framework.Common.Controls.Standard;
    using DorvaLin.Core.Framework.Common.Executable;
    using DorvaLin.Core.Framework.Common.Geometry;
    using DorvaLin.Core.Framework.Common.Imaging;
    using Pages;
    using Pages.Controls;

    public class SessionSecurityConfiguratorPage : CrossAppControlPage<ISessionSecurity>
    {
        private readonly ICrossAppControlFactory _crossAppControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly ISessionSecurityConfigurator _sessionSecurityConfigurator;
        private readonly ISessionOwner _sessionOwner;
        private readonly ISessionServerPasswordVerifier _sessionServerPasswordVerifier;
        /// <summary>
        /// Filled by SetupButton while CreateContent is enumerated and emptied by OnUnload; the
        /// async initializer reads it to decide which pairs to show.
        /// </summary>
        private Dictionary<SessionSecurityType, TopSpacedButton> _securityTypeButtons;

        public SessionSecurityConfiguratorPage(
            ICrossAppControlFactory crossAppControlFactory,
            ICrossControlFactory crossControlFactory,
            ISessionSecurityConfigurator sessionSecurityConfigurator, 
            ISessionOwner sessionOwner,
            ISessionServerPasswordVerifier sessionServerPasswordVerifier)
        {
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _sessionSecurityConfigurator = sessionSecurityConfigurator;
            _sessionOwner = sessionOwner;
            _sessionServerPasswordVerifier = sessionServerPasswordVerifier;
            _securityTypeButtons = new Dictionary<SessionSecurityType, TopSpacedButton>();
        }

        /// <summary>
        /// As an iterator, none of this runs until the caller enumerates it, and the yielded order
        /// is the on-screen order.
        /// </summary>
        public override IEnumerable<ICrossControl> CreateContent()
        {
            yield return CreateIcon();
            yield return CreateSpacer(24);
            yield return CreateTitle();
            yield return CreateSpacer(12);
            yield return CreateMessage();

            var biometricsButton = SetupButton(Strings.SessionSecurityConfigureBiometrics, SessionSecurityType.Biometrics);
            yield return biometricsButton.Spacer;
            yield return biometricsButton.Button;

            var pinButton = SetupButton(Strings.SessionSecurityConfigurePin, SessionSecurityType.Pin);
            yield return pinButton.Spacer;
            yield return pinButton.Button;

            var passwordButton = SetupButton(Strings.SessionSecurityConfigurePassword, SessionSecurityType.ServerPassword);
            yield return passwordButton.Spacer;
            yield return passwordButton.Button;

            var noSecurityButton = SetupButton(Strings.SessionSecurityConfigureNoSecurity, SessionSecurityType.None, true);
            yield return noSecurityButton.Spacer;
            yield return noSecurityButton.Button;

            // Placed after the last yield so it runs only when the caller enumerates to the end,
            // by which time all four types are in the map. It is not awaited, so the buttons
            // become visible some time after the content has been returned.
            InitializeSecurityTypeButtonsAsync().Forget();
        }

        private ICrossControl CreateIcon()
        {
            var icon = _crossAppControlFactory.CreateImage();
            icon.Image = CrossImage.FromResource("security_lock_medium");
            return icon;
        }

        private ICrossControl CreateTitle()
        {
            var title = _crossAppControlFactory.CreateTitle();
            title.Text = Strings.SecurityTypeNoLongerAvailableTitle;
            return title;
        }

        private ICrossAppLabelControl CreateMessage()
        {
            var message = _crossAppControlFactory.CreateLabel();
            message.Text = Strings.SecurityTypeNoLongerAvailableText;
            return message;
        }

        /// <summary>
        /// Only the no-security button uses the light style. The spacer is created hidden so it
        /// appears and disappears together with its button. Assigning through the indexer replaces
        /// any earlier pair for the same type, and the method returns the pair it stored.
        /// </summary>
        private TopSpacedButton SetupButton(string caption, SessionSecurityType sessionSecurityType, bool light = false)
        {
            var button = light ? CreateLightButton(caption, sessionSecurityType) : CreateButton(caption, sessionSecurityType);
            var spacer = CreateSpacer(24, false);

            return _securityTypeButtons[sessionSecurityType] = new TopSpacedButton(spacer, button);
        }

        private ICrossAppButtonControl CreateLightButton(string caption, SessionSecurityType sessionSecurityType)
        {
            var button = _crossAppControlFactory.CreateLightButton();
            button.Visible = false;
            button.Caption = caption;
            // The lambda captures the type, so each button configures its own security type when
            // pressed.
            button.Command = new AsyncCommand(() => ConfigureSecurityAsync(sessionSecurityType));

            return button;
        }

        private ICrossAppButtonControl CreateButton(string caption, SessionSecurityType sessionSecurityType)
        {
            var button = _crossAppControlFactory.CreateButton();
            button.Visible = false;
            button.Caption = caption;
            button.Command = new AsyncCommand(() => ConfigureSecurityAsync(sessionSecurityType));

            return button;
        }

        /// <summary>
        /// Visible by default, which suits the fixed 24 and 12 spacers in the header; button
        /// spacers pass false.
        /// </summary>
        private ICrossSpacerControl CreateSpacer(int height, bool visible = true)
        {
            var spacer = _crossControlFactory.CreateSpacer();
            spacer.Height = new CrossDimension(height);
            spacer.Visible = visible;

            return spacer;
        }

        /// <summary>
        /// When the configurator returns null, the page stays open and the user can pick another
        /// type.
        /// </summary>
        private async Task ConfigureSecurityAsync(SessionSecurityType sessionSecurityType)
        {
            var sessionSecurity = await _sessionSecurityConfigurator.ConfigureAsync(sessionSecurityType, _sessionServerPasswordVerifier);

            if (sessionSecurity != null)
            {
                RequestCloseWithResult(sessionSecurity);
            }
        }

        /// <summary>
        /// Types returned by the configurator that have no button are skipped, and buttons whose
        /// type is not returned stay hidden. If OnUnload has already emptied the map, nothing is
        /// shown.
        /// </summary>
        private async Task InitializeSecurityTypeButtonsAsync()
        {
            var availableTypes = await _sessionSecurityConfigurator.GetAvailableTypesAsync(_sessionOwner, _sessionServerPasswordVerifier);

            foreach (var type in availableTypes)
            {
                if (_securityTypeButtons.TryGetValue(type, out TopSpacedButton topSpacedButton))
                {
                    topSpacedButton.SetVisible(true);
                }
            }
        }

        /// <summary>
        /// Clearing each command releases the lambdas that reference this page, and emptying the
        /// map stops a late availability result from touching unloaded controls.
        /// </summary>
        public override void OnUnload()
        {
            foreach (var securityTypeButton in _securityTypeButtons.Values)
            {
                securityTypeButton.OnUnload();
            }

            _securityTypeButtons.Clear();

            base.OnUnload();
        }

        /// <summary>
        /// Pairs a button with the spacer shown above it so that both change visibility together.
        /// </summary>
        private class TopSpacedButton
        {
            public ICrossSpacerControl Spacer { get; private set; }
            public ICrossAppButtonControl Button { get; private set; }

            public TopSpacedButton(ICrossSpacerControl spacer, ICrossAppButtonControl button)
            {
                Button = button;
                Spacer = spacer;
            }

            /// <summary>
            /// The null checks let this run after OnUnload has dropped both references.
            /// </summary>
            public void SetVisible(bool visible)
            {
                if (Spacer != null)
                {
                    Spacer.Visible = visible;
                }

                if (Button != null)
                {
                    Button.Visible = visible;
                }
            }

            public void OnUnload()
            {
                // The command is cleared on the control itself before the reference is dropped, so
                // the button no longer holds the delegate that calls back into the page.
                Button.Command = null;
                Button = null;
                Spacer = null;
            }
        }
    }
}
