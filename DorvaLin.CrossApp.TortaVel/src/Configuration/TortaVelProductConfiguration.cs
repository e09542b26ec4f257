using System;
using System.Collections.Generic;
using DorvaLin.CrossApp.Core.Configuration;

namespace DorvaLin.CrossApp.TortaVel.Configuration
{
    /// <summary>
    /// Konfigurationsklasse für TortaVel.
    /// Diese enthält alle wichtigen Konfigurationsmerkmale der App, wie z.B. welche Sprachen unterstützt werden.
    /// </summary>
    public class TortaVelProductConfiguration : IProductConfiguration
    {
        public Version MinimumServerVersion { get; }

        /// <summary>
        /// Two-letter ISO 639-1 language codes the app offers.
        /// </summary>
        public IReadOnlyCollection<string> SupportedLanguages { get; } = new[]
        {
            "de",
            "en",
            "es",
            "hu",
            "nl",
            "ro",
            "fr",
            "it",
            "tr",
            "cs",
            "pl",
            "pt"
        };
    }
}
