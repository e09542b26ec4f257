/*
 * Product settings exposing a minimum server Version and a read-only collection of supported
 * language strings.
 */
using System;
using System.Collections.Generic;

namespace DorvaLin.CrossApp.Core.Configuration
{
    public interface IProductConfiguration
    {
        Version MinimumServerVersion { get; }

        IReadOnlyCollection<string> SupportedLanguages { get; }
    }
}
