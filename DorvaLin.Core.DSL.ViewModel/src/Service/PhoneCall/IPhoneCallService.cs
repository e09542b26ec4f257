/*
 * Places phone calls from a data object through a configurable phone app, and is told of call
 * outcomes with start and end times and of the app returning to the foreground.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Service.ExternalApps;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Service.PhoneCall
{
    public interface IPhoneCallService
    {

        /**************************************************
         *  Device specific functionality
         **************************************************/

        bool CanMakePhoneCall { get; }

        /**************************************************
         *  Call Logging (Records)
         **************************************************/

        bool CanCreatePhoneCallRecords { get; }

        Task<IExternalAppConfiguration> GetPhoneAppAsync();
        Task CallAsync(string phoneNumber, ICoreDataObject fromDataObject);

        /// <summary>
        /// Succeeded and missed calls both carry the call's start and end times.
        /// </summary>
        void OnCallSucceeded(DateTime startTime, DateTime endTime);
        void OnCallMissed(DateTime startTime, DateTime endTime);

        void AppReturnedToForeground();
    }
}
