using System;
using VelreRa.Logging;

namespace VelreRa.Util
{
    public static class ExceptionTraceExtensions
    {
        /// <summary>
        /// Logs the exception as an error, under the source's type name when a source is given.
        /// </summary>
        public static void TraceError(this Exception exception, object source = null)
        {
            var contextName = source?.GetType().Name ?? nameof(ExceptionTraceExtensions);
            LogManager.Get(contextName).Error(exception.Message, exception);
        }
    }
}
