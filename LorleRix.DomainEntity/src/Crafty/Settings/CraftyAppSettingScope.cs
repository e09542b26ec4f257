/*
 * Whether an app setting applies globally or to a single user.
 */
namespace LorleRix.DomainEntity.Crafty.Settings
{
    public enum CraftyAppSettingScope
    {
        Global,

        User
    }
}
