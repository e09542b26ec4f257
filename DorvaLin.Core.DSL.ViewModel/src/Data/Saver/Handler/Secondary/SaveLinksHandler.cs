/*
 * Saves the link changes recorded on a data object being saved, as a secondary step after the
 * object itself. It first checks whether the added links point to exactly one generating object of
 * a recurrence type. If they do, matching links are written onto that recurrence object in
 * reversed form through a cloned, updated copy, and the originals are taken out of the dirty
 * links. Whatever dirty links remain get any missing source GUIDs filled from the saving object,
 * are sent to the backend in one call, and then each link target is reloaded. Not-found failures
 * from that call are logged and ignored, and the first other failure is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Services.Linking;
using LorleRix.Backend.Services.Recurrences;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Secondary
{
	public class SaveLinksHandler : DataObjectSavingHandlerBase, IDataObjectSecondarySavingHandler
	{
		/// <summary>
		/// Result of the recurrence analysis: the recurrence object to modify, the reversed links
		/// to add to it, and the original links they replace, which are later removed from the
		/// saving object's dirty links.
		/// </summary>
		private sealed class RecurrenceLinkChanges
		{
			public ObjectType RecurrenceObjectType { get; }
			public GUID RecurrenceDataObjectGuid { get; }

			public List<LinkObject> LinksToAdd { get; } = new List<LinkObject>();

			/// <summary>
			/// Membership checks against this set in RemoveSavedLinkObjectsFromDirtyLinks use
			/// LinkObject's equality and hash code.
			/// </summary>
			public HashSet<LinkObject> ObsoletedLinks { get; } = new HashSet<LinkObject>();

			public RecurrenceLinkChanges(ObjectType recurrenceObjectType, GUID recurrenceDataObjectGuid)
			{
				RecurrenceObjectType = recurrenceObjectType;
				RecurrenceDataObjectGuid = recurrenceDataObjectGuid;
			}
		}

		private readonly VelreRa.Logging.ILogger _logger = LogManager.Get<SaveLinksHandler>();

		private readonly IBackend _backend;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IBackendLinkHandler _backendLinkHandler;
		private readonly IBackendRecurrenceHandler _backendRecurrenceHandler;
		private readonly IDataObjectRepository _dataObjectRepository;
		private readonly ICoreDataObjectFactory _coreDataObjectFactory;

		/// <summary>
		/// Link targets are reloaded after saving to refresh their e-tags, so this handler neither
		/// waits for nor changes the saving object's e-tag.
		/// </summary>
		public bool RequiresUpToDateEtag => false;

		public bool EtagChangesAfterSaving => false;

		public SaveLinksHandler(
			IBackend backend,
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
			IBackendLinkHandler backendLinkHandler,
			IBackendRecurrenceHandler backendRecurrenceHandler,
			IDataObjectRepository dataObjectRepository,
			ICoreDataObjectFactory coreDataObjectFactory)
		{
			_backend = backend;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_backendLinkHandler = backendLinkHandler;
			_backendRecurrenceHandler = backendRecurrenceHandler;
			_dataObjectRepository = dataObjectRepository;
			_coreDataObjectFactory = coreDataObjectFactory;
		}

		public override Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
		{
			// Every object is accepted; whether there is work is decided by IsDirty through
			// HasDirtyLinks.
			return Task.FromResult(true);
		}

		public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
		{
			return savingDataObject.HasDirtyLinks;
		}

		public void ClearDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
		{
			savingDataObject.RevertDirtyLinks();
		}

		public async Task SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
		{
			// The recurrence step runs first because it can remove the links it handled from
			// DirtyLinks, so the check below sees only what is left; if it handled all of them, no
			// backend link call is made.
			await SaveLinksToRecurrencesAsync(coreDataObject, savingDataObject, cancellationToken).ConfigureAwait(false);

			// If dirty links exist still, save them to the backend regularly
			if (savingDataObject.HasDirtyLinks)
			{
				try
				{
					// ToArray materializes the lazily substituted links once, so the same objects
					// go to SaveLinks and to the reload step.
					var linksToAdd = GetValidLinkObjects(coreDataObject, savingDataObject.DirtyLinks.LinksToAdd).ToArray();
					var linksToRemove = GetValidLinkObjects(coreDataObject, savingDataObject.DirtyLinks.LinksToRemove).ToArray();
					await _backend.SaveLinks(linksToAdd, linksToRemove).ConfigureAwait(false);

					// Reload the target data objects for which links have been changed to get their latest version, so the next data object that is
					// saved will have an up-to-date e-tag in the backend
					await ReloadLinkTargetsAsync(linksToAdd, linksToRemove, cancellationToken).ConfigureAwait(false);
				}
				catch (LinkSaveBackendException exception)
				{
					// If there was a not-found exception, ignore it since it most probably means that one of the data objects has already been removed
					exception.AllExceptions.Bucketize(_ => _ is NotFoundException, out var notFoundExceptions, out var otherExceptions);
					// Example: if AllExceptions holds one NotFoundException and one other
					// exception, the info line is logged and the other is thrown; if all are
					// not-found, the save ends quietly, and the reload is skipped because
					// SaveLinks threw before it.
					if (notFoundExceptions.Any())
					{
						_logger.Info($"Failed to save some links from {savingDataObject.ObjectTypeName} with GUID \"{savingDataObject.GGUID}\" as they are already removed.");
					}

					var fatalException = otherExceptions.FirstOrDefault();
					if (fatalException != null)
					{
						// Only the first non-not-found exception is thrown; any further ones are
						// dropped.
						throw fatalException;
					}
				}
			}
		}

		/// <summary>
		/// Reloads run concurrently, one per link, with no deduplication, so a target named in
		/// several links is reloaded once for each of them.
		/// </summary>
		private async Task ReloadLinkTargetsAsync(LinkObject[] linksToAdd, LinkObject[] linksToRemove, CancellationToken? cancellationToken)
		{
			await Task.WhenAll(
				linksToAdd.Concat(linksToRemove)
					.Select(link => _dataObjectRepository.ReloadAsync(link.Target.ObjectTypeName, link.Target.Guid, cancellationToken))
			);
		}

		/// <summary>
		/// Lazy iterator: a link whose source GUID is null is rebuilt with the saving object's
		/// GGUID and all other fields copied; a link that has a source GUID passes through
		/// unchanged.
		/// </summary>
		private IEnumerable<LinkObject> GetValidLinkObjects(ICoreDataObject coreDataObject, IEnumerable<LinkObject> linkObjects)
		{
			// If the source of a link is not saved yet, set its guid to the saving data object's
			foreach (var linkObject in linkObjects)
			{
				if (linkObject.Source.Guid != null)
				{
					yield return linkObject;
				}
				else
				{
					yield return new LinkObject(linkObject.Source.ObjectTypeName, coreDataObject.GGUID, linkObject.Source.Role, linkObject.Target.ObjectTypeName, linkObject.Target.Guid, linkObject.Target.Role, linkObject.Direction, linkObject.Attribute);
				}
			}
		}

		/// <summary>
		/// A SaveException propagates; any other exception is logged and swallowed, leaving the
		/// dirty links untouched so they all go through the regular save path.
		/// </summary>
		private async Task SaveLinksToRecurrencesAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
		{
			// If there is an all-or-nothing link to a single recurrent data object, change the link to a link to the recurrence
			try
			{
				var recurrenceLinkChanges = await GetLinkChangesToSingleRecurrentDataObjectAsync(coreDataObject, savingDataObject.DirtyLinks, cancellationToken).ConfigureAwait(false);
				// A null result (ambiguous recurrence or unknown type) or one with no compatible
				// links skips the recurrence save entirely.
				if (recurrenceLinkChanges?.LinksToAdd.Any() == true)
				{
					await SaveRecurrenceLinkChangesAsync(recurrenceLinkChanges).ConfigureAwait(false);

					RemoveSavedLinkObjectsFromDirtyLinks(savingDataObject, recurrenceLinkChanges.ObsoletedLinks);
				}
			}
			catch (SaveException)
			{
				throw;
			}
			catch (Exception exception)
			{
				_logger.Error("Failed while determining links to recurrences, falling back to single.", exception);
			}
		}

		/// <summary>
		/// Walks the distinct target type names of the added links and, for each recurrence type,
		/// narrows its target GUIDs to generating ones. Example: targets in recurrence types A (one
		/// generating GUID) and B (none) give changes for A; if B also had one, the result is null
		/// because the recurrence to link to is ambiguous.
		/// </summary>
		private async Task<RecurrenceLinkChanges> GetLinkChangesToSingleRecurrentDataObjectAsync(
			ICoreDataObject sourceCoreDataObject,
			LinkChanges allLinkChanges,
			CancellationToken? cancellationToken)
		{
			RecurrenceLinkChanges recurrenceLinkChanges = null;

			// Find out if any link to add targets a recurrence
			foreach (var linkedObjectTypeName in allLinkChanges.LinksToAdd.Select(linkObject => linkObject.Target.ObjectTypeName).Distinct())
			{
				if (!_backendRecurrenceHandler.IsRecurrenceType(linkedObjectTypeName))
				{
					continue;
				}

				var recurrenceObjectTypeName = linkedObjectTypeName;

				// If there are links to more than one recurrence, don't create any links to recurrences as we don't know
				// which recurrence we should link to
				var recurrentDataObjectGuids = allLinkChanges.LinksToAdd
					.Where(linkObject => linkObject.Target.ObjectTypeName == recurrenceObjectTypeName)
					.Select(linkObject => linkObject.Target.Guid)
					.Distinct();
				// When no token is given, the default token is passed.
				var generatingDataObjectGuids = await RecurrenceUtils.FilterRecurrentDataObjectGuidsAsync(_backend, _backendRecurrenceHandler, recurrenceObjectTypeName, recurrentDataObjectGuids, cancellationToken ?? default(CancellationToken)).ConfigureAwait(false);
				// A non-null recurrenceLinkChanges means an earlier type already matched, so any
				// generating GUID here makes the choice ambiguous.
				if (recurrenceLinkChanges != null && generatingDataObjectGuids.Any())
				{
					return null;
				}
				else if (generatingDataObjectGuids.Count == 1)
				{
					var recurrenceDataObjectGuid = generatingDataObjectGuids.First();
					recurrenceLinkChanges = GetCompatibleRecurrenceLinkChanges(sourceCoreDataObject, allLinkChanges, recurrenceObjectTypeName, recurrenceDataObjectGuid);
				}
				else if (generatingDataObjectGuids.Count > 1)
				{
					return null;
				}
			}
			return recurrenceLinkChanges;
		}

		private RecurrenceLinkChanges GetCompatibleRecurrenceLinkChanges(
			ICoreDataObject sourceCoreDataObject,
			LinkChanges allLinkChanges,
			ObjectTypeName recurrenceObjectTypeName,
			GUID recurrenceDataObjectGuid)
		{
			// Find out if there are links from the recurrence to add that can be replicated for the recurrence as well
			if (!_objectTypeDefinitionRepository.TryGetObjectType(recurrenceObjectTypeName, out var recurrenceObjectType))
			{
				// An unknown object type yields null, leaving recurrenceLinkChanges null, so a
				// later recurrence type in the loop may still be chosen.
				return null;
			}

			var recurrenceLinkChanges = new RecurrenceLinkChanges(recurrenceObjectType, recurrenceDataObjectGuid);
			AddCompatibleRecurrenceLinkChanges(sourceCoreDataObject, recurrenceObjectType, recurrenceDataObjectGuid, allLinkChanges.LinksToAdd, recurrenceLinkChanges, recurrenceLinkChanges.LinksToAdd);
			return recurrenceLinkChanges;
		}

		private void AddCompatibleRecurrenceLinkChanges(ICoreDataObject sourceCoreDataObject, ObjectType recurrenceObjectType, GUID recurrenceDataObjectGuid,
			IReadOnlyCollection<LinkObject> linkObjectsFromSource, RecurrenceLinkChanges recurrenceLinkChanges, List<LinkObject> linkObjectsFromRecurrence)
		{
			// Only links that target exactly the chosen generating object are candidates;
			// RecurrenceUtils.GetCompatibleLinksToRecurrences decides which of them qualify.
			var linksToGeneratingDataObjectFromSource = linkObjectsFromSource.Where(linkObject =>
				linkObject.Target.ObjectTypeName == recurrenceObjectType.Name && linkObject.Target.Guid == recurrenceDataObjectGuid);
			foreach (var compatibleLink in RecurrenceUtils.GetCompatibleLinksToRecurrences(_objectTypeDefinitionRepository, _backendLinkHandler, sourceCoreDataObject, linksToGeneratingDataObjectFromSource))
			{
				// Source and target swap in the new link so that the recurrence becomes its
				// source, so SourceToTarget and TargetToSource are swapped too; any other
				// direction is kept.
				var direction = compatibleLink.Direction == LinkDirection.SourceToTarget ? LinkDirection.TargetToSource : compatibleLink.Direction == LinkDirection.TargetToSource ? LinkDirection.SourceToTarget : compatibleLink.Direction;
				var guid = compatibleLink.Source.Guid ?? sourceCoreDataObject.GGUID; // Source GUIDs are sometimes missing.
				var linkObjectFromRecurrence = new LinkObject(compatibleLink.Target.ObjectTypeName, compatibleLink.Target.Guid, compatibleLink.Target.Role, compatibleLink.Source.ObjectTypeName, guid, compatibleLink.Source.Role, direction, compatibleLink.Attribute);
				linkObjectsFromRecurrence.Add(linkObjectFromRecurrence);
				// The original link is recorded as obsolete so it is removed from the dirty links
				// once the recurrence has been updated.
				recurrenceLinkChanges.ObsoletedLinks.Add(compatibleLink);
			}
		}

		private async Task SaveRecurrenceLinkChangesAsync(RecurrenceLinkChanges recurrenceLinkChanges)
		{
			var recurrenceDataObject = await _dataObjectRepository.GetAsync(recurrenceLinkChanges.RecurrenceObjectType, recurrenceLinkChanges.RecurrenceDataObjectGuid);
			// Links are added to an editable clone rather than to the object returned by the
			// repository, and the clone is then passed to UpdateAsync.
			var clonedDataObject = _coreDataObjectFactory.CloneForEditing(recurrenceDataObject);
			if (clonedDataObject.WrappedDataObject is ISavingDataObject recurrenceSavingDataObject)
			{
				recurrenceSavingDataObject.AddLinks(recurrenceLinkChanges.LinksToAdd);
			}
			else
			{
				// Thrown when the clone does not wrap a saving object, because the links cannot be
				// attached to it.
				throw new SaveFailedException("Failed to modify recurrence.");
			}
			await _dataObjectRepository.UpdateAsync(clonedDataObject, true);
		}

		private void RemoveSavedLinkObjectsFromDirtyLinks(ISavingDataObject savingDataObject, ISet<LinkObject> savedLinkObjects)
		{
			// An empty set leaves the dirty links untouched.
			if (!savedLinkObjects.Any())
			{
				return;
			}

			// Revert all dirty links and restore previously existing ones one-by-one, removals included
			var linkAdditionsToKeep = savingDataObject.DirtyLinks.LinksToAdd
				.Where(linkObject => !savedLinkObjects.Contains(linkObject))
				.ToList();
			var linkRemovalsToKeep = savingDataObject.DirtyLinks.LinksToRemove.ToList();
			// Reverting first and then re-adding rebuilds the dirty links without the obsolete
			// additions. Example: adds {L1, L2}, removes {R1}, saved {L1} gives adds {L2}, removes
			// {R1}.
			savingDataObject.RevertDirtyLinks();
			savingDataObject.AddLinks(linkAdditionsToKeep);
			savingDataObject.RemoveLinks(linkRemovalsToKeep);
		}
	}
}
