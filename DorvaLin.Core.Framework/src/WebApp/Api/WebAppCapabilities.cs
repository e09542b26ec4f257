using System;
using System.Runtime.Serialization;

namespace DorvaLin.Core.Framework.WebApp.Api {
    /// <summary>
    /// The API can provide additional functionality only available if the corresponding capabilities are given.
    /// This way, different web servers can serve different WebApps (e.g. provided by different apps) the
    /// appropriate API.
    /// </summary>
    [Flags]
    public enum WebAppCapabilities {
        /// <summary>
        /// The API offers no additional functionality.
        /// </summary>
        None = 0,
        /// <summary>
        /// The API can execute OData requests (so-called "rest" requests).
        /// </summary>
        [EnumMember(Value = "rest")]
        Rest = 1 << 0
    }
}
