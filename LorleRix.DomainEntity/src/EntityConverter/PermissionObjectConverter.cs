/*
 * Abstract base for converting permission objects to and from a JSON object made of a "fields"
 * object, an optional "GRANTEDFOREIGNEDITPERMISSIONTYPES" array and a "directSuperGroups" array.
 * The base reads and writes the shared fields. Subclasses supply the key of the numeric id, create
 * the concrete instance, and read and write their own extra fields. ReadJson splits the JSON into
 * its three parts, and ConvertFromJObject fills the shared fields, calls the subclass hook, then
 * adds object type permissions and super groups.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter {
  /// <summary>
  /// A subclass of <see cref="JsonConverter"/>
  /// </summary>
  public abstract class PermissionObjectConverter : JsonConverter {
    /// <summary>
    /// Key inside "fields" under which the optional numeric Oid is written and read; each subclass
    /// chooses its own.
    /// </summary>
    protected abstract string OidFieldName { get; }

    /// <summary>
    /// Call <see cref="JsonConverter.WriteJson" />.
    /// </summary>
    /// <param name="writer"></param>
    /// <param name="value"></param>
    /// <param name="serializer"></param>
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
      IPermissionObject permissionObject = (IPermissionObject)value;
      writer.WriteStartObject();

      writer.WritePropertyName("fields");
      writer.WriteStartObject();
      writer.WritePropertyName("GGUID");
      serializer.Serialize(writer, permissionObject.GGUID?.ToString());
      // When Oid has no value the key is left out, and reading sets Oid only if the key exists, so
      // an absent Oid stays absent. The value is written as a string and read back with
      // Value<int>(), so "42" becomes 42.
      if (permissionObject.Oid.HasValue) {
        writer.WritePropertyName(OidFieldName);
        serializer.Serialize(writer, permissionObject.Oid.ToString());
      }
      writer.WritePropertyName("DISPLAYNAME");
      serializer.Serialize(writer, permissionObject.DisplayName);
      writer.WritePropertyName("DESCRIPTION");
      serializer.Serialize(writer, permissionObject.Description);
      writer.WritePropertyName("DOMAINNAME");
      serializer.Serialize(writer, permissionObject.DomainName);
      writer.WritePropertyName("CLIENT");
      serializer.Serialize(writer, permissionObject.Client);
      writer.WritePropertyName("EMAILADDRESS");
      serializer.Serialize(writer, permissionObject.EmailAddress);
      // Subclass fields go inside the "fields" object, after the shared ones and before it is
      // closed.
      WriteTypeSpecificFields(permissionObject, writer, serializer);
      writer.WriteEndObject();

      // The permissions array is left out when it is null or empty, but directSuperGroups is
      // always written, even as an empty array.
      WriteObjectTypePermissions(permissionObject, writer);
      WriteDirectSuperGroups(permissionObject, writer);
      writer.WriteEndObject();
    }

    protected abstract void WriteTypeSpecificFields(IPermissionObject permissionObject, JsonWriter writer, JsonSerializer serializer);

    /// <summary>
    /// Call <see cref="JsonConverter.ReadJson" />.
    /// </summary>
    /// <param name="reader"></param>
    /// <param name="objectType"></param>
    /// <param name="existingValue"></param>
    /// <param name="serializer"></param>
    /// <returns>Returns created <see cref="IPermissionObject"/>, depending on the actual implementation of <see cref="CreatePermissionObject"/>.</returns>
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {

      JObject jObject = JObject.Load(reader);
      // Value<JArray> returns null for a missing key, and the add helpers then do nothing.
      // "fields" is required because ConvertFromJObject reads from it without a null check.
      return ConvertFromJObject(jObject.Value<JArray>("GRANTEDFOREIGNEDITPERMISSIONTYPES"), jObject.Value<JArray>("directSuperGroups")
        , jObject.Value<JObject>("fields"));
    }

    private IPermissionObject ConvertFromJObject(JArray objectTypePermissionsJArray, JArray superGroupsJArray, JObject fieldsJObject) {
      // A missing DESCRIPTION or CLIENT becomes an empty string. The other missing strings stay
      // null.
      string description = fieldsJObject.Value<string>("DESCRIPTION") ?? String.Empty;
      string displayName = fieldsJObject.Value<string>("DISPLAYNAME");
      // GGUID is parsed unconditionally, so an unparsable or missing value fails before any
      // instance is created.
      GUID gguid = GUID.Parse(fieldsJObject.Value<string>("GGUID"));
      string domainName = fieldsJObject.Value<string>("DOMAINNAME");
      string client = fieldsJObject.Value<string>("CLIENT") ?? String.Empty;
      string emailAddress = fieldsJObject.Value<string>("EMAILADDRESS");

      IPermissionObject permissionObject = CreatePermissionObject();
      permissionObject.Description = description;
      permissionObject.DisplayName = displayName;
      permissionObject.GGUID = gguid;
      permissionObject.DomainName = domainName;
      permissionObject.Client = client;
      permissionObject.EmailAddress = emailAddress;
      if (fieldsJObject.TryGetValue(OidFieldName, out JToken oidToken)) {
        permissionObject.Oid = oidToken.Value<int>();
      }
      // Type-specific fields are read only after all the shared fields have been set.
      AddTypeSpecificFields(permissionObject, fieldsJObject);
      AddObjectTypePermissions(permissionObject, objectTypePermissionsJArray);
      AddDirectSuperGroups(permissionObject, superGroupsJArray);
      return permissionObject;
    }

    /// <summary>
    /// Creates an instance of the actual implementation of <see cref="IPermissionObject"/>.
    /// </summary>
    /// <returns>Returns an instance of the actual implementation of <see cref="IPermissionObject"/></returns>
    protected abstract IPermissionObject CreatePermissionObject();

    /// <summary>
    /// Implements reading type specific fields from the given <see cref="JObject"/>. 
    /// </summary>
    /// <param name="permissionObject">The permission object to add the fields to.</param>
    /// <param name="jObject">The JSON object containing the field values.</param>
    protected abstract void AddTypeSpecificFields(IPermissionObject permissionObject, JObject jObject);

    private void AddObjectTypePermissions(IPermissionObject permissionObject, JArray jArray) {
      // A missing array leaves the object's permissions unchanged.
      if (permissionObject == null || jArray == null) return;

      // Each element is converted to a string and then cast to ObjectTypeName. The names are
      // collected into a list before any right is added.
      foreach (string objectTypeName in
                      (from objectTypeToken in jArray select objectTypeToken.Value<string>()).ToList()) {
        permissionObject.AddRightForObjectType((ObjectTypeName)objectTypeName);
      }
    }

    private void WriteObjectTypePermissions(IPermissionObject permissionObject, JsonWriter writer) {

      if (permissionObject?.ObjectTypePermissions != null && permissionObject.ObjectTypePermissions.Any()) {
        writer.WritePropertyName("GRANTEDFOREIGNEDITPERMISSIONTYPES");
        writer.WriteStartArray();
        foreach (string objectTypeName in permissionObject.ObjectTypePermissions) {
          writer.WriteValue(objectTypeName);
        }
        writer.WriteEndArray();
      }
    }

    /// <summary>
    /// Adds the given array of supergroups to the given <see cref="IPermissionObject"/>.
    /// </summary>
    /// <param name="permissionObject">An <see cref="IPermissionObject"/>.</param>
    /// <param name="superGroupsJArray">An array of GUIDs, in string value, identifying supergroups.</param>
   protected void AddDirectSuperGroups(IPermissionObject permissionObject, JArray superGroupsJArray)
    {
      if (permissionObject == null || superGroupsJArray == null) return;

      // Select is lazy, so each GUID is built only when AddRange enumerates the sequence. An
      // invalid string fails during that call.
      var superGroups = superGroupsJArray.Select(guidValue => new GUID(guidValue.Value<string>()));
      permissionObject.DirectSuperGroups.AddRange(superGroups);
    }

    protected void WriteDirectSuperGroups(IPermissionObject permissionObject, JsonWriter writer)
    {
      // Assumes DirectSuperGroups is non-null; there is no check here as there is for
      // ObjectTypePermissions.
      writer.WritePropertyName("directSuperGroups");
      writer.WriteStartArray();
      foreach (var directSuperGroup in permissionObject.DirectSuperGroups)
      {
        writer.WriteValue(directSuperGroup.ToString());
      }
      writer.WriteEndArray();
    }
  }
}
