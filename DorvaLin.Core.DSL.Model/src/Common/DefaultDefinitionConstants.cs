/*
 * Shared string constants, here the context item role "TO_BE_LINKED".
 */
namespace DorvaLin.Core.DSL.Model.Common
{
    public static class DefaultDefinitionConstants
    {
        public struct ContextItemRoles
        {
            public const string ToBeLinked = "TO_BE_LINKED";
        }
    }
}
