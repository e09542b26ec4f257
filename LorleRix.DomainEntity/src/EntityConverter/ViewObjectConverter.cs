/*
 * Specializes the record converter for views. The view type comes from the fields object, the sort
 * order is parsed from the VIEWDATA XML field, and record GUIDs plus the favorite flag travel as
 * extra top-level properties. The base class drives reading and writing and calls these overrides
 * at fixed points.
 */
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;

namespace LorleRix.DomainEntity.EntityConverter
{
    public class ViewObjectConverter : XrmObjectConverterBase<IViewObject>
    {
        protected override IViewObject CreateXrmObject(JObject jObject)
        {
            // Requires a fields object that contains the view type field.
            string viewType = jObject["fields"][FieldNames.ViewObject.Viewtype].Value<string>();
            return new ViewObject(viewType);
        }

        protected override void FillAdditionalProperties(JObject jObject, IViewObject xrmObject)
        {
            List<string> sortOrder = GetSortOrder((string)jObject["fields"]["VIEWDATA"]);
            xrmObject.SortOrder = sortOrder;

            // recordGuids is optional. When it is absent the method stops here, leaving
            // RecordGuids unset; the base class sets the favorite state after this call in any
            // case.
            var guids = jObject["recordGuids"]?.ToObject<IEnumerable<string>>();

            if (guids == null)
            {
                return;
            }

            xrmObject.RecordGuids = guids.Select(guidAsString => new GUID(guidAsString));
            xrmObject.FavoriteState = jObject.Value<bool>("isFavorite") ? FavorizationState.IsFavorite : FavorizationState.IsNotFavorite;
        }

        protected override void SerializeAdditionalProperties(JsonWriter writer, IViewObject xrmObject, JsonSerializer serializer)
        {
            writer.WritePropertyName("isFavorite");
            writer.WriteValue(xrmObject.IsFavorite);

            WriteRecordGuids(writer, xrmObject);
        }

        private static void WriteRecordGuids(JsonWriter writer, IViewObject xrmObject)
        {
            if (xrmObject.RecordGuids == null)
            {
                return;
            }

            writer.WritePropertyName("recordGuids");
            writer.WriteStartArray();
            foreach (var recordGuid in xrmObject.RecordGuids)
            {
                writer.WriteValue((string)recordGuid);
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// Example: &lt;sortColumns&gt;&lt;column name="NAME"
        /// direction="ASC"/&gt;&lt;/sortColumns&gt; inside VIEWDATA yields ["NAME ASC"]. Returns
        /// null when there is no XML or no sortColumns element, and malformed XML makes LoadXml
        /// throw.
        /// </summary>
        private List<string> GetSortOrder(string viewData)
        {
            if (viewData == null)
            {
                return null;
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(viewData);
            var sortColumns = doc.DocumentElement.GetElementsByTagName("sortColumns");

            if (sortColumns == null || sortColumns.Count == 0)
            {
                return null;
            }

            // Only the first sortColumns element found anywhere below the root is used.
            var childColumns = sortColumns[0].ChildNodes;

            if (childColumns == null)
            {
                return null;
            }

            List<string> sortOrder = new List<string>();

            foreach (XmlNode node in childColumns)
            {
                string attribute = node.Attributes["name"]?.InnerText;
                string order = node.Attributes["direction"]?.InnerText;

                // Columns that lack either a name or a direction are skipped.
                if (!string.IsNullOrEmpty(attribute) && !string.IsNullOrEmpty(order))
                {
                    sortOrder.Add($"{attribute} {order}");
                }
            }

            return sortOrder;
        }
    }
}
