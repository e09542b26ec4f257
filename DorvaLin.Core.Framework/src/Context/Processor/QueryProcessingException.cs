using System;

namespace DorvaLin.Core.Framework.Context.Processor
{
    /// <summary>
    ///     Thrown when the processing failed by any mean and should be catched by the overlaying system.
    /// </summary>
    public class QueryProcessingException : Exception
    {
        /// <summary>
        /// Only carries a message; no inner exception is kept.
        /// </summary>
        public QueryProcessingException(string message) : base(message)
        { }
    }
}
