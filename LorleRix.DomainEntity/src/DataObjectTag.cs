/*
 * Identifies a data object by its type name, GGUID and ETag, and compares tags by value over all
 * three. FromDataObject copies these from an IDataObject, casting its GGUID to GUID. Two tags for
 * the same object with different ETags are therefore unequal, and Equals, GetHashCode and the
 * operators all use the same three fields.
 */
namespace LorleRix.DomainEntity
{
    public class DataObjectTag : System.IEquatable<DataObjectTag>, IReferableObjectTag
    {
        public ObjectTypeName ObjectTypeName { get; }
        public GUID GGUID { get; }
        public string ETag { get; }

        public DataObjectTag(ObjectTypeName objectTypeName, GUID gguid, string eTag)
        {
            ObjectTypeName = objectTypeName;
            GGUID = gguid;
            ETag = eTag;
        }

        /// <summary>
        /// ETag stays null here, so this tag equals only tags whose ETag is also null.
        /// </summary>
        public DataObjectTag(ObjectTypeName objectTypeName, GUID gguid)
        {
            ObjectTypeName = objectTypeName;
            GGUID = gguid;
        }

        public static DataObjectTag FromDataObject(IDataObject dataObject)
        {
            return new DataObjectTag(dataObject.ObjectTypeName, (GUID)dataObject.GGUID, dataObject.ETag);
        }

        public bool Equals(DataObjectTag other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return Equals(ObjectTypeName, other.ObjectTypeName) && Equals(GGUID, other.GGUID) && string.Equals(ETag, other.ETag);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Exact type match: an instance of a subclass never equals a plain DataObjectTag, even
            // with identical fields.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((DataObjectTag)obj);
        }


        public override int GetHashCode()
        {
            // Null fields contribute 0, so tags that are equal under Equals, including ones with a
            // null ETag, always hash alike.
            return ((ObjectTypeName != null ? ObjectTypeName.GetHashCode() : 0) * 397 ^ (GGUID != null ? GGUID.GetHashCode() : 0)) * 397 ^ (ETag != null ? ETag.GetHashCode() : 0);
        }

        public static bool operator ==(DataObjectTag left, DataObjectTag right)
        {
            // Static object.Equals returns true for two nulls and false for one null, then calls
            // Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(DataObjectTag left, DataObjectTag right)
        {
            return !Equals(left, right);
        }
    }
}
