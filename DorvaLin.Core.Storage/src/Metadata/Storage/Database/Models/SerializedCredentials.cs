/*
 * Plain record of user name, password, host, port and tenant. It carries no SQLite attributes, and
 * ResetAsync drops its table.
 */
namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Models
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
