/*
 * Base contract for reading and writing a field's value, lock state and right; each method takes
 * the field, so per-field data arrives through that argument.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    /// <summary>
    /// Handler must be stateless!
    /// </summary>
    public interface IFieldHandler
    {
        FieldInputState? InputStateOverride { get; }

        bool IsLocked(IFieldHandlerField field);

        FieldRight GetRight(IFieldHandlerField field);

        T GetValue<T>(IFieldHandlerField field);

        void SetValue<T>(IFieldHandlerField field, T value);
    }
}
