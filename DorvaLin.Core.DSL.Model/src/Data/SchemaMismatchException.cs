using System;

namespace DorvaLin.Core.DSL.Model.Data
{
    /// <summary>
    /// Schema data of one field was about to be applied to the definition of another field.
    /// </summary>
    public class SchemaMismatchException : ArgumentException
    {
        public SchemaMismatchException(string schemaFieldName, string definitionFieldName)
            : base($"The schema of field \"{schemaFieldName}\" does not belong to field \"{definitionFieldName}\".")
        {
        }
    }
}
