/*
 * A dossier item data object that, given the record it was read from, works out which object the
 * item points at and sets its own object type and identifier to that target.
 */
using System;
using Newtonsoft.Json;
using LorleRix.DomainEntity.EntityConverter;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(DossierDataObjectConverter))]
    public class DossierDataObject : DataObject
    {
        public DossierDataObject()
            : base("DOSSIERITEM")
        {
        }

        public void ResolveTargetFields(GUID sourceObjectGuid)
        {
            string dossierItemPropertySuffix;

            // {Bearbeiten von Mandanten Attributen}
            if (Fields.ContainsKey(FieldNames.Gguid) && Fields.ContainsKey(FieldNames.Dossier.ObjectType))
            {
                // When the item already has its own id and object type field, only the type name
                // is taken from that field.
                ObjectTypeName = (string) Fields[FieldNames.Dossier.ObjectType];
            }
            // {Bearbeiten von Adress Attributen}
            else
            {
                var refGuid = new GUID((string) Fields[FieldNames.Dossier.Gguid1]);
                // An item links two records through fields suffixed 1 and 2. If Gguid1 holds the
                // literal checked here or the source's own GUID, side 2 is the target; otherwise
                // side 1 is. For example, source X with Gguid1 equal to X gives suffix 2.
                if (refGuid.Equals("00000000000000000000000000000000") || refGuid.Equals(sourceObjectGuid))
                {
                    dossierItemPropertySuffix = "2";
                }
                else
                {
                    dossierItemPropertySuffix = "1";
                }

                // Copies the chosen side's id into Gguid and its type into ObjectTypeName, so
                // suffix 2 reads Gguid2 and the type field ending in 2.
                Fields[FieldNames.Gguid] = Fields[$"{FieldNames.Gguid}{dossierItemPropertySuffix}"];
                ObjectTypeName = (string) Fields[$"{FieldNames.Dossier.ObjectType}{dossierItemPropertySuffix}"];
            }
        }
    }
}
