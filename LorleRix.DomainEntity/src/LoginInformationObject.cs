using System;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// One login of the user as the server recorded it: the client it came from and when.
    /// </summary>
    public class LoginInformationObject
    {
        public string ClientName { get; set; }

        public DateTime LoginTimeStamp { get; set; }
    }
}
