using System;
using System.Threading;
using System.Threading.Tasks;

namespace DryIoc.Messages
{
    /// <summary>Delegates handling message to the next middleware in chain.</summary>
    /// <typeparam name="M">Message to process.</typeparam> <typeparam name="R">Processing result if any.</typeparam>
    /// <see cref="IMessage{M}"/>
    /// <see cref="IMessageHandler{M,R}"/>
    public interface IMessageMiddleware<in M, R>
    {
        /// <summary>Implementation code.</summary>
        /// <param name="message">To handle.</param>
        /// <param name="cancellationToken">To process the <paramref name="message"/>.</param>
        /// <param name="nextMiddleware">Delegate to invoke next.</param>
        /// <returns>Continues asynchronous message handling.</returns>
        Task<R> Handle(M message, CancellationToken cancellationToken, Func<Task<R>> nextMiddleware);
    }
}
