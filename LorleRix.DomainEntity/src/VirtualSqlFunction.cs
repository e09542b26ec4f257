/*
 * Acts as a FieldName whose text is a function call such as NAME(A,5). Field parameters go into
 * both a list and a text buffer; literal values go into the buffer only.
 */
using System.Collections.Generic;
using System.Text;

namespace LorleRix.DomainEntity
{
    public class VirtualSqlFunction : FieldName
    {
        private readonly string _functionName;
        private readonly StringBuilder _parametersBuilder;

        public List<FieldName> FieldNames { get; }

        public VirtualSqlFunction(string functionName)
            : base(functionName)
        {
            _functionName      = functionName;
            _parametersBuilder = new StringBuilder();
            FieldNames         = new List<FieldName>();
        }

        public void AddParameter(FieldName fieldName)
        {
            FieldNames.Add(fieldName);
            // Each parameter is stored with a trailing comma, and ToString drops the last comma.
            _parametersBuilder.Append(string.Format("{0},", fieldName));
        }

        public void AddParameter(string value)
        {
            _parametersBuilder.Append(value + ",");
        }

        public void RemoveParameter(FieldName fieldName)
        {
            FieldNames.Remove(fieldName);
            // Removes every matching text occurrence with its comma, while List.Remove drops only
            // the first matching FieldName.
            _parametersBuilder.Replace(string.Format("{0},", fieldName), string.Empty);
        }

        public override string ToString()
        {
            // The buffer A,5, becomes A,5, giving NAME(A,5); with no parameters the result is
            // NAME().
            var parameters = _parametersBuilder.Length > 0
                ? _parametersBuilder.ToString().Remove(_parametersBuilder.Length - 1)
                : string.Empty;
            return _functionName + "(" + parameters + ")";
        }
    }
}
