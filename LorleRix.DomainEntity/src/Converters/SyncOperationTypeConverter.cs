using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorleRix.DomainEntity.Converters
{
    /// <summary>
    /// Reads SyncOperationType from any of its names and writes each value under the name declared
    /// first for it (Delete, not Deleted or DELETE), the form the server exchanges.
    /// </summary>
    public class SyncOperationTypeConverter : StringEnumConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var firstDeclared = value?.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(field => Equals(field.GetValue(null), value));
            if (firstDeclared == null)
            {
                base.WriteJson(writer, value, serializer);
                return;
            }

            writer.WriteValue(firstDeclared.Name);
        }
    }
}
