/*
 * Gender codes fixed at 0 to 3; the explicit numbers keep stored values stable if members are
 * reordered.
 */
namespace LorleRix.DomainEntity
{
    using Newtonsoft.Json;

    public enum Gender
    {
        Male = 0,

        Female = 1,

        Diverse = 2,

        Both = 3,
    }
}
