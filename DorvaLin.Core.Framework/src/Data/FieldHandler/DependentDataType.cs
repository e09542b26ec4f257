/*
 * Tells IDependentFieldHandler.OnDependencyChanged whether a field or permissions changed.
 */
namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public enum DependentDataType
    {
        Field,
        Permissions
    }
}
