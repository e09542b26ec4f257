/*
 * Raised with a fixed message when the user lacks a license for the service.
 */
namespace LorleRix.Backend.Exceptions
{
    public class MissingLicenseException : BackendException
    {
        public MissingLicenseException() : base(
            "The user is missing a license to use the service.")
        {
        }
    }
}
