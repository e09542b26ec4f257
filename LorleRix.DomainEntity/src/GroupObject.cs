using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A user group (its id travels as GID).
    /// </summary>
    [JsonConverter(typeof(GroupConverter))]
    public class GroupObject : PermissionObjectBase
    {
        public override UserType UserType => UserType.Group;
    }
}
