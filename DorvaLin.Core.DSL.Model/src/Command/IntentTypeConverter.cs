/*
 * Parses intent type text into IntentType, ignoring letter case.
 */
using System;
using DorvaLin.Core.DSL.Model.Intent;

namespace DorvaLin.Core.DSL.Model.Command
{
    public static class IntentTypeConverter
    {
        public static IntentType? FromString(string intentType)
        {
            // Null input and unknown text both return null, so callers can keep a fallback;
            // "OVERLAY" maps to Overlay.
            switch (intentType?.ToLowerInvariant())
            {
                case "default":
                    return IntentType.Default;
                case "overlay":
                    return IntentType.Overlay;
                default:
                    return null;
            }
        }
    }
}
