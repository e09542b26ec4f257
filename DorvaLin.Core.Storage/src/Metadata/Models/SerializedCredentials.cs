/*
 * Plain settable properties for a user name, password, host, port and tenant, with no checks.
 */
namespace DorvaLin.Core.Storage.Metadata.Models
{
    public class SerializedCredentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string Tenant { get; set; }
    }
}
