/*
 * Internal data handler contract that tries to build a complex value of a requested type for one
 * field, returning success and the value through an out parameter.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.ValueType;

namespace DorvaLin.Core.Framework.Data.Handler.ComplexValue {
    internal interface ICoreComplexValueHandler : ICoreDataHandler {
        /// <exception cref="CoreIncomparableValueException">
        ///   Thrown when <see cref="ICoreDataHandler.CoreDataObject" /> is <code>null</code>.
        /// </exception>
        bool TryCreateComplexValue<TComplexValue>(IFieldHandlerField field, out IComplexValue complexValue);
    }
}
