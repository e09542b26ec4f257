using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.CrossApp.Core.Session
{
    /// <summary>
    /// Helpers shared by the session start, the security pages and the session migration.
    /// </summary>
    internal static class AppSessionUtils
    {
        /// <summary>
        /// A new session id; it holds no ',' since the stored session list is ',' separated.
        /// </summary>
        public static string GenerateSessionId()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Asks whether the owner's session is to be logged out; true only when the user confirms.
        /// </summary>
        public static async Task<bool> AskForLogoutConfirmationAsync(IDialogManager dialogManager, ISessionOwner sessionOwner)
        {
            var text = string.IsNullOrEmpty(sessionOwner?.DatabaseName)
                ? sessionOwner?.DisplayName
                : $"{sessionOwner.DisplayName} ({sessionOwner.DatabaseName})";

            var dialog = DialogBuilder.CreateDialog(Strings.LogoutButtonLabel, text)
                                      .WithPositiveAction(Strings.DialogYesButtonText)
                                      .WithNegativeAction(Strings.DialogNoButtonText)
                                      .Build();

            return await dialogManager.ShowDialogAsync(dialog) == DialogResult.Positive;
        }
    }
}
