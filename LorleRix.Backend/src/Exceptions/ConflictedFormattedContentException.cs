/*
 * A 409 conflict that also records the field whose formatted content conflicted.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Exceptions
{
    public class ConflictedFormattedContentException : ConflictException
    {
        public FieldName FieldName { get; }

        public ConflictedFormattedContentException(FieldName fieldName)
        {
            FieldName = fieldName;
        }
    }
}
