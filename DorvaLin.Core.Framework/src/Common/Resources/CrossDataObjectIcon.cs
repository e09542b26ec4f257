/*
 * Returns the icon to show for a data record of a given object type. The icon comes from the type
 * definition, using a subtype-specific icon when a subtype is given. When a GUID is supplied, that
 * icon is wrapped together with the object type name and the GUID. Without a GUID, the
 * definition's own icon is returned unwrapped.
 */
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Resources;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Common.Resources
{
    public class CrossDataObjectIcon : CrossIcon
    {
        public static CrossIcon Create(IObjectTypeDefinition objectTypeDefinition, GUID gguid)
        {
            var icon = objectTypeDefinition.Icons.RecordIcon;
            // With no GUID there is nothing record-specific to attach, so the shared record icon
            // is returned as is.
            if (gguid == null)
                return icon;
            return new CrossDataObjectIcon(icon, objectTypeDefinition.ObjectType.Name, gguid);
        }

        /// <summary>
        /// A null or empty subType falls back to the two-argument overload, so the result is the
        /// same as asking for the plain record icon.
        /// </summary>
        public static CrossIcon Create(IObjectTypeDefinition objectTypeDefinition, GUID gguid, string subType)
        {
            if (string.IsNullOrEmpty(subType))
                return Create(objectTypeDefinition, gguid);
            var icon = objectTypeDefinition.Icons.RecordSubTypeIcon(subType);
            if (gguid == null)
                return icon;
            return new CrossDataObjectIcon(icon, objectTypeDefinition.ObjectType.Name, gguid);
        }
        
        public CrossCraftyIcon GenericRecordIcon { get; }
        public ObjectTypeName ObjectTypeName { get; }
        public GUID Gguid { get; }

        private CrossDataObjectIcon(CrossCraftyIcon genericRecordIcon, ObjectTypeName objectTypeName, GUID gguid)
        {
            GenericRecordIcon = genericRecordIcon;
            ObjectTypeName = objectTypeName;
            Gguid = gguid;
        }
    }
}
