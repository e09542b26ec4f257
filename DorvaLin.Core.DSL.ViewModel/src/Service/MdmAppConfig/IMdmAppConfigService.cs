using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.ViewModel.Login;

namespace DorvaLin.Core.DSL.ViewModel.Service.MdmAppConfig
{
    /// <summary>
    /// Raised when device-management app config values change.
    /// </summary>
    public delegate void AppConfigChangedEventHandler(object sender, AppConfigChangedEventArgs eventArgs);

    public interface IMdmAppConfigService
    {
        /// <summary>
        /// returns first appconfig login information (e.g. for autologin)
        /// </summary>
        ILoginInformation LoginInformation { get; }

        /// <summary>
        /// Appconfig AppConfigChanged event
        /// </summary>
        event AppConfigChangedEventHandler AppConfigChanged;

        /// <summary>
        /// Appconfig LoginCompleted event
        /// </summary>
        event EventHandler LoginCompleted;

        /// <summary>
        /// Adds values from values param into MdmAppConfigService dictionary
        /// </summary>
        void AddSettings(Dictionary<string, string> dictionary);

        /// <summary>
        /// Handles MdmAppConfig after login
        /// fires LoginCompleted event
        /// </summary>
        void OnLogin();

        /// <summary>
        /// Handles MdmAppConfig after logout
        /// </summary>
        void OnLogout();

        /// <summary>
        /// Checks if there are changes in appconfig, 
        /// if yes shows dialog to ask if user wants to reset changes or not
        /// </summary>
        void OnLoginPageShown(LoginViewModel loginViewModel);

        /// <summary>
        /// Get should handle appconfig on login by user settings
        /// </summary>
        bool HandleNewAppConfigOnLogin { get; }
    }
}
