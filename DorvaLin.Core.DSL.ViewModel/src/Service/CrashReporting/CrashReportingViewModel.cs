/*
 * Exposes the crash report pop-up's title, message and three button captions for binding, each
 * read from the string resources on every access.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Service.CrashReporting
{
    public class CrashReportingViewModel : WidgetViewModel
    {
        public string CrashReportPopUpTitle => Strings.CrashReportPopUpTitle;
        public string CrashReportPopUpMessage => Strings.CrashReportPopUpMessage;
        /// <summary>
        /// Property and resource names differ: Negative maps to the no-send caption and Positive to
        /// the send caption.
        /// </summary>
        public string CrashReportPopUpNegative => Strings.CrashReportPopUpNoSend;
        public string CrashReportPopUpAlways => Strings.CrashReportPopUpAlwaysSend;
        public string CrashReportPopUpPositive => Strings.CrashReportPopUpSend;
    }
}
