namespace DorvaLin.Core.Storage.Common.Backend
{
	#region Namespaces
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using DorvaLin.Core.Base;
	using LorleRix.Backend;
	using LorleRix.Backend.Exceptions;
	using LorleRix.DomainEntity;
	using LorleRix.DomainEntity.Crafty.Settings;
	using LorleRix.DomainEntity.Query;
	using LorleRix.DomainEntity.Settings;
	using LorleRix.DomainEntity.Tagging;

	#endregion

	public partial class CombinedBackend : BackendInterceptor
	{

		#region Public Methods

		/// <inheritdoc/>
		/// <returns>A <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous operation. When the task is completed successfully, the <see cref="System.Threading.Tasks.Task{TResult}.Result"/> property will be set to the data object list (<see cref="LorleRix.DomainEntity.DataObjectList"/>). When the task is cancelled, it will be set to <see langword="null"/>.</returns>
		public override async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, LorleRix.DomainEntity.Query.Query query, string searchTerm, IReadOnlyCollection<SmartTag> smartTags, Int32 page, Int32 entriesPerPage, IReadOnlyCollection<FieldName> fields, Boolean excludePrivateForeignRecords = true, Boolean includeUncommittedRecords = true, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			// When offline mode is off, the server call is made outside any try block, so a
			// NoConnectionException reaches the caller unchanged.
			if (!OfflineModeEnabled)
				return await base.GetDataObjectList(objectTypeName, query, searchTerm, smartTags, page, entriesPerPage, fields, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);

			// Only NoConnectionException leads to the local store. Any other server error, and
			// cancellation, still reaches the caller, so an offline answer never hides a real
			// failure.
			try
			{
				// Offline mode is on, so the server is still asked first. The local store answers
				// only if this call throws NoConnectionException.
				return await base.GetDataObjectList(objectTypeName, query, searchTerm, smartTags, page, entriesPerPage, fields, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
			}
			catch (NoConnectionException)
			{
			}

			// Offline results are queried with excludePrivateForeignRecords and
			// includeUncommittedRecords forced to false, so the local store ignores the caller's
			// values for both flags.
			return await _localBackend.GetDataObjectList(objectTypeName, query, searchTerm, smartTags, page, entriesPerPage, fields, false, false, cancellationToken);
		}

		/// <inheritdoc/>
		/// <returns>A <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous operation.</returns>
		public override async Task<SmartTagList> GetDataObjectSmartTags(ObjectTypeName objectTypeName, GUID gguid, SmartTagType? type = default(SmartTagType?), String source = default(String), String cachedEtag = default(String), CancellationToken? cancellationToken = default(CancellationToken?))
		{
			try
			{
				return await base.GetDataObjectSmartTags(objectTypeName, gguid, type, source, cachedEtag, cancellationToken);
			}
			catch (NoConnectionException)
			{
				// Unlike the other reads, this method always tries the server first and only
				// checks the offline setting once the connection has failed. When offline mode is
				// off, the original NoConnectionException is rethrown with its stack intact.
				if (!OfflineModeEnabled)
					throw;

				// The same cachedEtag is passed on to the local store, so an etag taken from the
				// server is compared against offline data in the same way.
				return await _localBackend.GetDataObjectSmartTags(objectTypeName, gguid, type, source, cachedEtag, cancellationToken);
			}
		}

		/// <inheritdoc/>
		/// <returns>A <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous operation. When the task is completed successfully, the <see cref="System.Threading.Tasks.Task{TResult}.Result"/> property will be set to the data object list (<see cref="LorleRix.DomainEntity.DataObjectList"/>). When the task is cancelled, it will be set to <see langword="null"/>.</returns>
		public override async Task<DataObjectList> GetDataObjectsByInterval(ObjectTypeName objectTypeName, DateTime intervalStartTime, DateTime intervalEndTime, String orderByField, Int32 limit, IReadOnlyCollection<FieldName> fields, TeamFilter teamFilter, CancellationToken? cancellationToken)
		{
			if (!OfflineModeEnabled)
				return await base.GetDataObjectsByInterval(objectTypeName, intervalStartTime, intervalEndTime, orderByField, limit, fields, teamFilter, cancellationToken);

			try
			{
				return await base.GetDataObjectsByInterval(objectTypeName, intervalStartTime, intervalEndTime, orderByField, limit, fields, teamFilter, cancellationToken);
			}
			catch (NoConnectionException)
			{
			}

			// This method has no optional parameters, so every argument, including teamFilter and
			// limit, is passed to the local store exactly as the caller gave it.
			return await _localBackend.GetDataObjectsByInterval(objectTypeName, intervalStartTime, intervalEndTime, orderByField, limit, fields, teamFilter, cancellationToken);
		}

		/// <inheritdoc/>
		/// <returns>A <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous operation. When the task is completed successfully, the <see cref="System.Threading.Tasks.Task{TResult}.Result"/> property will be set to the data object list (<see cref="LorleRix.DomainEntity.IDataObjectList"/>). When the task is cancelled, it will be set to <see langword="null"/>.</returns>
		public override async Task<IDataObjectList> GetDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, ObjectTypeName dependentDataObjectTypeName, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			if (!OfflineModeEnabled)
				return await base.GetDependentDataObjects(parentObjectTypeName, parentGuid, dependentDataObjectTypeName, cancellationToken);

			try
			{
				return await base.GetDependentDataObjects(parentObjectTypeName, parentGuid, dependentDataObjectTypeName, cancellationToken);
			}
			catch (NoConnectionException)
			{
			}

			// Dependent records are read from the local store for the same parent guid and type,
			// and only after the server has reported that there is no connection.
			return await _localBackend.GetDependentDataObjects(parentObjectTypeName, parentGuid, dependentDataObjectTypeName, cancellationToken);
		}

		/// <inheritdoc/>
		/// <returns>A <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous operation. When the task is completed successfully, the <see cref="System.Threading.Tasks.Task{TResult}.Result"/> property will be set to the data object list (<see cref="LorleRix.DomainEntity.DataObjectList"/>) for the dossier (<see cref="LorleRix.DomainEntity.DataObject"/> specified by <paramref name="gguid"/>, <paramref name="objectTypeName"/>). When the task is cancelled, it will be set to <see langword="null"/>.</returns>
		public override async Task<DataObjectList> GetDossier(ObjectTypeName objectTypeName, GUID gguid, IEnumerable<ObjectTypeName> objectTypes = default(IEnumerable<ObjectTypeName>), String searchTerm = default(String), IEnumerable<IQueryOrdering> orderBy = default(IEnumerable<IQueryOrdering>), Int32 page = 1, Int32 entriesPerPage = Int32.MaxValue, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			if (!OfflineModeEnabled)
				return await base.GetDossier(objectTypeName, gguid, objectTypes, searchTerm, orderBy, page, entriesPerPage, cancellationToken);

			try
			{
				return await base.GetDossier(objectTypeName, gguid, objectTypes, searchTerm, orderBy, page, entriesPerPage, cancellationToken);
			}
			catch (NoConnectionException)
			{
			}

			// Paging defaults to page 1 and Int32.MaxValue entries, which means the whole dossier.
			// Those same values are passed on unchanged, so the offline dossier is paged the same
			// way the server's would be.
			return await _localBackend.GetDossier(objectTypeName, gguid, objectTypes, searchTerm, orderBy, page, entriesPerPage, cancellationToken);
		}

		/// <inheritdoc/>
		/// <returns>A <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous operation. When the task is completed successfully, the <see cref="System.Threading.Tasks.Task{TResult}.Result"/> property will be set to the dossier settings object (<see cref="LorleRix.DomainEntity.Settings.DossierSettingsObject"/>). When the tast is cancelled, it will be set to <see langword="null"/>.</returns>
		public override async Task<DossierSettingsObject> GetDossierSettings(Boolean includePlusInfo = false, String cachedEtag = default(String), CancellationToken? cancellationToken = default(CancellationToken?))
		{
			// Settings reads go through GetMetadataAsync with the server call wrapped in a lambda,
			// so that helper decides whether and when the server is asked. None of the offline
			// checks in this file are applied here.
			return await GetMetadataAsync(() => base.GetDossierSettings(includePlusInfo, cachedEtag, cancellationToken));
		}

		/// <inheritdoc/>
		/// <returns>A <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous operation. When the task is completed successfully, the <see cref="System.Threading.Tasks.Task{TResult}.Result"/> property will be set to a crafty app setting values object (<see cref="LorleRix.DomainEntity.Crafty.Settings.CraftyAppSettingValues"/>). When the task is cancelled, it will be set to <see langword="null"/>.</returns>
		public override async Task<CraftyAppSettingValues> GetEffectiveCraftyAppSettings(String appId, String cachedEtag = default(String), CancellationToken? cancellationToken = default(CancellationToken?))
		{
			// Same route as the dossier settings: the app setting read goes through
			// GetMetadataAsync rather than the try and fallback pattern used for records.
			return await GetMetadataAsync(() => base.GetEffectiveCraftyAppSettings(appId, cachedEtag, cancellationToken));
		}

		/// <inheritdoc/>
		/// <returns>A <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous operation. When the task is completed successfully, the <see cref="System.Threading.Tasks.Task{TResult}.Result"/> property will be set to the file information list (<see cref="LorleRix.DomainEntity.DataObjectFileInfoList"/>) for the e-mail identified by the specified guid (<see cref="LorleRix.DomainEntity.GUID"/>). When the task is cancelled, it will be set to <see langword="null"/>.</returns>
		public override async Task<DataObjectFileInfoList> GetEmailAttachmentInformation(GUID guid, CancellationToken? cancellationToken)
		{
			if (!OfflineModeEnabled)
				return await base.GetEmailAttachmentInformation(guid, cancellationToken);

			try
			{
				return await base.GetEmailAttachmentInformation(guid, cancellationToken);
			}
			catch (NoConnectionException)
			{
			}

			// Attachment details come from the local store only when offline mode is on and the
			// server cannot be reached. What is returned offline is therefore limited to what the
			// store holds for this guid.
			return await _localBackend.GetEmailAttachmentInformation(guid, cancellationToken);
		}

		#endregion

	}
}
