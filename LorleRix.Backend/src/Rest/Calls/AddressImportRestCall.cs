/*
 * Describes a CSV address import posted as a multipart body, with the import options turned into
 * query parameters through the properties the attributes name. Each option property gives an empty
 * string when its option is off, and the content type carries the boundary of the multipart
 * message. The HTTP timeout is raised to ten minutes after the base call has set up the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Http;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	using LorleRix.Backend.Rest.Attributes;
	using LorleRix.Backend.Rest.Calls.Base;

	[RestPath("type/ADDRESS/csvimport")]
	[HttpMethodPost(nameof(MultipartRequestMessage))]
	[HttpHeader("Content-Type", "{" + nameof(ContentType) + "}")]
	[QueryParameter("user-ids-with-full-access", "{" + nameof(UserIdsWithFullAccess) + "}")]
	[QueryParameter("importtask-keyword", "{" + nameof(Keyword) + "}")]
	[QueryParameter("restrict-fep-to-private", "{" + nameof(RestrictFepToPrivate) + "}")]
	[QueryParameter("create-public-records", "{" + nameof(CreatePublicRecords) + "}")]
	public class AddressImportRestCall : XrmRestCall<AddressImportResult>
	{
		private readonly bool _createPrivateRecords;
		private readonly bool _createPublicRecords;
		private readonly IReadOnlyCollection<int> _usersWithFullAccess;

		private MultipartRequestMessage MultipartRequestMessage { get; }

		public string ContentType { get; }

		/// <summary>
		/// Joins the user ids with commas, e.g. {3, 7} gives "3,7"; a null or empty collection
		/// gives an empty string.
		/// </summary>
		public string UserIdsWithFullAccess => _usersWithFullAccess == null || _usersWithFullAccess.Any() == false
			? string.Empty
			: string.Join(",", _usersWithFullAccess);

		public string RestrictFepToPrivate => _createPrivateRecords ? "true" : string.Empty;

		public string CreatePublicRecords => _createPublicRecords ? "true" : string.Empty;

		public string Keyword { get; }

		public AddressImportRestCall(MultipartRequestMessage multiPartRequestMessage, string keyword, bool createPrivateRecords, bool createPublicRecords, IReadOnlyCollection<int> usersWithFullAccess)
		{
			_createPrivateRecords = createPrivateRecords;
			_createPublicRecords = createPublicRecords;
			_usersWithFullAccess = usersWithFullAccess;

			MultipartRequestMessage = multiPartRequestMessage;
			Keyword = keyword;
			// BoundaryName is read here, so a null multipart message fails in the constructor.
			ContentType = "multipart/form-data; boundary=" + MultipartRequestMessage.BoundaryName;
		}

		protected override void OnHttpRequestCreated(HttpRequest httpRequest)
		{
			base.OnHttpRequestCreated(httpRequest);
			// Set after the base setup, so it replaces any timeout chosen there.
			httpRequest.Timeout = TimeSpan.FromMinutes(10);
		}
	}
}
