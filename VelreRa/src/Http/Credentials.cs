/*
 * Holds the user name, password and tenant of one login.
 */
namespace VelreRa.Http
{
    public class Credentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Tenant { get; set; }
    }
}
