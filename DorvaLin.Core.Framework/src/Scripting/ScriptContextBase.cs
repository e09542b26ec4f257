/*
 * Abstract base that gives all script contexts one shared logger and one static name set.
 */
namespace DorvaLin.Core.Framework.Scripting
{
    using System.Collections.Generic;

    using VelreRa.Logging;

    public abstract class ScriptContextBase
    {
        protected static readonly ILogger Logger = LogManager.Get("ScriptContext");

        /// <summary>
        /// Null until assigned; only derived classes in this assembly can reach it.
        /// </summary>
        private protected static HashSet<string> DefaultGlobalPropertyNames { get; set; }
    }
}
