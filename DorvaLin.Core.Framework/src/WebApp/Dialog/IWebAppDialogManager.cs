/*
 * Shows a web app dialog asynchronously. Also holds the string ids that the dialog requests use
 * for single actions, button presets and styles.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.WebApp.Dialog {
    public interface IWebAppDialogManager {
        Task<WebAppDialogResult> ShowDialogAsync(WebAppDialogRequest dialogRequest);
    }
    
    public static class WebAppDialogIds {
        public const string ActionOk = "OK";
        public const string ActionCancel = "CANCEL";
        public const string ActionYes = "YES";
        public const string ActionNo = "NO";

        /// <summary>
        /// The single-button preset reuses the OK action id, so "OK" names both a button and a
        /// preset. The other presets join action ids with underscores, for example OK_CANCEL and
        /// YES_NO_CANCEL.
        /// </summary>
        public const string ActionPresetOk = ActionOk;
        public const string ActionPresetOkCancel = "OK_CANCEL";
        public const string ActionPresetYesNo = "YES_NO";
        public const string ActionPresetYesNoCancel = "YES_NO_CANCEL";

        public const string StyleInfo = "INFO";
        public const string StyleWarning = "WARNING";
        public const string StyleError = "ERROR";
    }
}
