/*
 * Login data flattened for storage: user name, tenant, host and port are copied from an
 * ILoginData, and the password field holds the result of a salted-hash call.
 */
using VelreRa.Http;
using VelreRa.Util;

namespace DorvaLin.Core.Storage.Database.Model
{
  public class SerializedCredentials
  {
    public string UserName { get; set; }
    public string Password { get; set; }
    public string Host { get; set; }
    public int Port { get; set; }
    public string Tenant { get; set; }

    public SerializedCredentials()
    {
    }

    public SerializedCredentials( ILoginData loginData, IHashUtil hashUtil )
    {
      UserName = loginData.Credentials.UserName;
      // No field ever receives the plain password from the login data; only the hash result is
      // kept.
      Password = hashUtil.GenerateSaltedHash( loginData.Credentials.Password );
      Host = loginData.WebService.Host;
      Port = loginData.WebService.Port;
      Tenant = loginData.Credentials.Tenant;
    }
  }
}
