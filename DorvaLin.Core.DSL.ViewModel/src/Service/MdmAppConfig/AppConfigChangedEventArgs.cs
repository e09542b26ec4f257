/*
 * Event arguments that carry the login information given at construction, for handlers of an app
 * configuration change.
 */
using System;
using DorvaLin.Core.DSL.ViewModel.Login;

namespace DorvaLin.Core.DSL.ViewModel.Service.MdmAppConfig {
    public class AppConfigChangedEventArgs : EventArgs {
        public AppConfigChangedEventArgs(ILoginInformation loginInformation) {
            LoginInformation = loginInformation;
        }

        public ILoginInformation LoginInformation { get; }
    }
}
