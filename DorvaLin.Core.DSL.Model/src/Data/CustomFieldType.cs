/*
 * Special kinds of a field, beyond its FieldType; None is the first value.
 */
namespace DorvaLin.Core.DSL.Model.Data
{
    public enum CustomFieldType
    {
        None,
        User,
        UserWithCustomValues,
        PersonDays,
        Currency,
        Money,
    }
}
