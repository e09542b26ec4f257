using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Context.Processor
{
    /// <summary>
    /// Exception which is thrown when a query placeholder can not been replaced with valid field value, e.g. the foreign item is <c>null</c> or an invalid/undefined field is referenced.
    /// </summary>
    public class UnsatisfiableQueryPlaceholderException : QueryProcessingException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnsatisfiableQueryPlaceholderException"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        public UnsatisfiableQueryPlaceholderException(FieldName fieldName) : base($"The foreign query placeholder field {fieldName} could not be satisfied.")
        {
        }
    }
}
