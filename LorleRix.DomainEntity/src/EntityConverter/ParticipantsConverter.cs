/*
 * Reads a JSON array of data objects into a ParticipantList. Each element goes through the
 * inherited XrmObjectFromJObject, whose object is created by CreateXrmObject with the type name
 * taken from the element's "fields"."TYPE" value.
 */
using LorleRix.DomainEntity.Converters;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
  public class ParticipantsConverter : DataObjectConverter
  {
    protected override IDataObject CreateXrmObject(JObject jObject)
    {
      return new DataObject((ObjectTypeName)jObject["fields"]["TYPE"].ToString());
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      JToken jToken = JToken.ReadFrom(reader);
      ParticipantList result = new ParticipantList();
      foreach (JToken memberToken in jToken)
      {
        result.AddObject(XrmObjectFromJObject(memberToken as JObject));
      }

      return result;
    }
  }
}
