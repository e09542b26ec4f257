/*
 * Turns a template string into a summary mapping, trying the IF form first and the regular forms
 * second. Blank input gives null without logging. A template that matches neither form, or any
 * exception during parsing such as a regex timeout, is logged as a warning and also gives null.
 */
using System;
using VelreRa.Logging;

namespace DorvaLin.Core.Storage.Common.Dossier
{
    public static class DossierSummaryParser
    {
        private static readonly ILogger s_Logger = LogManager.Get("DossierSummaryParser");

        public static IDossierSummary Parse(string plusInfo)
        {
            if (string.IsNullOrWhiteSpace(plusInfo))
            {
                return null;
            }

            IDossierSummary summary = null;

            try
            {
                var isValidMapping = IfMapping.TryParse(plusInfo, out summary) || RegularMapping.TryParse(plusInfo, out summary);

                if (!isValidMapping)
                {
                    s_Logger.Warn("Couldn't parse " + plusInfo);
                }
            }
            catch (Exception e)
            {
                s_Logger.Warn("Couldn't parse " + plusInfo + ".", e);
            }

            return summary;
        }
    }
}
