using System.Threading.Tasks;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Description;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectType}/description")]
    public class GetDescriptionRestCall : XrmRestCall<DataObjectDescription>
    {
        public GetDescriptionRestCall(string objectType)
        {
            ObjectType = objectType;
        }

        public string ObjectType { get; }

        /// <summary>
        /// Sets the object type name as this is not written in the response.
        /// </summary>
        protected override async Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<DataObjectDescription> restResponse)
        {
            await base.ProcessResponseAsync(httpResponse, restResponse);
            
            //Set the ObjectTypeName from the request data as this will not be set in the response
            if (restResponse.Entity != null) 
                restResponse.Entity.ObjectTypeName = ObjectType;
        }
    }
}
