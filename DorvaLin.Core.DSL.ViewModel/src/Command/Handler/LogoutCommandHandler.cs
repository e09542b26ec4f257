/*
 * Logs the current user out. Autologin is switched off and the password is removed from secure
 * storage. Then the window is closed and the session's current user is set to null.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend.Interface;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [Framework.Command.HandlerForCommand("dorvalin.internal.Logout")]
    public class LogoutCommandHandler : CommandHandler
    {
        private readonly IWindowManager _windowManager;
        private readonly ISession _session;
        private readonly ILastLoginInformation _lastLoginInformation;

        public LogoutCommandHandler(IWindowManager windowManager, ISession session, ILastLoginInformation lastLoginInformation)
        {
            _windowManager = windowManager;
            _session = session;
            _lastLoginInformation = lastLoginInformation;
        }

        protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            _lastLoginInformation.AutologinEnabled.Value = false;
            // The password deletion is awaited, so the window is only closed after the stored
            // password has been removed.
            await _lastLoginInformation.DeletePasswordFromSecureStorage();
            _windowManager.Close();
            // The user is cleared last, after the window has been closed.
            _session.CurrentUser = null;
        }
    }
}
