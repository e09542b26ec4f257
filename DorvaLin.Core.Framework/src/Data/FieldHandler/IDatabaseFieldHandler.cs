/*
 * Field handler that can also report whether a field is dirty.
 */
namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public interface IDatabaseFieldHandler : IFieldHandler
    {
        bool IsDirty(IFieldHandlerField field);
    }
}
