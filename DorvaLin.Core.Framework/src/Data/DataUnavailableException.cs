/*
 * Exception for data that cannot be obtained; its factory builds a message naming the data
 * object's type name and GUID.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    public class DataUnavailableException : System.Exception
    {
        public static DataUnavailableException CreateForDataObject(ObjectType objectType, GUID guid)
        {
            return new DataUnavailableException($"The data object {objectType.Name}, {guid} is not available.");
        }

        public DataUnavailableException(string message) : base(message) { }
    }
}
