using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service.CallerIdentification
{
    /// <summary>
    /// Shows CRM contact names for incoming calls, using a database kept on the device.
    /// </summary>
    public interface ICallerIdentificationService
    {
        /// <summary>
        /// Determines at runtime whether the service is available on the current system.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Indicates whether caller identification is enabled on the current system.
        /// </summary>
        Task<bool> IsEnabledAsync();
        /// <summary>
        /// Raised when the enabled state changes; the Boolean argument holds the new value.
        /// </summary>
        event EventHandler<bool> EnabledStateChanged;

        /// <summary>
        /// Triggers to start a caller information update on the device.
        /// </summary>
        Task UpdateCallerInformationAsync();
        /// <summary>
        /// Raised when an update starts or ends; the Boolean argument is the new value of
        /// UpdateIsRunning.
        /// </summary>
        event EventHandler<bool> UpdateIsRunningStateChanged;

        /// <summary>
        /// Indicates whether a caller information update is currently running on the device.
        /// </summary>
        bool UpdateIsRunning { get; }

        /// <summary>
        /// The time of the last update of the caller information on the device.
        /// </summary>
        DateTime? LastUpdateTime { get; }

        /// <summary>
        /// Resets the currently stored database of the service.
        /// </summary>
        Task ResetAsync();
    }
}
