using System.Threading;
using System.Threading.Tasks;

namespace DryIoc.Messages
{
    /// <summary>Defines how message is processed by the application.</summary>
    /// <typeparam name="M">Message type to process.</typeparam>
    /// <typeparam name="R">Message result after its processing.</typeparam>
    /// <see cref="IMessage{M}"/>
    /// <see cref="IMessageMiddleware{M,R}"/>
    public interface IMessageHandler<in M, R> where M : IMessage<R>
    {
        /// <summary>Handler implementation.</summary>
        /// <param name="message">Message to handle.</param> <param name="cancellationToken">To process the message.</param>
        /// <returns>Asynchronous message processing result if any.</returns>
        Task<R> Handle(M message, CancellationToken cancellationToken);
    }
}
