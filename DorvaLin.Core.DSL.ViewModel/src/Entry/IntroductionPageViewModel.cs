/*
 * Exposes captions, link visibility and click commands for the introduction page. The owner
 * supplies the three navigation commands through Initialize, and they stay null until then. Only
 * the get-to-know link command is built here; it opens a URL from the app-specific strings through
 * the system services. Caption and visibility properties are computed on each read from resources,
 * app strings and the feature set.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Entry
{
    public class IntroductionPageViewModel : BaseViewModel
    {
        /// <summary>
        /// The verbatim @"\n" is the two characters backslash and n, so literal escape sequences in
        /// the resource text become real line breaks after the product name is formatted in.
        /// </summary>
        public string WelcomeText => string.Format(Strings.IntroductionPageWelcomeText, _appSpecificStrings.ProductName).Replace(@"\n", "\n");

        public string EnterLoginDataCaption => Strings.IntroductionPageEnterLoginDataCaption;
        public ICommand EnterLoginDataOnClick { get; private set; }

        public string LoginWithDemoAccountCaption => Strings.IntroductionPageLoginWithDemoAccountCaption;
        public ICommand LoginWithDemoAccountOnClick { get; private set; }

        public ICommand LoginWithQrCodeOnClick { get; private set; }
        public string LoginWithQrCodeCaption => Strings.IntroductionPageLoginWithQRCode;

        /// <summary>
        /// The link is shown only when its URL is neither null nor empty.
        /// </summary>
        public bool GetToKnowLinkIsVisible => !String.IsNullOrEmpty(_appSpecificStrings.IntroductionPageGetToKnowLinkUrl);
        public string GetToKnowLinkCaption => _appSpecificStrings.IntroductionPageGetToKnowLinkCaption;
        public ICommand GetToKnowLinkOnClick { get; private set; }
        public bool QrCodeButtonIsVisible => _featureSet.QRCode.IsAvailable;

        private readonly ISystemServices _systemServices;
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly IFeatureSet _featureSet;

        public IntroductionPageViewModel(ISystemServices systemServices, IAppSpecificStrings appSpecificStrings, IFeatureSet featureSet)
        {
            _systemServices = systemServices;
            _appSpecificStrings = appSpecificStrings;
            _featureSet = featureSet;
        }

        public void Initialize(ICommand showEnterLoginDataPage, ICommand loginWithDemoAccount, ICommand loginWithQrCode)
        {
            EnterLoginDataOnClick = showEnterLoginDataPage;
            LoginWithDemoAccountOnClick = loginWithDemoAccount;
            LoginWithQrCodeOnClick = loginWithQrCode;

            GetToKnowLinkOnClick = new SimpleCommand(OpenGetToKnowUrl);
        }

        private void OpenGetToKnowUrl()
        {
            // The same URL check guards the click itself, so an empty URL opens nothing even if
            // the command is invoked.
            if (this.GetToKnowLinkIsVisible)
            {
                _systemServices.OpenUrl(_appSpecificStrings.IntroductionPageGetToKnowLinkUrl);
            }
        }
    }
}
