/*
 * Stands in as the settings object when an app id or scope cannot be resolved. It keeps the same
 * interop method names so scripts bind normally but fail on use. None of the methods is async, so
 * each one throws at the call itself instead of returning a faulted task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.Settings
{
    internal class WebAppInvalidInAppSettings : IWebAppInAppSettings, IWebAppAutoInteropObject
    {
        [WebAppInteropObjectMethod("get")]
        public Task<object> GetAsync(string propertyName)
        {
            throw new WebAppInvalidInAppSettingsException();
        }

        [WebAppInteropObjectMethod("getAll")]
        public Task<IDictionary<string, object>> GetAllAsync()
        {
            throw new WebAppInvalidInAppSettingsException();
        }

        [WebAppInteropObjectMethod("set")]
        public Task SetAsync(string propertyName, object value)
        {
            throw new WebAppInvalidInAppSettingsException();
        }

        [WebAppInteropObjectMethod("setAll")]
        public Task SetAllAsync(IDictionary<string, object> values, string mode = null)
        {
            throw new WebAppInvalidInAppSettingsException();
        }

        [WebAppInteropObjectMethod("delete")]
        public Task DeleteAsync(string propertyName)
        {
            throw new WebAppInvalidInAppSettingsException();
        }

        /// <summary>
        /// Private, so outside code can only catch it as a general Exception and read its message.
        /// </summary>
        private class WebAppInvalidInAppSettingsException : Exception
        {
            public WebAppInvalidInAppSettingsException() : base("Specified in-app settings are not valid.")
            {

            }
        }
    }

}
