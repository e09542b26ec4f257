/*
 * Turns a summary expression into an IDossierSummary, trying the IF form first and then a plain or
 * delimited mapping. Parsing runs on a thread-pool task under a 30-second cancellation token;
 * failures are logged and yield null.
 */
using System.Threading.Tasks;
using System.Threading;
using System;
using VelreRa.Logging;

namespace LorleRix.DomainEntity.Dossier
{
    public static class DossierSummaryParser
    {
        private static readonly ILogger s_Logger = LogManager.Get("DossierSummaryParser");
        private static readonly TimeSpan s_ParserTimeOut = TimeSpan.FromSeconds(30d);
        #region Parse
        public static async Task<IDossierSummary> Parse(string plusInfo)
        {
            // Null, empty or whitespace input returns null without logging.
            if (string.IsNullOrWhiteSpace(plusInfo))
                return null;

            var parsingCancellationTokenSource = new CancellationTokenSource(s_ParserTimeOut);
            IDossierSummary dossierSummary = null;
            try
            {
                await Task.Run(() =>
                {
                    if (IfMapping.TryParse(plusInfo, out dossierSummary)) return;
                    if (RegularMapping.TryParse(plusInfo, out dossierSummary)) return;
                    s_Logger.Warn($"Couldn't parse {plusInfo}");
                }, parsingCancellationTokenSource.Token);
            }
            catch (TaskCanceledException)
            {
                // On cancellation a warning is logged and whatever result was set so far, possibly
                // null, is returned.
                s_Logger.Warn($"Couldn't parse {plusInfo}, because of a timeout.");
                return dossierSummary;
            }
            return dossierSummary;
        }
        #endregion
    }
}
