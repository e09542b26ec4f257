/*
 * Each operation here builds a REST call object from its arguments and hands it to the shared
 * RunCallWithResultAsync or RunCallWithoutResultAsync runners, which return the typed result where
 * there is one. Several methods first check ServerFeatureSet and throw
 * NotSupportedOnBackendException before any call object is built, so an unsupported request never
 * reaches the server. Methods that take an optional cancellation token pass it straight to the
 * runner; the rest run without one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Rest.Calls.Recurrences;
using LorleRix.DomainEntity;

namespace LorleRix.Backend
{
	public abstract partial class OnlineBackendBase :
		RestBackend<IOnlineBackend>,
		IOnlineBackend
	{
		public async Task DeleteDataObjectAsync(IDataObject dataObject)
		{
			var call = new DeleteDataObjectRestCall(dataObject.ObjectTypeName, dataObject.GGUID);

			await RunCallWithResultAsync<DataObject>(call);
		}

		public async Task<DataObjectTag> CreateDataObjectAsync(IDataObject dataObject, bool tagAsRecentlyUsed = false)
		{
			var call = new CreateDataObjectRestCall(dataObject);

			// The flag must be set on the call before it is run, since the call object carries it
			// into the request; callers that omit the argument get false.
			call.TagAsRecentlyUsed = tagAsRecentlyUsed;

			return await RunCallWithResultAsync<DataObjectTag>(call);
		}

		public async Task<DataObjectTag> ConvertDataObjectAsync(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, CancellationToken? cancellationToken = null)
		{
			// Only the Lead to Opportunity pair is gated by the server feature; every other pair
			// of type names is sent straight to the server without a check.
			if(sourceObjectTypeName == ObjectTypeNames.Lead && 
				targetObjectTypeName == ObjectTypeNames.Opportunity && 
				!ServerFeatureSet.ConvertLeadIntoOpportunityEndpoint.IsAvailable)
			{
				throw new NotSupportedOnBackendException();
			}

			var call = new ConvertDataObjectRestCall(sourceObjectTypeName, sourceGuid, targetObjectTypeName);

			return await RunCallWithResultAsync<DataObjectTag>(call, cancellationToken);
		}

		public async Task<DataObjectTag> CommitDuplicatedDataObjectAsync(IDataObject dataObject, CancellationToken? cancellationToken = null)
		{
			var call = new CommitDuplicatedDataObjectRestCall(dataObject);

			return await RunCallWithResultAsync<DataObjectTag>(call, cancellationToken);
		}

		public async Task<GUID> CreateRecurrencePatternAsync(
			ObjectTypeName objectTypeName, 
			IDataObject referenceEvent, 
			IReadOnlyCollection<string> tags = null, 
			IReadOnlyCollection<LinkObject> links = null, 
			CancellationToken? cancellationToken = null)
		{
			// The server must offer the recurrence endpoints; tags and links may be null and are
			// passed to the call as they are.
			if (!ServerFeatureSet.RecurrenceEndpoints.IsAvailable)
			{
				throw new NotSupportedOnBackendException();
			}

			return await RunCallWithResultAsync<GUID>(
				new CreateRecurrentEventRestCall(objectTypeName, referenceEvent, tags, links), cancellationToken
			);
		}

		public async Task<GUID> CreateEmailAsync(
			Stream emlContent, 
			ForeignEditPermission foreignEditPermission = default,
			TimeSpan? timeout = default(TimeSpan?),
			CancellationToken? cancellationToken = null
		)
		{
			// The timeout and the edit permission travel inside the call object, while the token
			// goes to the runner.
			return await RunCallWithResultAsync<GUID>(new CreateEmailCall(emlContent, foreignEditPermission, timeout), cancellationToken);
		}

		public async Task DeleteAddressImageAsync(GUID guid, CancellationToken? cancellationToken = null)
		{
			var call = new DeleteAddressImageRestCall(guid);

			await RunCallWithoutResultAsync(call, cancellationToken);
		}

		public async Task DeleteAddressFromDistributionListAsync(GUID distributionListGuid, GUID addressGuid)
		{
			try
			{
				var call = new DeleteAddressFromDistributionListRestCall(distributionListGuid, addressGuid);

				await RunCallWithoutResultAsync(call);
			}
			catch (BackendException e) when (!(e is NoConnectionException))
			{
				throw new DistributionListRemoveContactFailedException(e);
			}
		}

		public async Task<SubscriptionCheckResult> CheckSubscriptionAsync(SubscriptionType subscriptionType, CancellationToken? cancellationToken = null)
		{
			var call = new CheckSubscriptionRestCall(subscriptionType);

			return await RunCallWithResultAsync<SubscriptionCheckResult>(call, cancellationToken);
		}

		public async Task CreateSurveyAsync(GUID dataObjectGuid, GUID surveyTemplateGuid, CancellationToken? cancellationToken = null)
		{
			await RunCallWithoutResultAsync(new CreateSurveyRestCall(dataObjectGuid, surveyTemplateGuid), cancellationToken);
		}

		public async Task LoginAsync(CancellationToken? cancellationToken = null)
		{
			await RunCallWithoutResultAsync(new LoginRestCall(), cancellationToken);
		}

		public async Task<FailedGuidList> DeactivateContactPersonsAsync(GUID companyGuid, CancellationToken?  cancellationToken = null)
		{
			// When the server lacks this feature the method throws instead of building the call;
			// otherwise the result lists the GUIDs that could not be deactivated.
			if(!ServerFeatureSet.ActivateDeactivateContactPersons.IsAvailable)
			{
				throw new NotSupportedOnBackendException();
			}

			return await RunCallWithResultAsync<FailedGuidList>(
				new DeactivateContactPersonsRestCall(companyGuid), 
				cancellationToken
			);
		}

		public async Task<MapViewSession> CloseMapViewSessionAsync(MapViewSession mapViewSession)
		{
			// The session is sent as the call's input, and the server's reply comes back as a new
			// MapViewSession for the caller to use.
			return await RunCallWithResultAsync<MapViewSession>(new CloseMapViewSessionRestCall(mapViewSession));
		}
	}
}
