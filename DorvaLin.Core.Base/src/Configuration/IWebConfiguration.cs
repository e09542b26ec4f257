/*
 * Supplies one base Uri to code that needs web configuration.
 */
using System;

namespace DorvaLin.Core.Base.Configuration
{
    public interface IWebConfiguration
    {
        Uri BaseUri { get; }
    }
}
