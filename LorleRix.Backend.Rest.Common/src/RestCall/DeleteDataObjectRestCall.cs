/*
 * Describes a DELETE of one data object addressed by its type and id, which fill the {ObjectType}
 * and {Gguid} path segments. Neither value is checked for null.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [HttpMethodDelete]
    [RestPath("type/{ObjectType}/{Gguid}")]
    public class DeleteDataObjectRestCall : XrmRestCall<DataObject>
    {
        string ObjectType { get; }
        string Gguid { get; }

        public DeleteDataObjectRestCall(string objectType, string gguid)
        {
            this.ObjectType = objectType;
            this.Gguid = gguid;
        }
    }
}
