using System.Threading.Tasks;

namespace VelreRa.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets a task run on without being awaited (fire and forget). A fault is observed here, so
        /// it never comes back as an unobserved task exception.
        /// </summary>
        public static void Forget(this Task task)
        {
            task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
