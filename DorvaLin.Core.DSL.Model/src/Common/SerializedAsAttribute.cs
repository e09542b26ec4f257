using System;

namespace DorvaLin.Core.DSL.Model.Common
{
    /// <summary>
    /// Marks a member of a Definition class for serialization as an XML element or attribute.
    /// </summary>
    public class SerializedAsAttribute : Attribute
    {
        /// <summary>
        /// Fixed after construction. It is the name the marked member is serialized under.
        /// </summary>
        public string SerializedName { get; private set; }
        
        public SerializedAsAttribute(string serializedName)
        {
            SerializedName = serializedName;
        }
    }
}
