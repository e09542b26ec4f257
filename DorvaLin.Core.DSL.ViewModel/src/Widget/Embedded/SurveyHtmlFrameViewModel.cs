/*
 * Runs a survey web page inside an embedded web view and controls its saving from the host.
 * Initialization hides the page's own save button, and content setup loads SurveyUrl. A save
 * starts either through SaveSurvey or through the command. The page is then polled about once per
 * second for a result taken from its progress dialog, and polling pauses while the page asks the
 * user a question. The result is cleaned and parsed as JSON, and the outcome either shows an error
 * dialog or dismisses the owning form.
 */
using System;
using System.Windows.Input;
using VelreRa.Extensions;
using Newtonsoft.Json;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
    public class SurveyHtmlFrameViewModel : WebViewModelBase<IUrlTemplateComponentDefinition>, IHtmlFrameViewModel
    {
        /// <summary>
        /// Only the display of the button is suppressed; it stays in the page, so
        /// SAVE_SURVEY_JAVASCRIPT can still click it.
        /// </summary>
        internal const string HIDE_HTML_SUBMIT_BUTTON_STYLE = ".qBtnSave { display: none }";
        internal const string SAVE_SURVEY_JAVASCRIPT =
            @"if (document.activeElement) document.activeElement.blur();
            var saveButton = document.getElementsByClassName('qBtnSave')[0];
            var clickEvent = new Event('click');
            saveButton.dispatchEvent(clickEvent);";
        internal const string HASUSERQUESTION_JAVASCRIPT =
            @"
            (function() {
                var question = document.querySelector("".qQueryUserQuestion"");
                return (question != null);
            })();";
        internal const string HASSAVEDIALOG_JAVASCRIPT =
            @"
            (function() {
                var saveDialog = document.querySelector("".qSaveDialogBox"");
                return (saveDialog != null);
            })();";
        /// <summary>
        /// Returns an empty string until the progress dialog's button exists and is enabled and its
        /// label is present. It then clicks that button, so a result can be read only once. Success
        /// is sent as the string "true" or "false", and it is "false" whenever a qError element or
        /// an errordlg element exists.
        /// </summary>
        internal const string GETRESULT_JAVASCRIPT =
            @"
            (function() {
                var closeButton = document.querySelector("".qProgressDlg .gwt-Button"");
                if (closeButton && !closeButton.hasAttribute(""disabled"")) {
                    var statusLabel = document.querySelector("".qProgressDlg .gwt-Label"");
                    var isError = document.getElementsByClassName(""qError"").length > 0 || document.getElementById(""errordlg"") != null;
                    if (statusLabel) {
                        var statusMessage = statusLabel.innerHTML;
                        var clickEvent = new Event('click');
                        closeButton.dispatchEvent(clickEvent);
                        return JSON.stringify({""success"": isError ? ""false"" : ""true"", ""message"": statusMessage});
                    }
                }
                return """";
            })();";

        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IWindowManager _windowManager;

        public bool JavaScriptEnabled => true;

        public WebViewUrlInterceptor UrlInterceptor => null;

        public string SurveyUrl { get; set; }

        /// <summary>
        /// Each read creates a new command. Running it does not send the save script; it only
        /// starts waiting for a result from a save already begun in the page. The wait is not
        /// awaited.
        /// </summary>
        public ICommand OnSurveySaveStartedCommand
        {
            get
            {
                return new SimpleCommand(
                    () =>
                    {
                        WaitForSaveResult().Forget();
                    }
                );
            }
        }

        public SurveyHtmlFrameViewModel(
            IWebViewSecurityProvider webViewSecurityProvider,
            IMainThreadDispatcher mainThreadDispatcher,
            ICrossDispatcher crossDispatcher,
            IWindowManager windowManager
            )
            :base(webViewSecurityProvider, mainThreadDispatcher)
        {
            _crossDispatcher = crossDispatcher;
            _windowManager = windowManager;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Registered after base initialization, before any URL is set.
            RegisterUserStyle(HIDE_HTML_SUBMIT_BUTTON_STYLE);
        }

        protected override System.Threading.Tasks.Task InitializeContentAsync(Framework.Context.IContext context)
        {
            SetUrl(SurveyUrl);
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Erzeugt einen Tastendruck auf den "Speichern"-Knopf in der
        /// Survey. Damit wird ein Fragenbogen zur Übermittlung vorbereitet.
        /// </summary>
        public virtual async System.Threading.Tasks.Task SaveSurvey()
        {
            // Without content nothing happens and no dialog appears.
            if (Content != null)
            {
                await Content.ExecuteJavaScript(SAVE_SURVEY_JAVASCRIPT);

                await WaitForSaveResult();
            }
        }

        internal class SurveySaveResult
        {
            public bool Success { get; set; }
            public string Message { get; set; }

        }

        /// <summary>
        /// Makes at most ten result polls. Waiting for a user question does not count as a poll.
        /// </summary>
        private async System.Threading.Tasks.Task WaitForSaveResult()
        {
            string resultJson = null;
            for (int i = 0; i < 10; i++)
            {
                // Sicher gehen, dass ein Fragebogen gespeichert werden soll.
                bool hasUserQuestion = await SurveyHasUserQuestion();
                // Waits until the question disappears, checking once per second, with no time
                // limit; it stops only if the view unloads. If no save dialog follows, the method
                // returns without any dialog.
                if (hasUserQuestion)
                {
                    while (hasUserQuestion)
                    {
                        if (IsUnloaded)
                            return;
                        await _crossDispatcher.DelayAsync(TimeSpan.FromSeconds(1));
                        hasUserQuestion = await SurveyHasUserQuestion();
                    }
                    // Ein Speicherdialog bedeutet,
                    // dass der Benutzer für uns die letzte
                    // Frage beantwortet hat.
                    if (!await Content.EvaluateJavaScript<bool>(HASSAVEDIALOG_JAVASCRIPT))
                        return;
                }
                resultJson = await Content.EvaluateJavaScript<string>(GETRESULT_JAVASCRIPT);
                resultJson = CleanResponse(resultJson);
                // An empty result means the progress dialog is not ready yet. For example, ten
                // empty results in a row take about ten seconds and then lead to the unknown-error
                // dialog below.
                if (string.IsNullOrEmpty(resultJson))
                {
                    await _crossDispatcher.DelayAsync(TimeSpan.FromSeconds(1));
                    continue;
                }
                break;
            }
            if (string.IsNullOrEmpty(resultJson))
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                return;
            }
            SurveySavingFinished(resultJson);
        }

        private async System.Threading.Tasks.Task<bool> SurveyHasUserQuestion()
        {
            return await Content.EvaluateJavaScript<bool>(HASUSERQUESTION_JAVASCRIPT);
        }

        private void SurveySavingFinished(string resultJson)
        {
            resultJson = CleanResponse(resultJson);

            SurveySaveResult saveResult = null; 
            // Parse failures are swallowed and leave saveResult null, which is reported as an
            // unknown error.
            try
            {
                saveResult = JsonConvert.DeserializeObject<SurveySaveResult>(resultJson);
            }
            catch(ArgumentException)
            {
            }
            catch(JsonException)
            {
            }
            if (saveResult == null)
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                return;
            }

            if (!saveResult.Success)
            {
                // Message is the progress label's innerHTML, shown as the error text.
                _windowManager.ShowDialog(Strings.ErrorTitle, saveResult.Message);
                return;
            }

            // The form is dismissed only on success, and nothing happens if there is no OwnerForm.
            OwnerForm?.DismissAsync();
        }

        /// <summary>
        /// Example: "{\"success\":\"true\"}" loses its outer quotes and then every backslash,
        /// giving {"success":"true"}. Backslashes inside the message are removed too. Null or empty
        /// input returns null.
        /// </summary>
        private string CleanResponse(string resultJson)
        {
            if (string.IsNullOrEmpty(resultJson))
                return null;
            resultJson = resultJson.TrimStart(new[] { '"' });
            resultJson = resultJson.TrimEnd(new[] { '"' });
            resultJson = resultJson.Replace("\\", "");
            return resultJson;
        }
    }
}
