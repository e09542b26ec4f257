/*
 * Backend error with a fixed message saying the user lacks a mobile apps license.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class NoMobileAppsLicenseException : BackendException
    {
        public NoMobileAppsLicenseException() : base("The user doesn't have Mobile Apps License.")
        {
        }
    }
}
