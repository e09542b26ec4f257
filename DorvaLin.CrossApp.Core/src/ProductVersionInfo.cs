/*
 * Compile-time version constants. ProductInvariantVersion is defined as GwVersion, so both always
 * hold the same string.
 */
namespace DorvaLin.CrossApp.Core
{
    public static class ProductVersionInfo
    {
        public const string GwVersion = "26.9.0";
        public const string TortaVelVersion = "9.9.0";
        public const string ProductInvariantVersion = GwVersion;
        public const string GitHash = "4d565115f2";
    }
}
