/*
 * Adapts the VelreRa logging interface onto an NLog logger: each of the eight methods forwards to
 * the NLog method of the same level, passing formatted messages with their arguments and handing
 * exception overloads to NLog's exception-first form.
 */
using System;
using VelreRa.Logging;
using NLog;

namespace DorvaLin.Android.Core.Platform
{
    public class Logger : VelreRa.Logging.ILogger
    {
        /// <summary>
        /// The NLog logger is created on first use, not at construction.
        /// </summary>
        readonly Lazy<NLog.ILogger> _loggerLazy;
        
        NLog.ILogger NLogger => _loggerLazy.Value;

        /// <summary>
        /// The factory runs only on the first log call and, under Lazy's default thread-safe mode,
        /// only once; if it throws, that exception is rethrown on later calls.
        /// </summary>
        public Logger(Func<NLog.ILogger> loggerFunc)
        {
            _loggerLazy = new Lazy<NLog.ILogger>(loggerFunc);
        }

        /// <summary>
        /// The args are passed to NLog as format parameters for the message text.
        /// </summary>
        public void Debug(string message, params object[] args)
        {
            NLogger.Debug(message, args);
        }

        public void Debug(string message, System.Exception exception)
        {
            // NLog takes the exception first; the order here maps this interface's arguments to
            // it.
            NLogger.Debug(exception, message);
        }

        public void Info(string message, params object[] args)
        {
            NLogger.Info(message, args);
        }

        public void Info(string message, System.Exception exception)
        {
            NLogger.Info(exception, message);
        }

        public void Warn(string message, params object[] args)
        {
            NLogger.Warn(message, args);
        }

        public void Warn(string message, System.Exception exception)
        {
            NLogger.Warn(exception, message);
        }

        public void Error(string message, params object[] args)
        {
            NLogger.Error(message, args);
        }

        public void Error(string message, System.Exception exception)
        {
            NLogger.Error(exception, message);
        }
    }
}
