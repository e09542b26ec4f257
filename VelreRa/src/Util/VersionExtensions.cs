using System;

namespace VelreRa.Util
{
    public static class VersionExtensions
    {
        /// <summary>
        /// Creates a new <see cref="Version"/> and replaces values which are undefined (-1) with zero.
        /// </summary>
        /// <param name="version">The <see cref="Version"/> instance.</param>
        /// <returns>A new <see cref="Version"/> instance which is identitcal to <paramref name="version"/> 
        /// but has undefined values (-1) replaced by zero.</returns>
        public static Version Normalize(this Version version)
        {
            return new Version(Normalize(version.Major), Normalize(version.Minor), Normalize(version.Build), Normalize(version.Revision));
        }

        private static int Normalize(int i)
        {
            return i <= -1 ? 0 : i;
        }
    }
}
