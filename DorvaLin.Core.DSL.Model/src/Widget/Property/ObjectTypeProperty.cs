/*
 * Wraps, as the property's value, an object type created from a fully qualified type id string.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    public class ObjectTypeProperty : AbstractValueProperty<ObjectType>
    {
        public ObjectTypeProperty(string objectTypeId) : base(ObjectType.CreateWithFullyQualifiedTypeId(objectTypeId))
        {
        }
    }
}
