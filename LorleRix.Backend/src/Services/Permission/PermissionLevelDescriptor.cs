/*
 * Pairs a permission level with a Hidden flag; both properties are set only by the constructor.
 */
namespace LorleRix.Backend.Services.Permission
{
    public class PermissionLevelDescriptor<TLevel>
    {
        public TLevel Level { get; }
        public bool Hidden { get; }

        public PermissionLevelDescriptor(TLevel level, bool hidden)
        {
            Level = level;
            Hidden = hidden;
        }
    }
}
