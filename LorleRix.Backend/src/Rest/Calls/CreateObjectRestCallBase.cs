/*
 * Shared base for calls that create an object by posting it to the path for its object type. It
 * counts 201 Created as success and turns the tag read from the response location into the result
 * type through CreateObjectTag, which each derived call supplies. Both steps are sealed, so
 * derived calls can change only that conversion.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/{ObjectTypeName}")]
	[HttpMethodPost("Object")]
	[HttpHeader("Content-Type", "application/json; charset=UTF-8")]
	public abstract class CreateObjectRestCallBase<T, TObjectTag> : XrmRestCall<TObjectTag>
		where T : IReferableObject
		where TObjectTag : class, IReferableObjectTag
	{
		public T Object { get; }

		public string ObjectTypeName => (string)Object.ObjectTypeName;

		protected CreateObjectRestCallBase(T @object)
		{
			Object = @object;
		}

		protected sealed override void AssembleSuccessStatusCodes(System.Collections.Generic.HashSet<HttpStatusCode> successStatusCodes)
		{
			base.AssembleSuccessStatusCodes(successStatusCodes);
			successStatusCodes.Add(HttpStatusCode.Created);
		}

		protected sealed override Task ProcessResponseAsync(Http.HttpResponse httpResponse, RestResponse<TObjectTag> restResponse)
		{
			var dataObjectTag = ReadDataObjectTagFromResponseLocation(httpResponse, (ObjectTypeName)ObjectTypeName);
			// When no tag can be read from the location, the entity is null and CreateObjectTag is
			// not called.
			restResponse.Entity = dataObjectTag == null ? null : CreateObjectTag(dataObjectTag);
			return Task.CompletedTask;
		}

		protected abstract TObjectTag CreateObjectTag(DataObjectTag dataObjectTag);
	}
}
