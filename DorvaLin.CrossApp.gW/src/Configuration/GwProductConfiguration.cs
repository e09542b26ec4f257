/*
 * Fixed product requirements: the lowest server version accepted and the supported language codes.
 */
using System;
using System.Collections.Generic;
using DorvaLin.CrossApp.Core.Configuration;

namespace DorvaLin.CrossApp.gW.Configuration
{
    public class GwProductConfiguration : IProductConfiguration
    {
        public Version MinimumServerVersion { get; } = new Version(18, 1, 1);
        
        /// <summary>
        /// Twelve two-letter codes, exposed as a read-only view of the array.
        /// </summary>
        public IReadOnlyCollection<string> SupportedLanguages { get; } = new []
        {
            "en", "de", "cs", "es", "fr", "hu", "it", "pl", "pt", "ro", "tr", "nl"
        };
    }
}
