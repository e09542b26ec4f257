/*
 * Serializes the current user to a JSON object and reads that same shape back. The output has a
 * nested "fields" object of uppercase user columns, then top-level PrivilegedOperations and
 * LicensedModules, then the direct super groups. Type-specific fields and super groups are handled
 * by the base-class helpers, with the write helpers on one side and ReadTypeSpecificFields and
 * ReadDirectSuperGroups on the other. On read, absent optional values fall back to defaults.
 * Description, time zone and client become empty strings, enabled becomes true, and the operation
 * and module lists become empty.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class CurrentUserConverter : UserConverter<CurrentUserObject>
    {
        protected override void WriteJson(JsonWriter writer, CurrentUserObject entity, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("fields");
            writer.WriteStartObject();

            writer.WritePropertyName("GGUID");
            // The null-conditional writes a JSON null when the user has no GGUID.
            serializer.Serialize(writer, entity.GGUID?.ToString());

            writer.WritePropertyName(OidFieldName);
            // The Oid is written as text. The reader's Value<int> converts it back, for example
            // "42" to 42.
            serializer.Serialize(writer, entity.Oid.ToString());

            writer.WritePropertyName("DISPLAYNAME");
            serializer.Serialize(writer, entity.DisplayName);

            writer.WritePropertyName("DESCRIPTION");
            serializer.Serialize(writer, entity.Description);

            writer.WritePropertyName("EMAILADDRESS");
            serializer.Serialize(writer, entity.EmailAddress);

            writer.WritePropertyName("ENABLED");
            serializer.Serialize(writer, entity.Enabled);

            writer.WritePropertyName("CLIENT");
            serializer.Serialize(writer, entity.Client);

            // The base-class fields are written inside "fields", between CLIENT and
            // PREFERREDCOUNTRY, so ReadTypeSpecificFields finds them in the same object.
            WriteTypeSpecificFields(entity, writer, serializer);

            writer.WritePropertyName("PREFERREDCOUNTRY");
            serializer.Serialize(writer, entity.PreferredCountry);

            writer.WritePropertyName("TIMEZONE");
            // A null time zone is written as an empty string, which matches the empty-string
            // fallback used when reading.
            serializer.Serialize(writer, entity.TimeZone ?? string.Empty);

            // Rights and modules sit outside "fields", where ConvertFromJObject reads them.
            writer.WriteEndObject();

            // These properties are written after the "fields" object has been closed, so they sit
            // at the top level of the user object.
            writer.WritePropertyName("PrivilegedOperations");
            serializer.Serialize(writer, entity.PrivilegedOperations);

            writer.WritePropertyName("LicensedModules");
            serializer.Serialize(writer, entity.LicensedModules);

            WriteDirectSuperGroups(entity, writer);

            writer.WriteEndObject();
        }

        protected override CurrentUserObject ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader, LoadSettings);

            return ConvertFromJObject(jObject);
        }

        private CurrentUserObject ConvertFromJObject(JObject jObject)
        {
            var fields = jObject.Value<JObject>("fields");
            // Every scalar value is read from the nested "fields" object, while the arrays are
            // read from the top level.
            var description = fields.Value<string>("DESCRIPTION") ?? string.Empty;
            var displayName = fields.Value<string>("DISPLAYNAME");
            var globalIdentification = GUID.Parse(fields.Value<string>("GGUID"));
            // OidFieldName is shared with the writer, so both directions use the same key for the
            // Oid.
            var oid = fields.Value<int>(OidFieldName);
            var emailAddress = fields.Value<string>("EMAILADDRESS");
            var jDirectSuperGroups = jObject.Value<JArray>("directSuperGroups");
            var jPriviledgedOperations = jObject.Value<JArray>("PrivilegedOperations");
            var jLicensedModules = jObject.Value<JArray>("LicensedModules");
            var preferredCountry = fields.Value<string>("PREFERREDCOUNTRY");
            var timeZone = fields.Value<string>("TIMEZONE") ?? string.Empty;
            var client = fields.Value<string>("CLIENT") ?? string.Empty;

            // A user whose JSON has no ENABLED key is treated as enabled.
            var enabled = true;
            if (fields.TryGetValue("ENABLED", out var enabledToken))
            {
                enabled = enabledToken.Value<bool>();
            }

            // A missing operations array gives an empty list rather than null, so the user always
            // receives a list.
            List<string> priviledgedOperations;
            if (jPriviledgedOperations != null)
            {
                priviledgedOperations = jPriviledgedOperations.Values()
                    .Select(priviledgedOperation => priviledgedOperation.Value<string>())
                    .ToList();
            }
            else
            {
                priviledgedOperations = new List<string>();
            }

            // Modules follow the same rule: a missing array gives an empty list, and otherwise
            // each element is converted to a string.
            var licensedModules = jLicensedModules == null
                ? new List<string>()
                : jLicensedModules.Values()
                    .Select(module => module.Value<string>())
                    .ToList();

            // Operations and modules can only be passed in through the constructor, while the
            // remaining properties are set by the initializer.
            var user = new CurrentUserObject(priviledgedOperations, licensedModules)
            {
                Description = description,
                DisplayName = displayName,
                GGUID = globalIdentification,
                Oid = oid,
                EmailAddress = emailAddress,
                PreferredCountry = preferredCountry,
                TimeZone = timeZone,
                Client = client,
                Enabled = enabled
            };

            // These helpers run after construction because they fill in an existing user object
            // from the parsed tokens.
            ReadTypeSpecificFields(user, fields);
            ReadDirectSuperGroups(user, jDirectSuperGroups);

            return user;
        }

        protected override CurrentUserObject CreatePermissionObject()
        {
            // Builds a bare user with no operations and a null module list, unlike
            // ConvertFromJObject, which always supplies a module list.
            return new CurrentUserObject(Enumerable.Empty<string>(), null);
        }
    }
}
