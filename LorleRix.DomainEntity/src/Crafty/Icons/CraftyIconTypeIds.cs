/*
 * Lowercase string identifiers, one per kind of icon type. Being const, their values are compiled
 * into every assembly that uses them.
 */
namespace LorleRix.DomainEntity.Crafty.Icons
{
    public static class CraftyIconTypeIds
    {
        public const string App = "app";

        public const string Icon = "icon";

        public const string Field = "field";

        public const string DataObject = "dataobject";

        public const string View = "view";

        public const string LinkWith = "linkwith";

        public const string File = "file";
    }
}
