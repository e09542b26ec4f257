/*
 * Declares a disposable collection of web view controls together with a registrar for them.
 */
using DorvaLin.Core.Framework.Common.Controls.Web;
using System;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Web.Interop.Registry
{
    public interface IWebViewControlCollection : IDisposable
    {
        WebViewControlRegistrar Registrar { get; }
        IEnumerable<ICrossWebViewControl> Controls { get; }
    }
}
