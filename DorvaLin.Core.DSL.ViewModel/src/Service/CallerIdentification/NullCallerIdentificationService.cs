/*
 * A do-nothing ICallerIdentificationService that reports itself disabled and unavailable, never
 * raises its events, and completes reset and update calls at once without touching any cache.
 */
namespace DorvaLin.Core.DSL.ViewModel.Service.CallerIdentification
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Service to update phone numbers cache
    /// </summary>
    public class NullCallerIdentificationService: ICallerIdentificationService
    {
        /// <summary>
        /// Add and remove bodies are empty, so subscriptions are dropped and handlers are never
        /// invoked.
        /// </summary>
        public event EventHandler<bool> UpdateIsRunningStateChanged
        {
            add
            {
            }

            remove
            {
            }
        }

        public event EventHandler<bool> EnabledStateChanged
        {
            add
            {
            }

            remove
            {
            }
        }

        /// <summary>
        /// These getter-only properties are never assigned, so they keep their defaults: false,
        /// false and null.
        /// </summary>
        public bool UpdateIsRunning { get; }
        public bool IsAvailable { get; }
        public DateTime? LastUpdateTime { get; }

        public Task<bool> IsEnabledAsync()
        {
            // Callers awaiting this always get false.
            return Task.FromResult(false);
        }

        public Task ResetAsync()
        {
            return Task.CompletedTask;
        }

        public Task UpdateCallerInformationAsync()
        {
            return Task.CompletedTask;
        }
    }
}
