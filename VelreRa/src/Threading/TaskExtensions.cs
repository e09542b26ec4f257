using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace VelreRa.Threading.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Awaiting the result does not return to the caller's synchronization context: the code
        /// after the await runs on whatever thread completed the task.
        /// </summary>
        public static ConfiguredTaskAwaitable DontMarshallContinuation(this Task task)
        {
            return task.ConfigureAwait(false);
        }
    }
}
