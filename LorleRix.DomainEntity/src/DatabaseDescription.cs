/*
 * Names a database, gives its GGuid and says whether it is the default.
 */
namespace LorleRix.DomainEntity
{
    public class DatabaseDescription
    {
        public string Name { get; set; }

        public string GGuid { get; set; }

        public bool IsDefault { get; set; }
    }
}
