namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public enum LoginFormStates
    {
        /// <summary>
        /// State before any login form has been shown.
        /// </summary>
        Initial,
        /// <summary> The form which asks for the user's credentials </summary>
        CredentialsForm,
        SettingsForm,
        Loading,
        SlowLogin,
        Error
    }
}
