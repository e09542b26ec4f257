using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
  /// <summary>
  /// A subclass of <see cref="JsonConverter"/>, responsible for converting a <see cref="Permission"/> object to and from JSON.
  /// </summary>
  public sealed class PermissionConverter : JsonConverter
  {
    /// <summary>
    /// Call <see cref="JsonConverter.WriteJson" />.
    /// </summary>
    /// <param name="writer"></param>
    /// <param name="value"></param>
    /// <param name="serializer"></param>
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      Permission permission = (Permission)value;
      writer.WriteStartObject();
      // The owner GUID is written as its string form and the access right as its integer value,
      // which is the form the reader parses back.
      writer.WritePropertyName("RIGHTOWNERGGUID");
      serializer.Serialize(writer, permission.RightOwnerGguid.ToString());
      writer.WritePropertyName("ACCESSRIGHT");
      serializer.Serialize(writer, (int)permission.AccessRight);

      // ROLE is left out when it is null or whitespace, and a missing ROLE reads back as null.
      if (!String.IsNullOrWhiteSpace(permission.Role))
      {
        writer.WritePropertyName("ROLE");
        serializer.Serialize(writer, permission.Role);
      }
      writer.WriteEndObject();
    }

    /// <summary>
    /// Call <see cref="JsonConverter.ReadJson" />.
    /// </summary>
    /// <param name="reader"></param>
    /// <param name="objectType"></param>
    /// <param name="existingValue"></param>
    /// <param name="serializer"></param>
    /// <returns>Returns created <see cref="Permission"/>.</returns>
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      JObject jObject = JObject.Load(reader);
      return ConvertFromJObject(jObject);
    }

    public Permission ConvertFromJObject(JObject jObject)
    {
      // Keys are matched case-insensitively, so lower- or mixed-case property names are accepted.
      jObject.TryGetValue("RIGHTOWNERGGUID", StringComparison.OrdinalIgnoreCase, out var rightOwnerGuidToken);
      jObject.TryGetValue("ACCESSRIGHT", StringComparison.OrdinalIgnoreCase, out var accessRightToken);
      jObject.TryGetValue("ROLE", StringComparison.OrdinalIgnoreCase, out var roleToken);

      // RIGHTOWNERGGUID and ACCESSRIGHT are required: when either is missing, its token is null
      // and the Value call throws. An integer outside the Right values is still cast without a
      // check.
      return new Permission
      {
        RightOwnerGguid = new GUID(rightOwnerGuidToken.Value<string>()),
        AccessRight = (Permission.Right)accessRightToken.Value<int>(),
        Role = roleToken?.Value<string>(),
      };
    }

    public override bool CanConvert(Type objectType)
    {
      return objectType == typeof(Permission);
    }
  }
}
