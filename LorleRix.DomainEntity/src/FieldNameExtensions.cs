/*
 * Helpers for field names that may carry an object type prefix before the last dot. They split off
 * that prefix, test for it, replace it and build derived format field names. AddressableFieldName
 * resolves a prefix that marks the source or target type into the concrete type name passed in.
 */
using System;

namespace LorleRix.DomainEntity
{
    public static class FieldNameExtensions
    {
        public static FieldName AddressableFieldName(
            this FieldName fieldName,
            ObjectTypeName sourceObjectTypeName,
            ObjectTypeName targetObjectTypeName)
        {
            // Without both type names there is nothing to resolve, so the name comes back
            // unchanged.
            if (sourceObjectTypeName == null || targetObjectTypeName == null)
                return fieldName;

            ObjectTypeName withoutField;
            FieldName withField;

            ExtractObjectTypeNameAndFieldName(fieldName, out withoutField, out withField);

            // A source-type prefix is replaced by the source type name, and an unprefixed name or
            // a target-type prefix gets the target type. Any other prefix leaves the name as it
            // was.
            if(withoutField != null && withoutField.IsSourceType())
                return withField.FullyQualify(sourceObjectTypeName);

            if(withoutField == null || withoutField.IsTargetType())
                return withField.FullyQualify(targetObjectTypeName);

            return fieldName;
        }

        public static void ExtractQualificationAndFieldName(string maybeQualifiedFieldName, out string qualification, out FieldName fieldName)
        {
            if (maybeQualifiedFieldName == null)
            {
                qualification = null;
                fieldName = null;
                return;
            }

            // Splitting at the last dot keeps inner dots in the qualification: "A.B.NAME" gives
            // "A.B" and "NAME", while "NAME" gives a null qualification.
            var lastDot = maybeQualifiedFieldName.LastIndexOf('.');
            if (lastDot < 0)
            {
                qualification = null;
                fieldName = maybeQualifiedFieldName;
            }
            else
            {
                qualification = maybeQualifiedFieldName.Substring(0, lastDot);
                fieldName = maybeQualifiedFieldName.Substring(lastDot + 1);
            }
        }

        public static void ExtractObjectTypeNameAndFieldName(this FieldName maybeQualifiedFieldName, out ObjectTypeName objectTypeName, out FieldName fieldName)
        {
            string qualification;
            ExtractQualificationAndFieldName(maybeQualifiedFieldName, out qualification, out fieldName);
            objectTypeName = qualification;
        }

        public static bool IsQualified(this FieldName fieldName)
        {
            // Requires a dot after the first character, so ".NAME" counts as unqualified here even
            // though the extract methods split it into "" and "NAME".
            return fieldName != null && ((string)fieldName).IndexOf('.') > 0;
        }

        public static FieldName GetUnqualifiedFieldName(this FieldName maybeQualifiedFieldName)
        {
            FieldName unqualifiedFieldName;
            ObjectTypeName objectTypeName;
            maybeQualifiedFieldName.ExtractObjectTypeNameAndFieldName(out objectTypeName, out unqualifiedFieldName);
            return unqualifiedFieldName;
        }

        public static FieldName FullyQualify(this FieldName fieldName,
            ObjectTypeName objectTypeName)
        {
            // Any existing prefix is dropped first, so "OLD.NAME" with type "NEW" becomes
            // "NEW.NAME".
            if (string.IsNullOrEmpty(fieldName))
                return null;

            if(string.IsNullOrEmpty(objectTypeName))
                return fieldName;


            return $"{objectTypeName}" + "." + fieldName.GetUnqualifiedFieldName();
        }

        public static FieldName GetFormatFieldName(this FieldName fieldName)
        {
            // Notes2 maps to its own format field, and any other name gets FORMAT appended, so
            // "TEXT" becomes "TEXTFORMAT".
            return fieldName == FieldNames.Notes2
                ? FieldNames.GwNotesFormat
                : $"{fieldName}FORMAT";
        }

        public static FieldName GetFormattedContentFieldName(this FieldName fieldName)
        {
            return $"{fieldName}_FORMATTED_CONTENT";
        }

        public static bool IsSourceField(this FieldName fieldName)
        {
            ObjectTypeName objectTypeName;
            FieldName baseName;

            ExtractObjectTypeNameAndFieldName(fieldName, out objectTypeName, out baseName);

            // True when the part before the last dot is recognized as the source type.
            return objectTypeName.IsSourceType();
        }
    }
}
