/*
 * Manages the links of one data object. It resolves link definitions of three kinds (the general
 * one, attributed ones for a source/target type pair, and GUID-field ones) against this object's
 * type. It turns link query result rows into linked data, and on an editing object it keeps
 * pending added and removed link sets. Adding or removing a link consults registered hooks,
 * mirrors the change into an optional GUID field and into backing fields, and raises LinkChanged
 * through the data object. Edits to a registered GUID field flow back into add/remove, with two
 * flags stopping the loop. Saving turns the pending sets into LinkObjects and clears them, and
 * saving an editable copy replays that copy's link changes here as batched events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Linking;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Linking.BackingValue;
using DorvaLin.Core.Framework.Data.Linking.LinkedData;
using DorvaLin.Core.Framework.Data.Summaries;

namespace DorvaLin.Core.Framework.Data.Handler.Link
{
	/// <summary>
	/// One instance serves the ICoreDataObject handed to the base class; every lookup that needs a
	/// source type uses that object's ObjectType, and every event is raised with that object as
	/// sender.
	/// </summary>
	internal class CoreLinkHandler : CoreDataHandlerBase, ICoreInternalLinkHandler, ICoreDataChangeEventOwner<CoreLinkChangedEventArgs>
	{
		#region Private definitions

		/// <summary>
		/// Flags used to restrict which kinds of definition TryGetInternalLinkDefinition may
		/// accept. All is -1, so every bit is set and HasFlag succeeds for each member; General |
		/// Attributed, as used by ConvertToLinkedData, leaves out GUID-field definitions.
		/// </summary>
		[Flags]
		private enum CoreLinkDefinitionType
		{
			General = 0x01,
			Attributed = 0x02,
			GuidField = 0x04,
			All = -1
		}

		/// <summary>
		/// Hook that never vetoes anything and only forwards the change set it receives in
		/// LinksCommittingAsync to the callback. RegisterToEditingObjectLinkChanges attaches it to
		/// an editing copy's handler to capture that copy's pending links at commit time.
		/// </summary>
		private class EditingObjectLinkHandlerHook : ICoreLinkHandlerHook
		{
			private readonly Action<ICoreLinkChanges> _changedLinksAction;

			public EditingObjectLinkHandlerHook(Action<ICoreLinkChanges> changedLinksAction)
			{
				_changedLinksAction = changedLinksAction;
			}

			#region ICoreLinkHandlerHook

			public CoreLinkHandlerHookQueryResult CanAddLink(ICoreDataObject coreDataObject, ICoreLink link)
			{
				return CoreLinkHandlerHookQueryResult.Allow;
			}

			public bool CanRemoveLink(ICoreDataObject coreDataObject, ICoreLink link)
			{
				return true;
			}

			public bool CanCommitLink(ICoreDataObject coreDataObject, ICoreLink link, CoreLinkChange linkChange)
			{
				return true;
			}

			public Task LinkAddedAsync(ICoreDataObject coreDataObject, ICoreLink link)
			{
				return Task.CompletedTask;
			}

			public void LinkRemoved(ICoreDataObject coreDataObject, ICoreLink link)
			{
			}

			public Task LinksCommittingAsync(ICoreDataObject coreDataObject, ICoreLinkChanges linksToCommit)
			{
				_changedLinksAction(linksToCommit);
				return Task.CompletedTask;
			}

			#endregion
		}

		#endregion

		/// <summary>
		/// When a field's source and target roles are exactly this pair (case-sensitive),
		/// GetLinkDefinitionForField picks a definition by direction instead of by roles: LEFT to
		/// RIGHT selects LeftToRight, RIGHT to LEFT selects RightToLeft.
		/// </summary>
		private const string LINKDEFINITION_LEFT_ROLE = "LEFT";
		private const string LINKDEFINITION_RIGHT_ROLE = "RIGHT";

		#region Fields

		private readonly ICoreLinkDefinitionRepository _coreLinkDefinitionRepository;
		private readonly IBackend _backend;
		private readonly IBackendLinkHandler _backendLinkHandler;
		private readonly IBackingValueGeneratorRepository _backingValueGeneratorRepository;
		private readonly ICoreDataObjectFactory _coreDataObjectFactory;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly ISummaryValuesFactory _summaryValuesFactory;
		private readonly IServerFeatureSet _serverFeatureSet;

		/// <summary>
		/// Pending changes since the last commit or revert. InitializeUncommittedLinkSets creates
		/// both sets together, and CommitLinksAsync and RevertChangedLinks null both, so they are
		/// either both null or both present. A link sits in at most one of them, because adding a
		/// pending removal cancels it and removing a pending addition drops it.
		/// </summary>
		private ISet<ICoreLink> _addedLinks;
		private ISet<ICoreLink> _removedLinks;
		/// <summary>
		/// Hooks in registration order; null while none are registered, which lets every hook loop
		/// exit early.
		/// </summary>
		private List<ICoreLinkHandlerHook> _hooks;

		/// <summary>
		/// Maps a GUID field name to the link definition it mirrors. RegisterToGuidFieldChanges
		/// fills it, OnGuidFieldValueChangedAsync uses it to find the definition for a changed
		/// field, and TryGetGuidFieldForLinkDefinition uses it as a reverse lookup cache.
		/// </summary>
		private IDictionary<FieldName, ICoreInternalLinkDefinition> _registeredGuidFields;
		/// <summary>
		/// Re-entrancy guards. This flag is set while the handler itself writes a GUID field, so
		/// the resulting ValueChanged is ignored. The next flag is set while reacting to a GUID
		/// field change, so the add/remove it triggers does not write the same value back into the
		/// field.
		/// </summary>
		private bool _updatingGuidFieldValue;
		private bool _reactingOnGuidFieldValueChange;

		/// <summary>
		/// Set only between OnBeforeSaveEditableCopyAsync and OnAfterSaveEditableCopyAsync: the
		/// editing copy's handler, the hook registered on it, and the change set that hook
		/// captured.
		/// </summary>
		private ICoreInternalLinkHandler _editingObjectLinkHandler;
		private ICoreLinkChanges _editingObjectLinkChanges;
		private EditingObjectLinkHandlerHook _editingObjectLinkHandlerHook;

		#endregion

		#region Construction

		public CoreLinkHandler(
			ICoreLinkDefinitionRepository coreLinkDefinitionRepository,
			IBackend backend,
			IBackendLinkHandler backendLinkHandler,
			IBackingValueGeneratorRepository backingValueGeneratorRepository,
			ICoreDataObjectFactory coreDataObjectFactory,
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
			ISummaryValuesFactory summaryValuesFactory,
			IServerFeatureSet serverFeatureSet,
			ICoreDataObject coreDataObject)
			: base(coreDataObject)
		{
			_coreLinkDefinitionRepository = coreLinkDefinitionRepository;
			_backend = backend;
			_backendLinkHandler = backendLinkHandler;
			_backingValueGeneratorRepository = backingValueGeneratorRepository;
			_coreDataObjectFactory = coreDataObjectFactory;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_summaryValuesFactory = summaryValuesFactory;
			_serverFeatureSet = serverFeatureSet;
		}

		#endregion

		#region Link definition management

		/// <summary>
		/// Only reports whether a definition of the allowed kinds is found; the resolved internal
		/// definition is discarded.
		/// </summary>
		private bool IsValidLinkDefinition(
			ObjectType targetObjectType,
			ICoreLinkDefinition linkDefinition,
			CoreLinkDefinitionType allowedTypes)
		{
			ICoreInternalLinkDefinition internalLinkDefinition;
			return TryGetInternalLinkDefinition(
				targetObjectType,
				linkDefinition,
				out internalLinkDefinition,
				allowedTypes: allowedTypes);
		}

		/// <summary>
		/// Shortcut that takes the target type and definition from the link itself.
		/// </summary>
		private bool TryGetInternalLinkDefinition(
			ICoreLink link,
			out ICoreInternalLinkDefinition internalLinkDefinition,
			CoreLinkDefinitionType allowedTypes = CoreLinkDefinitionType.All)
		{
			return TryGetInternalLinkDefinition(
				link.TargetObjectType,
				link.Definition,
				out internalLinkDefinition,
				allowedTypes);
		}

		/// <summary>
		/// Kinds are tried in the order General, GuidField, Attributed, and every match is by
		/// reference identity, not equality. A GUID-field definition counts only if the repository
		/// returns this very instance for its field definition on this object's type. An attributed
		/// definition must be one of the non-general definitions between this object's type and
		/// targetObjectType. A null definition, or one of a kind not allowed, yields false with a
		/// null out value.
		/// </summary>
		private bool TryGetInternalLinkDefinition(
			ObjectType targetObjectType,
			ICoreLinkDefinition linkDefinition,
			out ICoreInternalLinkDefinition internalLinkDefinition,
			CoreLinkDefinitionType allowedTypes = CoreLinkDefinitionType.All)
		{
			internalLinkDefinition = null;

			if (linkDefinition == null)
				return false;

			if (allowedTypes.HasFlag(CoreLinkDefinitionType.General)
				&& ReferenceEquals(GeneralLinkDefinition, linkDefinition))
			{
				internalLinkDefinition = _coreLinkDefinitionRepository.GeneralLinkDefinition;
				return true;
			}

			if (allowedTypes.HasFlag(CoreLinkDefinitionType.GuidField)
				&& linkDefinition is CoreGuidFieldLinkDefinition guidFieldLinkDefinition
				&& ReferenceEquals(GetGuidFieldLinkDefinition(guidFieldLinkDefinition.FieldDefinition), linkDefinition))
			{
				internalLinkDefinition = guidFieldLinkDefinition;
				return true;
			}

			if (allowedTypes.HasFlag(CoreLinkDefinitionType.Attributed)
				&& linkDefinition is ICoreAttributedLinkDefinition)
			{
				internalLinkDefinition = GetAllInternalAttributedLinkDefinitions(targetObjectType, false).FirstOrDefault(
					definition => ReferenceEquals(definition, linkDefinition));
				return internalLinkDefinition != null;
			}

			return false;
		}

		/// <summary>
		/// The general definition is its own reverse. An attributed definition is reversed by
		/// searching the opposite type pair. Any other definition, such as a GUID-field one, yields
		/// false with a null result.
		/// </summary>
		public bool TryReverseLinkDefinition(ICoreLinkDefinition linkDefinition,
			out ICoreLinkDefinition reversedLinkDefinition)
		{
			reversedLinkDefinition = null;

			if (ReferenceEquals(GeneralLinkDefinition, linkDefinition))
			{
				reversedLinkDefinition = linkDefinition; // It's a bidirectional attribute → no processing needed
			}
			else if (linkDefinition is ICoreAttributedLinkDefinition attributedLinkDefinition
				&& TryReverseAttributedLinkDefinition(attributedLinkDefinition, out var attrLinkDefinition))
			{
				reversedLinkDefinition = attrLinkDefinition;
			}

			return reversedLinkDefinition != null;
		}

		/// <summary>
		/// Example: a definition from type A to type B with attribute X and roles (S, T) is
		/// reversed by looking among the definitions from B to A, including the general one, for
		/// attribute X with source role T and target role S. With the Default method the object
		/// type argument is not used; only attribute and swapped roles decide. The definition must
		/// be internal and have both object types set, or the result is false.
		/// </summary>
		private bool TryReverseAttributedLinkDefinition(
			ICoreAttributedLinkDefinition linkDefinition,
			out ICoreLinkDefinition reversedLinkDefinition)
		{
			reversedLinkDefinition = null;

			var internalAttributedLinkDefinition = linkDefinition as ICoreInternalAttributedLinkDefinition;
			if (internalAttributedLinkDefinition == null
				|| internalAttributedLinkDefinition.SourceObjectType == null
				|| internalAttributedLinkDefinition.TargetObjectType == null)
			{
				return false;
			}

			return GetAllInternalAttributedLinkDefinitions(
					internalAttributedLinkDefinition.TargetObjectType, // switch to reverse direction
					internalAttributedLinkDefinition.SourceObjectType,
					includeAttributedGeneralLink: true)
				.Where(
					definition => MatchesLinkAttribute(definition, internalAttributedLinkDefinition.Attribute))
				.Where(
					// we pass in a switch to reverse query, as we're searching for reverse links here
					definition => ResolvesLinkDefinition(
						definition,
						internalAttributedLinkDefinition.SourceObjectType, // the actual object type of the link contained by the source object type
						internalAttributedLinkDefinition.TargetRole,
						internalAttributedLinkDefinition.SourceRole,
						CoreLinkDefinitionResolveMethod.Default
					))
				.TryGetSingle(out reversedLinkDefinition);
		}

		/// <summary>
		/// Callers compare against this instance by reference to detect the general link.
		/// </summary>
		public ICoreAttributedLinkDefinition GeneralLinkDefinition => _coreLinkDefinitionRepository.GeneralLinkDefinition;

		/// <summary>
		/// The general definition is left out here, unlike in the resolve methods below.
		/// </summary>
		public IEnumerable<ICoreAttributedLinkDefinition> GetAllAttributedLinkDefinitions(ObjectType targetObjectType)
		{
			return GetAllInternalAttributedLinkDefinitions(targetObjectType, false);
		}

		/// <summary>
		/// Returns each definition, the general one included when it has an attribute, that matches
		/// at least one description by attribute and roles. Empty roles in a description act as
		/// wildcards. Null descriptions give an empty sequence; an empty collection also gives
		/// nothing, because Any is false.
		/// </summary>
		public IEnumerable<ICoreAttributedLinkDefinition> ResolveAttributedLinkDefinitions(
			ObjectType targetObjectType,
			IEnumerable<LinkQueryDescription> linkQueryDescriptions)
		{
			if (linkQueryDescriptions == null)
				return Enumerable.Empty<ICoreAttributedLinkDefinition>();

			return GetAllInternalAttributedLinkDefinitions(targetObjectType, true).Where(
				linkDefinition => linkQueryDescriptions.Any(
					linkQueryDescription => MatchesLinkDefinition(
						linkDefinition,
						linkQueryDescription.Attribute,
						linkQueryDescription.SourceRole,
						linkQueryDescription.TargetRole)));
		}

		/// <summary>
		/// Public wrapper that narrows the internal definition to its attributed interface and
		/// leaves the out value null on failure.
		/// </summary>
		public bool TryResolveAttributedLinkDefinition(
			ObjectType targetObjectType,
			string linkAttribute,
			string sourceRole,
			string targetRole,
			out ICoreAttributedLinkDefinition linkDefinition,
			CoreLinkDefinitionResolveMethod resolveMethod = CoreLinkDefinitionResolveMethod.Default)
		{
			linkDefinition = null;

			ICoreInternalAttributedLinkDefinition internalLinkDefinition;
			var success = TryResolveInternalAttributedLinkDefinition(
				targetObjectType, linkAttribute, sourceRole, targetRole,
				resolveMethod, out internalLinkDefinition);

			if (success)
				linkDefinition = internalLinkDefinition;
			return success;
		}

		/// <summary>
		/// Filters candidates by attribute (case-insensitive), then by resolveMethod, and hands
		/// what remains to TryGetSingle, so the outcome depends on how many definitions pass both
		/// filters.
		/// </summary>
		private bool TryResolveInternalAttributedLinkDefinition(
			ObjectType targetObjectType,
			string linkAttribute,
			string sourceRole,
			string targetRole,
			CoreLinkDefinitionResolveMethod resolveMethod,
			out ICoreInternalAttributedLinkDefinition linkDefinition)
		{
			return GetAllInternalAttributedLinkDefinitions(targetObjectType, true)
				.Where(definition => MatchesLinkAttribute(definition, linkAttribute))
				.Where(definition =>
					ResolvesLinkDefinition(definition, targetObjectType, sourceRole, targetRole, resolveMethod))
				.TryGetSingle(out linkDefinition);
		}

		/// <summary>
		/// Direction-only variant used for the LEFT/RIGHT role mnemonics; roles of the candidates
		/// are not compared.
		/// </summary>
		private bool TryResolveInternalAttributedLinkDefinition(
			ObjectType targetObjectType,
			string linkAttribute,
			CoreLinkDefinitionDirection definitionDirection,
			out ICoreInternalAttributedLinkDefinition linkDefinition)
		{
			return GetAllInternalAttributedLinkDefinitions(targetObjectType, true)
				.Where(definition => MatchesLinkAttribute(definition, linkAttribute))
				.Where(definition =>
					definition.Direction == definitionDirection)
				.TryGetSingle(out linkDefinition);
		}

		/// <summary>
		/// Uses this object's own type as the source side of the pair.
		/// </summary>
		private IEnumerable<ICoreInternalAttributedLinkDefinition> GetAllInternalAttributedLinkDefinitions(
			ObjectType targetObjectType,
			bool includeAttributedGeneralLink)
		{
			return GetAllInternalAttributedLinkDefinitions(
				this.CoreDataObject.ObjectType,
				targetObjectType,
				includeAttributedGeneralLink);
		}

		/// <summary>
		/// Returns nothing if either type is null. The general definition is appended only when
		/// requested and only if it has a non-empty attribute, because candidates are later matched
		/// by attribute and one without an attribute could never match.
		/// </summary>
		private IEnumerable<ICoreInternalAttributedLinkDefinition> GetAllInternalAttributedLinkDefinitions(
			ObjectType sourceObjectType,
			ObjectType targetObjectType,
			bool includeAttributedGeneralLink)
		{
			if (sourceObjectType == null || targetObjectType == null)
				return Enumerable.Empty<ICoreInternalAttributedLinkDefinition>();

			// Get all predefined attributed link definitions
			var definitions = _coreLinkDefinitionRepository
				.GetAttributedLinkDefinitions(sourceObjectType, targetObjectType);

			// The GENERAL definition has to be searched for 
			if (includeAttributedGeneralLink)
			{
				if (!string.IsNullOrEmpty(_coreLinkDefinitionRepository.GeneralLinkDefinition.Attribute))
				{
					definitions = definitions.Concat(
						_coreLinkDefinitionRepository.GeneralLinkDefinition.Yield());
				}
			}

			return definitions;
		}

		/// <summary>
		/// Default compares roles only. The automatic methods ignore roles and require the target
		/// type to have the same name as this object's type: the two directed variants then demand
		/// a fixed direction, and SingleTarget demands a bounded target. Any other method value
		/// matches nothing.
		/// </summary>
		private bool ResolvesLinkDefinition(
			ICoreInternalAttributedLinkDefinition linkDefinition,
			ObjectType targetObjectType,
			string sourceRole,
			string targetRole,
			CoreLinkDefinitionResolveMethod resolveMethod)
		{
			switch (resolveMethod)
			{
				case CoreLinkDefinitionResolveMethod.Default:
					return MatchesLinkRoles(linkDefinition, sourceRole, targetRole);

				case CoreLinkDefinitionResolveMethod.SameObjectTypeAutomaticRightTarget:
					return AutoResolvesSameObjectLinkDefinition(linkDefinition,
						targetObjectType, CoreLinkDefinitionDirection.LeftToRight);

				case CoreLinkDefinitionResolveMethod.SameObjectTypeAutomaticLeftTarget:
					return AutoResolvesSameObjectLinkDefinition(linkDefinition,
						targetObjectType, CoreLinkDefinitionDirection.RightToLeft);

				case CoreLinkDefinitionResolveMethod.SameObjectTypeAutomaticSingleTarget:
					return AutoResolvesSameObjectSingleTargetLink(linkDefinition, targetObjectType);

				default:
					return false;
			}
		}

		/// <summary>
		/// Compares type names rather than ObjectType instances, so two instances describing the
		/// same type still count as a self link.
		/// </summary>
		private bool AutoResolvesSameObjectLinkDefinition(ICoreInternalAttributedLinkDefinition linkDefinition,
			ObjectType targetObjectType,
			CoreLinkDefinitionDirection definitionDirection)
		{
			return this.CoreDataObject.ObjectType.Name == targetObjectType.Name
				&& linkDefinition.Direction == definitionDirection;
		}

		/// <summary>
		/// Bounded means TargetUnbounded is false; this is how a self-referencing link field
		/// without roles picks its one definition.
		/// </summary>
		private bool AutoResolvesSameObjectSingleTargetLink(ICoreInternalAttributedLinkDefinition linkDefinition,
			ObjectType targetObjectType)
		{
			return this.CoreDataObject.ObjectType.Name == targetObjectType.Name && !linkDefinition.TargetUnbounded;
		}

		/// <summary>
		/// Unlike TryGetInternalLinkDefinition, this also searches the attributed list that
		/// includes the general definition, so the general definition and attributed ones both
		/// resolve, while GUID-field definitions resolve only if they also appear in that list.
		/// </summary>
		private bool TryGetInternalAttributedLinkDefinition(
			ObjectType targetObjectType,
			ICoreLinkDefinition linkDefinition,
			out ICoreInternalAttributedLinkDefinition internalAttributedLinkDefinition)
		{
			if (ReferenceEquals(GeneralLinkDefinition, linkDefinition))
			{
				internalAttributedLinkDefinition = _coreLinkDefinitionRepository.GeneralLinkDefinition;
			}
			else
			{
				internalAttributedLinkDefinition = GetAllInternalAttributedLinkDefinitions(targetObjectType, true)
					.FirstOrDefault(definition => ReferenceEquals(definition, linkDefinition));
			}

			return internalAttributedLinkDefinition != null;
		}

		/// <summary>
		/// A null field definition gives null; otherwise the repository decides for this object's
		/// type.
		/// </summary>
		private ICoreInternalLinkDefinition GetGuidFieldLinkDefinition(IFieldDefinition fieldDefinition)
		{
			if (fieldDefinition == null)
				return null;

			return _coreLinkDefinitionRepository.GetGuidFieldLinkDefinition(this.CoreDataObject.ObjectType,
				fieldDefinition);
		}

		#endregion

		#region Link to value handling

		/// <summary>
		/// Only the general definition or an attributed definition for the target's type is
		/// accepted; anything else returns null instead of a linked object.
		/// </summary>
		public ILinkedCoreDataObject ConvertToLinkedData(ICoreDataObject linkTargetCoreDataObject,
			ICoreLinkDefinition linkDefinition)
		{
			if (!IsValidLinkDefinition(
				linkTargetCoreDataObject.ObjectType,
				linkDefinition,
				CoreLinkDefinitionType.General | CoreLinkDefinitionType.Attributed))
			{
				return null;
			}

			return ConvertToLinkedDataObject(linkTargetCoreDataObject, linkDefinition);
		}

		/// <summary>
		/// Wraps the pair without validating the definition.
		/// </summary>
		public ILinkedCoreDataObject ConvertToLinkedData(ICoreDataObject linkTargetCoreDataObject,
			ICoreLink link)
		{
			return new LinkedCoreDataObject(linkTargetCoreDataObject, link);
		}

		/// <summary>
		/// Rows whose link definition cannot be resolved are dropped, as are rows whose link is
		/// pending removal (HashSet lookup, so it uses the link's equality). Each pending addition
		/// is then appended if its target object can be loaded. Example: 3 rows, one of them
		/// pending removal, plus 1 added link with a loadable target gives 3 entries.
		/// </summary>
		public async Task<IReadOnlyList<ILinkedCoreDataObject>> GetCurrentLinkedDataAsync(
			ICoreMassData linkQueryResultMassData)
		{
			var linkedCoreDataObjects =
				(from targetCoreDataObject in linkQueryResultMassData.Objects
					select ConvertToLinkedDataObject(targetCoreDataObject)
					into linkedCoreDataObject where linkedCoreDataObject != null
					select linkedCoreDataObject
					into linkedData where linkedData != null && (_removedLinks == null || !_removedLinks.Contains(linkedData.Link))
					select linkedData).ToList();

			// return the result if no link to objects should be added here
			if (_addedLinks == null)
				return linkedCoreDataObjects;

			foreach (var link in _addedLinks)
			{
				var targetCoreDataObject = await link.GetTargetCoreDataObjectAsync();
				if (targetCoreDataObject != null)
					linkedCoreDataObjects.Add(ConvertToLinkedData(targetCoreDataObject, link));
			}

			return linkedCoreDataObjects;
		}

		/// <summary>
		/// Resolves the definition from the row's link metadata; null when none matches, which the
		/// caller filters out.
		/// </summary>
		private ILinkedCoreDataObject ConvertToLinkedDataObject(ICoreDataObject linkTargetCoreDataObject)
		{
			ICoreInternalAttributedLinkDefinition linkDefinition;
			if (!TryGetLinkDefinitionFromLinkQueryResultRow(linkTargetCoreDataObject, out linkDefinition))
				return null;

			return ConvertToLinkedDataObject(linkTargetCoreDataObject, (ICoreLinkDefinition)linkDefinition);
		}

		/// <summary>
		/// A partial target gets a reference link built from its type and GGUID, so the full object
		/// is fetched through the backend when needed; a complete target is wrapped directly.
		/// </summary>
		private ILinkedCoreDataObject ConvertToLinkedDataObject(
			ICoreDataObject linkTargetCoreDataObject,
			ICoreLinkDefinition linkDefinition)
		{
			ICoreLink link;
			if (linkTargetCoreDataObject.IsPartial)
			{
				link = new CoreLinkWithTargetReference(
					_backend,
					_coreDataObjectFactory,
					linkTargetCoreDataObject.ObjectType,
					linkTargetCoreDataObject.GGUID,
					linkDefinition);
			}
			else
			{
				link = new CoreLinkWithTargetDataObject(linkTargetCoreDataObject, linkDefinition);
			}
			
			return ConvertToLinkedData(linkTargetCoreDataObject, link);
		}

		/// <summary>
		/// The backend handler extracts attribute, direction and roles from the row, relative to
		/// this object's type name and the row's type name. An empty attribute, or one equal to the
		/// general attribute (case-sensitive here, unlike MatchesLinkAttribute), maps to the
		/// general definition without further search.
		/// </summary>
		private bool TryGetLinkDefinitionFromLinkQueryResultRow(
			ICoreDataObject linkQueryResultRowObject,
			out ICoreInternalAttributedLinkDefinition linkDefinition)
		{
			var coreDataObject = linkQueryResultRowObject.WrappedDataObject;
			var targetObjectType = linkQueryResultRowObject.ObjectType;

			string linkAttribute;
			LinkDirection linkDirection;
			string sourceRole, targetRole;
			_backendLinkHandler.ResolveLinkQueryResultParameters(
				coreDataObject, this.CoreDataObject.ObjectTypeName, linkQueryResultRowObject.ObjectTypeName,
				out linkAttribute, out linkDirection, out sourceRole, out targetRole);

			// if the query result contains no link attribute, fall back to the general link definition
			if (string.IsNullOrEmpty(linkAttribute)
				|| string.Equals(linkAttribute, _coreLinkDefinitionRepository.GeneralLinkDefinition.Attribute))
			{
				linkDefinition = _coreLinkDefinitionRepository.GeneralLinkDefinition;
				return true;
			}

			if (linkDirection == LinkDirection.Bidirectional)
			{
				// Mind that a bidirectional object type doesn't depend on the souce/target roles, so this is ok
				return TryGetLinkDefinitionForBidirectionalLink(targetObjectType, linkAttribute, out linkDefinition);
			}

			return TryGetLinkDefinitionForDirectedLink(targetObjectType, linkAttribute, linkDirection, sourceRole, targetRole, out linkDefinition);
		}

		/// <summary>
		/// Searches only non-general definitions, requiring the attribute and Bidirectional
		/// direction.
		/// </summary>
		private bool TryGetLinkDefinitionForBidirectionalLink(
			ObjectType targetObjectType, string linkAttribute, out ICoreInternalAttributedLinkDefinition linkDefinition)
		{
			return GetAllInternalAttributedLinkDefinitions(targetObjectType, false)
				.Where(definition => MatchesLinkAttribute(definition, linkAttribute) &&
					MatchesLinkDirection(definition, CoreLinkDefinitionDirection.Bidirectional))
				.TryGetSingle(out linkDefinition);
		}

		/// <summary>
		/// The backend direction is first translated into definition terms. The role-free fallback
		/// applies only when both roles are empty and both ends have the same type name; in every
		/// other case roles are matched, with empty ones acting as wildcards.
		/// </summary>
		private bool TryGetLinkDefinitionForDirectedLink(
			ObjectType targetObjectType, string linkAttribute, LinkDirection linkDirection, string sourceRole, string targetRole, 
			out ICoreInternalAttributedLinkDefinition linkDefinition)
		{
			var linkDefinitionDirection = GetDefinitionDirectionFromLinkDirection(linkDirection);

			if (string.IsNullOrEmpty(sourceRole)
				&& string.IsNullOrEmpty(targetRole)
				&& this.CoreDataObject.ObjectType.Name == targetObjectType.Name)
			{
				// if there are no roles on directed links, we fallback to matching direction and attribute
				return TryGetLinkDefinitionForDirectedLinkBetweenSameObjectType(targetObjectType, linkAttribute, linkDefinitionDirection, out linkDefinition);
			}
			else
			{
				// find a link definition for a directed link with roles on different objects
				return TryGetLinkDefinitionForDirectedLinkBetweenDifferentObjectTypes(targetObjectType, linkAttribute, sourceRole, targetRole, linkDefinitionDirection, out linkDefinition);
			}
		}

		/// <summary>
		/// Without roles, attribute plus direction is the only way to tell apart the two directions
		/// of a self link.
		/// </summary>
		private bool TryGetLinkDefinitionForDirectedLinkBetweenSameObjectType(
			ObjectType targetObjectType, string linkAttribute, CoreLinkDefinitionDirection linkDefinitionDirection, out ICoreInternalAttributedLinkDefinition linkDefinition)
		{
			return GetAllInternalAttributedLinkDefinitions(targetObjectType, false)
				.Where(definition =>
					MatchesLinkAttribute(definition, linkAttribute) &&
					MatchesLinkDirection(definition, linkDefinitionDirection))
				.TryGetSingle(out linkDefinition);
		}

		/// <summary>
		/// Tries the exact direction first. If nothing is found and the backend does not demand
		/// strict matching, it retries with the reversed direction. Example: a SourceToTarget row
		/// becomes LeftToRight; if only a RightToLeft definition has that attribute and those
		/// roles, the retry accepts it. Bidirectional reverses to itself, so its retry repeats the
		/// same search.
		/// </summary>
		private bool TryGetLinkDefinitionForDirectedLinkBetweenDifferentObjectTypes(
			ObjectType targetObjectType, 
			string linkAttribute, string sourceRole, string targetRole, 
			CoreLinkDefinitionDirection linkDefinitionDirection, out ICoreInternalAttributedLinkDefinition linkDefinition)
		{
			var found = GetAllInternalAttributedLinkDefinitions(targetObjectType, false)
				.Where(definition =>
					MatchesLinkDefinition(definition, linkAttribute, sourceRole, targetRole) &&
					MatchesLinkDirection(definition, linkDefinitionDirection))
				.TryGetSingle(out linkDefinition);

			if (found || _backendLinkHandler.StrictDirectionMatchingForDirectedLinksBetweenDifferentTypes)
				return found;

			var reverseLinkDefinitionDirection = GetReverseDefinitionDirection(linkDefinitionDirection);

			return GetAllInternalAttributedLinkDefinitions(targetObjectType, false)
				.Where(definition =>
					MatchesLinkDefinition(definition, linkAttribute, sourceRole, targetRole) &&
					MatchesLinkDirection(definition, reverseLinkDefinitionDirection))
				.TryGetSingle(out linkDefinition);
		}

		/// <summary>
		/// Attribute first, then roles.
		/// </summary>
		private bool MatchesLinkDefinition(
			ICoreInternalAttributedLinkDefinition linkDefinition,
			string linkAttribute, string sourceRole, string targetRole)
		{
			if (!MatchesLinkAttribute(linkDefinition, linkAttribute))
				return false;

			return MatchesLinkRoles(linkDefinition, sourceRole, targetRole);
		}

		/// <summary>
		/// Empty or null roles are wildcards and the comparison ignores case. Example: sourceRole
		/// "left" with a null targetRole matches a definition whose SourceRole is "LEFT", whatever
		/// its TargetRole.
		/// </summary>
		private bool MatchesLinkRoles(ICoreInternalAttributedLinkDefinition linkDefinition, string sourceRole,
			string targetRole)
		{
			if (string.IsNullOrEmpty(sourceRole) && string.IsNullOrEmpty(targetRole))
				return true;

			if (!string.IsNullOrEmpty(sourceRole)
				&& !sourceRole.Equals(linkDefinition.SourceRole, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(targetRole)
				&& !targetRole.Equals(linkDefinition.TargetRole, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Case-insensitive; a null attribute matches only a definition whose attribute is also
		/// null.
		/// </summary>
		private bool MatchesLinkAttribute(ICoreInternalAttributedLinkDefinition linkDefinition, string linkAttribute)
		{
			return string.Equals(linkDefinition.Attribute, linkAttribute, StringComparison.OrdinalIgnoreCase);
		}

		private bool MatchesLinkDirection(ICoreInternalAttributedLinkDefinition linkDefinition,
			CoreLinkDefinitionDirection direction)
		{
			return linkDefinition.Direction == direction;
		}

		/// <summary>
		/// Any value other than the two directed ones, Bidirectional included, maps to
		/// Bidirectional.
		/// </summary>
		private CoreLinkDefinitionDirection GetDefinitionDirectionFromLinkDirection(LinkDirection linkDirection)
		{
			switch (linkDirection)
			{
				case LinkDirection.SourceToTarget:
					return CoreLinkDefinitionDirection.LeftToRight;
				
				case LinkDirection.TargetToSource:
					return CoreLinkDefinitionDirection.RightToLeft;
				
				default:
					return CoreLinkDefinitionDirection.Bidirectional;
			}
		}

		/// <summary>
		/// Inverse of the mapping above; used when building LinkObjects and query descriptions.
		/// </summary>
		private LinkDirection GetLinkDirectionFromDefinitionDirection(CoreLinkDefinitionDirection definitionDirection)
		{
			switch (definitionDirection)
			{
				case CoreLinkDefinitionDirection.LeftToRight:
					return LinkDirection.SourceToTarget;
				
				case CoreLinkDefinitionDirection.RightToLeft:
					return LinkDirection.TargetToSource;

				default:
					return LinkDirection.Bidirectional;
			}
		}

		/// <summary>
		/// Swaps the two directed values; Bidirectional, or anything else, stays Bidirectional.
		/// </summary>
		private CoreLinkDefinitionDirection GetReverseDefinitionDirection(CoreLinkDefinitionDirection definitionDirection)
		{
			switch (definitionDirection)
			{
				case CoreLinkDefinitionDirection.LeftToRight:
					return CoreLinkDefinitionDirection.RightToLeft;

				case CoreLinkDefinitionDirection.RightToLeft:
					return CoreLinkDefinitionDirection.LeftToRight;

				default:
					return CoreLinkDefinitionDirection.Bidirectional;
			}
		}

		#endregion

		#region Metadata asserted GUID field management

		/// <summary>
		/// Returns null when the field has no usable definition. Only editing objects subscribe to
		/// the field's GUID field, so edits to it on read-only objects never turn into link
		/// changes.
		/// </summary>
		public IFieldHandler CreateLinkFieldHandler(IFieldDefinition fieldDefinition)
		{
			var linkDefinition = GetLinkDefinitionForField(fieldDefinition);
			if (linkDefinition == null)
				return null;

			// register guid fields for changes in the editing object,
			// so changes through the fields are moved to the appropriate link data logic
			if (this.CoreDataObject.IsEditingObject && fieldDefinition.GuidField != null)
			{
				RegisterToGuidFieldChanges(fieldDefinition.GuidField, linkDefinition);
			}

			return new LinkFieldHandler(this, fieldDefinition, linkDefinition);
		}

		/// <summary>
		/// Only Link fields with a target type qualify. A field that names a GUID field but no link
		/// attribute gets the GUID-field definition straight from the repository, skipping the
		/// unbounded check below. Otherwise the cases are tried in order: a self link without roles
		/// picks the bounded definition, the LEFT/RIGHT mnemonics pick by direction, and anything
		/// else matches attribute and roles. Every failed case returns null at once.
		/// </summary>
		private ICoreInternalLinkDefinition GetLinkDefinitionForField(IFieldDefinition fieldDefinition)
		{
			if (fieldDefinition == null)
				return null;

			if (fieldDefinition.FieldType != FieldType.Link || fieldDefinition.TargetObjectType == null)
				return null;
				
			if (string.IsNullOrEmpty(fieldDefinition.LinkAttribute) && !string.IsNullOrEmpty(fieldDefinition.GuidField))
				return GetGuidFieldLinkDefinition(fieldDefinition);

			ICoreInternalAttributedLinkDefinition linkDefinition;

			// We allow resolving of just one link when
			// 1) we refer to ourselves with the system attribute
			if (fieldDefinition.TargetObjectType.Name == this.CoreDataObject.ObjectType.Name
				&& string.IsNullOrEmpty(fieldDefinition.SourceRole)
				&& string.IsNullOrEmpty(fieldDefinition.TargetRole))
			{
				if (!TryResolveInternalAttributedLinkDefinition(fieldDefinition.TargetObjectType,
					fieldDefinition.LinkAttribute, fieldDefinition.SourceRole, fieldDefinition.TargetRole,
					CoreLinkDefinitionResolveMethod.SameObjectTypeAutomaticSingleTarget, out linkDefinition))
				{
					return null;
				}
			}
			// 2) we could automatically resolve through role name mnemonics (RIGHT or LEFT)
			else if (string.Equals(fieldDefinition.SourceRole, LINKDEFINITION_LEFT_ROLE)
				&& string.Equals(fieldDefinition.TargetRole, LINKDEFINITION_RIGHT_ROLE))
			{
				if (!TryResolveInternalAttributedLinkDefinition(fieldDefinition.TargetObjectType,
					fieldDefinition.LinkAttribute, CoreLinkDefinitionDirection.LeftToRight, out linkDefinition))
				{
					return null;
				}
			}
			else if (string.Equals(fieldDefinition.SourceRole, LINKDEFINITION_RIGHT_ROLE)
				&& string.Equals(fieldDefinition.TargetRole, LINKDEFINITION_LEFT_ROLE))
			{
				if (!TryResolveInternalAttributedLinkDefinition(fieldDefinition.TargetObjectType,
					fieldDefinition.LinkAttribute, CoreLinkDefinitionDirection.RightToLeft, out linkDefinition))
				{
					return null;
				}
			}
			// 3) we have complete information to resolve by attribute and roles
			else if (!TryResolveInternalAttributedLinkDefinition(fieldDefinition.TargetObjectType,
				fieldDefinition.LinkAttribute, fieldDefinition.SourceRole, fieldDefinition.TargetRole,
				CoreLinkDefinitionResolveMethod.Default, out linkDefinition))
			{
				return null;
			}

			// link fields cannot access unbounded links
			if (linkDefinition == null || linkDefinition.TargetUnbounded)
				return null;

			return linkDefinition;
		}

		#endregion

		#region Link event handling

		/// <summary>
		/// Built from the current sets on each read; when both are null the shared Empty instance
		/// is returned.
		/// </summary>
		public ICoreLinkChanges UncommittedLinks =>
			_addedLinks == null && _removedLinks == null ?
				CoreLinkChanges.Empty : new CoreLinkChanges(_addedLinks, _removedLinks);

		public event CoreLinkChangedEventHandler LinkChanged;

		#endregion

		#region Manual link management

		/// <summary>
		/// Validates against every definition kind. An invalid definition returns null, which
		/// AddLinkAsync then reports as AddingFailed and RemoveLink as false.
		/// </summary>
		public ICoreLink CreateLink(ObjectType targetObjectType, GUID targetGuid, ICoreLinkDefinition linkDefinition)
		{
			if (!IsValidLinkDefinition(targetObjectType, linkDefinition, CoreLinkDefinitionType.All))
				return null;

			return new CoreLinkWithTargetReference(
				_backend, _coreDataObjectFactory, targetObjectType, targetGuid, linkDefinition);
		}

		/// <summary>
		/// A partial target is routed to the reference overload, so such links hold only type and
		/// GUID.
		/// </summary>
		public ICoreLink CreateLink(ICoreDataObject targetCoreDataObject, ICoreLinkDefinition linkDefinition)
		{
			if (!IsValidLinkDefinition(targetCoreDataObject.ObjectType, linkDefinition, CoreLinkDefinitionType.All))
				return null;

			if (targetCoreDataObject.IsPartial)
				return CreateLink(targetCoreDataObject.ObjectType, targetCoreDataObject.GGUID, linkDefinition);

			ICoreLink link = new CoreLinkWithTargetDataObject(targetCoreDataObject, linkDefinition);
			return link;
		}

		public async Task<CoreLinkChangeResult> AddLinkAsync(ObjectType targetObjectType,
			GUID targetGuid, ICoreLinkDefinition linkDefinition)
		{
			var link = CreateLink(targetObjectType, targetGuid, linkDefinition);
			return await AddLinkAsync(link);
		}

		public async Task<CoreLinkChangeResult> AddLinkAsync(ICoreDataObject targetCoreDataObject,
			ICoreLinkDefinition linkDefinition)
		{
			var link = CreateLink(targetCoreDataObject, linkDefinition);
			return await AddLinkAsync(link);
		}

		public async Task<CoreLinkChangeResult> AddLinkAsync(ICoreLink link)
		{
			return await AddLinkAsync(link, forceLinkChangeInBatch: false);
		}

		/// <summary>
		/// Fails for a non-editing object or a null link, and is vetoed by the first refusing hook
		/// with its reason. A second add of the same link fails, and re-adding a pending removal
		/// only cancels that removal. If the definition has no Link field, linkField is null and
		/// both using statements receive null, which C# accepts without disposing anything. The
		/// GUID field is written before the event is raised; the link field's value change is then
		/// triggered once, backing fields are filled, and hooks hear of the addition last.
		/// </summary>
		private async Task<CoreLinkChangeResult> AddLinkAsync(ICoreLink link, bool forceLinkChangeInBatch)
		{
			if (!this.CoreDataObject.IsEditingObject || link == null)
				return CoreLinkChangeResult.AddingFailed(link);

			var queryResult = this.QueryHooksCanAddLink(link);
			if (!queryResult.Allowed)
				return CoreLinkChangeResult.AddingFailed(link, queryResult.Reason);

			InitializeUncommittedLinkSets();

			// The link may be added already, fail insertion
			if (_addedLinks.Contains(link))
				return CoreLinkChangeResult.AddingFailed(link);

			if (_removedLinks.Contains(link))
			{
				// Cancel the removal instead of inserting
				_removedLinks.Remove(link);
			}
			else
			{
				// Insert into the added list
				_addedLinks.Add(link);
			}

			ICoreField linkField;
			if (!TryGetLinkFieldForLink(link, out linkField))
				linkField = null;
			
			// we suppress one link change event that is raised by the value changed event
			// of the respective link field handler
			using (linkField?.WithSingleValueChange(false))
			{
				// let the link field handler not trigger a value change event, as we don't need it here
				using (linkField?.WithNoValueChange())
				{
					UpdateGuidFieldForAddedLink(link);
				}

				await this.CoreDataObject.RaiseChangeEventAndFinalizeDeferralsAsync(
					this,
					new CoreLinkChangedEventArgs(this.CoreDataObject, link, CoreLinkChange.Added,
						forceLinkChangeInBatch));
			
				if (linkField != null) linkField.TriggerValueChanged();

				await UpdateBackingFieldsAsync(link);
			}

			await CallHooksLinkAddedAsync(link);

			return CoreLinkChangeResult.Added(link);
		}

		/// <summary>
		/// Requires an editing object, a non-null link and agreement from every hook.
		/// </summary>
		public bool CanRemoveLink(ICoreLink link)
		{
			return this.CoreDataObject.IsEditingObject && link != null && QueryHooksCanRemoveLink(link);
		}

		public bool RemoveLink(ObjectType targetObjectType, GUID targetGuid, ICoreLinkDefinition linkDefinition)
		{
			var link = CreateLink(targetObjectType, targetGuid, linkDefinition);
			return RemoveLink(link);
		}

		public bool RemoveLink(ICoreLink link)
		{
			return RemoveLink(link, forceLinkChangeInBatch: false);
		}

		/// <summary>
		/// Mirror of AddLinkAsync, but synchronous: the change event is raised without awaiting
		/// deferrals. Removing a pending addition drops it so nothing reaches the backend, a second
		/// removal fails, and backing fields are cleared instead of regenerated.
		/// </summary>
		private bool RemoveLink(ICoreLink link, bool forceLinkChangeInBatch)
		{
			if (link == null || !CanRemoveLink(link))
				return false;

			InitializeUncommittedLinkSets();

			// The link may be removed already, fail deletion
			if (_removedLinks.Contains(link))
				return false;

			if (_addedLinks.Contains(link))
			{
				// Unbind the lastly added link instead of marking it as deleted again
				// as the link may not exist in the database repositories backend at all
				_addedLinks.Remove(link);
			}
			else
			{
				_removedLinks.Add(link);
			}

			ICoreField linkField;
			if (!TryGetLinkFieldForLink(link, out linkField))
				linkField = null;

			// we suppress one link change event that is raised by the value changed event
			// of the respective link field handler
			using (linkField?.WithSingleValueChange(false))
			{
				// let the link field handler not trigger a value change event, as we don't need it here
				using (linkField?.WithNoValueChange())
				{
					UpdateGuidFieldForRemovedLink(link);
				}

				this.CoreDataObject.RaiseChangeEvent(
					this,
					new CoreLinkChangedEventArgs(this.CoreDataObject, link, CoreLinkChange.Removed,
						forceLinkChangeInBatch));

				if (linkField != null) linkField.TriggerValueChanged();

				ClearBackingFields(link);
			}

			CallHooksLinkRemoved(link);

			return true;
		}

		/// <summary>
		/// A null new target makes the ?. expression null, which differs from the target type, so
		/// the result is RemovingFailed. The add veto is checked before anything changes, so a
		/// refused replacement leaves the old link in place. AddLinkAsync queries the hooks again
		/// for the new link.
		/// </summary>
		public async Task<CoreLinkChangeResult> ReplaceLinkAsync(ICoreDataObject newTargetCoreDataObject,
			ICoreLink linkToRemove)
		{
			if (!CanRemoveLink(linkToRemove) || newTargetCoreDataObject?.ObjectType != linkToRemove.TargetObjectType)
				return CoreLinkChangeResult.RemovingFailed(linkToRemove);

			var newLink = CreateLink(newTargetCoreDataObject, linkToRemove.Definition);
			var queryResult = this.QueryHooksCanAddLink(newLink);
			if (!queryResult.Allowed)
				return CoreLinkChangeResult.AddingFailed(newLink, queryResult.Reason);

			RemoveLink(linkToRemove);
			return await AddLinkAsync(newLink);
		}

		/// <summary>
		/// Creates both sets at once, so after this call neither set is null.
		/// </summary>
		private void InitializeUncommittedLinkSets()
		{
			if (_addedLinks == null)
				_addedLinks = new HashSet<ICoreLink>();
			if (_removedLinks == null)
				_removedLinks = new HashSet<ICoreLink>();
		}

		#region Committing links

		/// <summary>
		/// Does nothing unless the base class provides a saving object. Hooks run first and see the
		/// pending changes, which is how an editing copy's changes get captured. Removals are
		/// handed over before additions. CreateLinkObjects is lazy, so commit vetoes and conversion
		/// run whenever the saving object enumerates the sequences; those sequences hold the set
		/// instances, so nulling the fields afterwards does not empty them.
		/// </summary>
		private async Task CommitLinksAsync()
		{
			LorleRix.DomainEntity.SavingDataObject saving;
			if (!this.TryGetSavingDataObject(out saving))
				return;

			await CallHooksLinksCommittingAsync();

			saving.RemoveLinks(CreateLinkObjects(_removedLinks, CoreLinkChange.Removed));
			saving.AddLinks(CreateLinkObjects(_addedLinks, CoreLinkChange.Added));

			// clean the links for a second Save
			_addedLinks = null;
			_removedLinks = null;
		}

		/// <summary>
		/// A null set counts as no links; links that cannot be converted are dropped.
		/// </summary>
		private IEnumerable<LinkObject> CreateLinkObjects(IEnumerable<ICoreLink> links, CoreLinkChange linkChange)
		{
			return (links ?? Enumerable.Empty<ICoreLink>())
				.Select(link => CreateLinkObject(link, linkChange))
				.Where(linkTarget => linkTarget != null);
		}

		/// <summary>
		/// Returns null, and so skips the link, when the target GUID is missing, a hook refuses to
		/// commit it, or its definition is neither the general one nor an attributed definition for
		/// the target type. Otherwise it builds the backend link with this object as source, using
		/// the definition's roles, direction and attribute.
		/// </summary>
		private LinkObject CreateLinkObject(ICoreLink coreLink, CoreLinkChange linkChange)
		{
			ICoreInternalAttributedLinkDefinition internalAttributedLinkDefinition;
			if (coreLink.TargetGuid == null
				|| !QueryHooksCanCommitLink(coreLink, linkChange)
				|| !TryGetInternalAttributedLinkDefinition(
					coreLink.TargetObjectType,
					coreLink.Definition,
					out internalAttributedLinkDefinition))
			{
				return null;
			}

			var linkDirection = GetLinkDirectionFromDefinitionDirection(internalAttributedLinkDefinition.Direction);

			return new LinkObject(
				this.CoreDataObject.ObjectTypeName,
				this.CoreDataObject.GGUID,
				internalAttributedLinkDefinition.SourceRole,

				coreLink.TargetObjectType.Name,
				coreLink.TargetGuid,
				internalAttributedLinkDefinition.TargetRole,

				linkDirection,
				internalAttributedLinkDefinition.Attribute);
		}

		#endregion

		#region Reverting links

		/// <summary>
		/// Discards pending changes only; no events are raised, and GUID and backing fields keep
		/// whatever values the add/remove calls wrote.
		/// </summary>
		public void RevertChangedLinks()
		{
			_addedLinks = null;
			_removedLinks = null;
		}

		#endregion

		#region Raising events

		/// <summary>
		/// Raises LinkChanged with the data object as sender; nothing happens without subscribers.
		/// </summary>
		void ICoreDataChangeEventOwner<CoreLinkChangedEventArgs>.RaiseChangeEvent(CoreLinkChangedEventArgs eventArgs)
		{
			LinkChanged?.Invoke(this.CoreDataObject, eventArgs);
		}

		#endregion
		#endregion

		#region Hooking

		/// <summary>
		/// Duplicates are not prevented; the same hook added twice is consulted twice.
		/// </summary>
		public void RegisterHook(ICoreLinkHandlerHook linkHandlerHook)
		{
			if (_hooks == null)
				_hooks = new List<ICoreLinkHandlerHook>();
			_hooks.Add(linkHandlerHook);
		}

		/// <summary>
		/// List.Remove drops the first occurrence only. The list is reset to null once empty, so
		/// the hook loops exit early again.
		/// </summary>
		public void UnregisterHook(ICoreLinkHandlerHook linkHandlerHook)
		{
			if (_hooks == null)
				return;
			_hooks.Remove(linkHandlerHook);
			if (!_hooks.Any())
				_hooks = null;
		}

		/// <summary>
		/// Hooks are asked in registration order, and the first refusing result, with its reason,
		/// is returned; later hooks are not asked.
		/// </summary>
		private CoreLinkHandlerHookQueryResult QueryHooksCanAddLink(ICoreLink link)
		{
			if (_hooks == null)
				return CoreLinkHandlerHookQueryResult.Allow;

			foreach (var hook in _hooks)
			{
				var queryResult = hook.CanAddLink(this.CoreDataObject, link);
				if (!queryResult.Allowed)
					return queryResult;
			}

			return CoreLinkHandlerHookQueryResult.Allow;
		}

		/// <summary>
		/// Any single refusal blocks removal.
		/// </summary>
		private bool QueryHooksCanRemoveLink(ICoreLink link)
		{
			if (_hooks == null)
				return true;

			foreach (var hook in _hooks)
			{
				if (!hook.CanRemoveLink(this.CoreDataObject, link))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Asked per link during commit conversion; a refusal drops just that link from the commit.
		/// </summary>
		private bool QueryHooksCanCommitLink(ICoreLink link, CoreLinkChange linkChange)
		{
			if (_hooks == null)
				return true;

			foreach (var hook in _hooks)
			{
				if (!hook.CanCommitLink(this.CoreDataObject, link, linkChange))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Hooks are awaited one after another in registration order.
		/// </summary>
		private async Task CallHooksLinkAddedAsync(ICoreLink link)
		{
			if (_hooks == null)
				return;

			foreach (var hook in _hooks)
			{
				await hook.LinkAddedAsync(this.CoreDataObject, link);
			}
		}

		/// <summary>
		/// Runs after the removal has already been applied.
		/// </summary>
		private void CallHooksLinkRemoved(ICoreLink link)
		{
			if (_hooks == null)
				return;

			foreach (var hook in _hooks)
			{
				hook.LinkRemoved(this.CoreDataObject, link);
			}
		}

		/// <summary>
		/// Every hook receives the same UncommittedLinks value, read once before the loop.
		/// </summary>
		private async Task CallHooksLinksCommittingAsync()
		{
			if (_hooks == null)
				return;

			var uncommittedLinks = this.UncommittedLinks;
			foreach (var hook in _hooks)
			{
				await hook.LinksCommittingAsync(this.CoreDataObject, uncommittedLinks);
			}
		}

		#endregion

		#region Metadata asserted GUID field management

		/// <summary>
		/// Picks the definition's first Link-type field and returns the data object's field of that
		/// name; false when the definition is unknown or has no such field.
		/// </summary>
		private bool TryGetLinkFieldForLink(ICoreLink link, out ICoreField linkField)
		{
			linkField = null;

			ICoreInternalLinkDefinition linkDefinition;
			if (!TryGetInternalLinkDefinition(link, out linkDefinition, CoreLinkDefinitionType.All))
				return false;

			// search for the field in the object data logic which is associated with the modified link
			var linkFieldDefinition = linkDefinition.FieldDefinitions.FirstOrDefault(
				definition => definition.FieldType == FieldType.Link);

			if (linkFieldDefinition != null)
			{
				linkField = this.CoreDataObject[linkFieldDefinition.FieldName];
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns true whenever a GUID field exists, even if it is empty; in that case the out
		/// link is null. On a duplicated object it returns false unless the server returns GUID
		/// link field values for duplicates. Example: a GUID field holding null gives true and a
		/// null link.
		/// </summary>
		public bool TryGetGuidFieldLink(ObjectType targetObjectType, ICoreLinkDefinition linkDefinition, out ICoreLink link)
		{
			link = null;

			ICoreField guidField;
			if (!TryGetGuidFieldForLinkDefinition(targetObjectType, linkDefinition, out guidField))
				return false;

			if (this.CoreDataObject.Duplication.IsDuplicate && !_serverFeatureSet.DuplicateEndpointReturnsGuidLinkFieldValues.IsAvailable)
				return false;

			var guid = guidField.GetValue<GUID>();

			link = guid == null ? null : CreateLink(targetObjectType, guid, linkDefinition);
			return true;
		}

		/// <summary>
		/// Subscribes at most once per field name, so repeated CreateLinkFieldHandler calls do not
		/// stack handlers.
		/// </summary>
		private void RegisterToGuidFieldChanges(FieldName guidFieldName, ICoreInternalLinkDefinition linkDefinition)
		{
			if (_registeredGuidFields == null)
				_registeredGuidFields = new Dictionary<FieldName, ICoreInternalLinkDefinition>();

			// avoid double registering
			if (_registeredGuidFields.ContainsKey(guidFieldName))
				return;

			this.CoreDataObject[guidFieldName].ValueChanged += OnGuidFieldValueChanged;
			_registeredGuidFields[guidFieldName] = linkDefinition;
		}

		/// <summary>
		/// Skipped while reacting to a GUID field change, since the field already holds the new
		/// value. The flag makes OnGuidFieldValueChangedAsync ignore the ValueChanged caused by
		/// this write, and finally clears it even if SetValue throws.
		/// </summary>
		private void UpdateGuidFieldForAddedLink(ICoreLink addedLink)
		{
			ICoreField guidField;
			if (_reactingOnGuidFieldValueChange || !TryGetGuidFieldForLink(addedLink, out guidField))
				return;

			_updatingGuidFieldValue = true;
			try
			{
				guidField.SetValue(addedLink.TargetGuid);
			}
			finally
			{
				_updatingGuidFieldValue = false;
			}
		}

		/// <summary>
		/// Same guard pattern as for added links; clearing the field to a null GUID stands for the
		/// removed link.
		/// </summary>
		private void UpdateGuidFieldForRemovedLink(ICoreLink removedLink)
		{
			ICoreField guidField;
			if (_reactingOnGuidFieldValueChange || !TryGetGuidFieldForLink(removedLink, out guidField))
				return;

			_updatingGuidFieldValue = true;
			try
			{
				guidField.SetValue<GUID>(null);
			}
			finally
			{
				_updatingGuidFieldValue = false;
			}
		}

		/// <summary>
		/// The event handler is synchronous, so the async reaction is started and its task is not
		/// awaited here.
		/// </summary>
		private void OnGuidFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
		{
			OnGuidFieldValueChangedAsync(eventArgs).Forget();
		}

		/// <summary>
		/// Example: the field changes from A to B, so the link to A is removed and a link to B is
		/// added; clearing it only removes; an unchanged value does nothing. The event's Batched
		/// flag is passed through as forceLinkChangeInBatch. The reacting flag stays set across the
		/// awaited add, so UpdateGuidField* do not write back during it.
		/// </summary>
		private async Task OnGuidFieldValueChangedAsync(ValueChangedEventArgs eventArgs)
		{
			if (_updatingGuidFieldValue)
				return;

			ICoreInternalLinkDefinition linkDefinition;
			if (_registeredGuidFields == null || !_registeredGuidFields.TryGetValue(eventArgs.FieldName, out linkDefinition))
				return;

			_reactingOnGuidFieldValueChange = true;
			try
			{
				var guidField = this.CoreDataObject[eventArgs.FieldName];

				var oldGuid = GetOldGuidFromValueChangedEventArgs(eventArgs);
				var newGuid = guidField.GetValue<GUID>();

				if (oldGuid == newGuid)
					return;

				if (oldGuid != null)
				{
					var removedLink = CreateLink(linkDefinition.TargetObjectType, oldGuid, linkDefinition);
					RemoveLink(removedLink, eventArgs.Batched);
				}
				if (newGuid != null)
				{
					var addedLink = CreateLink(linkDefinition.TargetObjectType, newGuid, linkDefinition);
					await AddLinkAsync(addedLink, eventArgs.Batched);
				}
			}
			finally
			{
				_reactingOnGuidFieldValueChange = false;
			}
		}

		/// <summary>
		/// Uses the link's target type and definition.
		/// </summary>
		private bool TryGetGuidFieldForLink(ICoreLink link, out ICoreField guidField)
		{
			return TryGetGuidFieldForLinkDefinition(link.TargetObjectType, link.Definition, out guidField);
		}

		/// <summary>
		/// First looks in the registration map for an entry whose definition is this instance by
		/// reference; only an entry with a non-empty name counts as a hit. Otherwise it resolves
		/// the definition (any kind) and uses the GuidField named by its first Link-type field,
		/// returning false when there is none.
		/// </summary>
		private bool TryGetGuidFieldForLinkDefinition(ObjectType targetObjectType, ICoreLinkDefinition linkDefinition, out ICoreField guidField)
		{
			if (_registeredGuidFields != null)
			{
				// check if we have cached the GUID field for a particular ICoreLinkDefinition
				var cachedPair = _registeredGuidFields.FirstOrDefault(
					guidFieldPair => ReferenceEquals(guidFieldPair.Value, linkDefinition));

				var cachedGuidFieldName = cachedPair.Key;
				if (!string.IsNullOrEmpty(cachedGuidFieldName))
				{
					guidField = this.CoreDataObject[cachedGuidFieldName];
					return true;
				}
			}

			guidField = null;
			ICoreInternalLinkDefinition linkFieldDefinition;
			if (!TryGetInternalLinkDefinition(targetObjectType, linkDefinition, out linkFieldDefinition, CoreLinkDefinitionType.All))
				return false;

			var fieldDefinition = linkFieldDefinition.FieldDefinitions.FirstOrDefault(
				definition => definition.FieldType == FieldType.Link);

			if (string.IsNullOrEmpty(fieldDefinition?.GuidField))
				return false;

			guidField = this.CoreDataObject[fieldDefinition.GuidField];
			return true;
		}

		/// <summary>
		/// The old value may be a GUID or a parsable string. A missing old value, a string that
		/// fails to parse or any other type gives null, which the caller treats as there being no
		/// previous link to remove.
		/// </summary>
		private GUID GetOldGuidFromValueChangedEventArgs(ValueChangedEventArgs eventArgs)
		{
			if (!eventArgs.HasOldValue)
				return null;

			// In our code, we restrict ourselves to GUID field type,
			// but still support string as in the web framework GUIDs are almost always strings
			var oldValue = eventArgs.GetOldValue<object>();

			var oldGuid = oldValue as GUID;
			if (oldGuid != null)
			{
				return oldGuid;
			}
			else
			{
				var oldGuidString = oldValue as string;
				GUID oldGuidFromString;
				if (oldGuidString != null && GUID.TryParse(oldGuidString, out oldGuidFromString))
					return oldGuidFromString;
			}

			return null;
		}
		#endregion

		#region Backing field management

		/// <summary>
		/// Read-only fields (Right at or below Read) are skipped. The target object is loaded at
		/// most once, on the first writable backing field, and if it cannot be loaded the remaining
		/// fields are left untouched. Each value comes from the generator chosen for the target
		/// type and that field definition.
		/// </summary>
		private async Task UpdateBackingFieldsAsync(ICoreLink link)
		{
			ICoreDataObject targetDataObject = null;

			foreach (var fieldDefinition in GetFieldDefinitionsWithBackingField(link))
			{
				var backingField = this.CoreDataObject[fieldDefinition.BackingField];

				// set only writeable fields
				if (backingField.Right <= FieldRight.Read)
					continue;
				
				if (targetDataObject == null)
				{
					targetDataObject = await link.GetTargetCoreDataObjectAsync();
					if (targetDataObject == null)
						break;
				}

				var backingValue = this.GetBackingValueGenerator(link.TargetObjectType, fieldDefinition)
					.Generate(targetDataObject, fieldDefinition);

				backingField.SetValue(backingValue);
			}
		}

		/// <summary>
		/// Writable backing fields are reset to an empty string; no target lookup is needed.
		/// </summary>
		private void ClearBackingFields(ICoreLink link)
		{
			foreach (var fieldDefinition in GetFieldDefinitionsWithBackingField(link))
			{
				var backingField = this.CoreDataObject[fieldDefinition.BackingField];
				if (backingField.Right <= FieldRight.Read)
					continue;
				backingField.SetValue(string.Empty);
			}
		}
		/// <summary>
		/// Lookup is per target type and field definition, so different fields of one link can use
		/// different generators.
		/// </summary>
		private IBackingValueGenerator GetBackingValueGenerator(ObjectType targetObjectType,
			IFieldDefinition fieldDefinition)
		{
			return _backingValueGeneratorRepository.GetBackingValueGenerator(targetObjectType, fieldDefinition);
		}

		/// <summary>
		/// Empty when the link's definition does not resolve; otherwise every field of the
		/// definition that names a backing field.
		/// </summary>
		private IEnumerable<IFieldDefinition> GetFieldDefinitionsWithBackingField(ICoreLink link)
		{
			ICoreInternalLinkDefinition linkDefinition;
			if (!TryGetInternalLinkDefinition(link, out linkDefinition, CoreLinkDefinitionType.All))
				return Enumerable.Empty<IFieldDefinition>();

			return linkDefinition.FieldDefinitions.Where(fieldDefinition => !string.IsNullOrEmpty(fieldDefinition.BackingField));
		}

		#endregion

		#region Link queries

		/// <summary>
		/// A null link gives Empty; a target that cannot be loaded gives a no-access summary for
		/// the target type; otherwise the field's summary definition, if any, overrides the type's
		/// default.
		/// </summary>
		public async Task<SummaryValues> GetSummaryAsync(ICoreLink link, IFieldDefinition fieldDefinition)
		{
			if (link == null)
				return SummaryValues.Empty;

			var coreDataObject = await link.GetTargetCoreDataObjectAsync();
			return coreDataObject != null ? GenerateSummary(coreDataObject, fieldDefinition?.Summary) : _summaryValuesFactory.CreateNoAccess(link.TargetObjectType);
		}

		/// <summary>
		/// A null result from the target object is normalised to Empty.
		/// </summary>
		private SummaryValues GenerateSummary(ICoreDataObject coreDataObject, SummaryDefinition summaryDefinition)
		{
			var summaryValues =
				summaryDefinition == null ? coreDataObject.GenerateSummary() : coreDataObject.GenerateSummary(
					SummaryConfiguration.CreateWithOverride(coreDataObject.ObjectTypeDefinition, summaryDefinition));

			if (summaryValues == null)
				summaryValues = SummaryValues.Empty;

			return summaryValues;
		}

		/// <summary>
		/// New objects return null without asking the server. A user-sensitive target type, with no
		/// uncommitted targets to consider and the link-list endpoint available, is queried through
		/// GetLinks; all other cases go through GetLinkedDataObject. Both paths yield a reference
		/// link or null, and a BackendException also ends in null.
		/// </summary>
		public async Task<ICoreLink> LoadLinkAsync(ObjectType targetObjectType, ICoreLinkDefinition linkDefinition)
		{
			ICoreInternalAttributedLinkDefinition internalAttributedLinkDefinition;

			// avoid server calls for links on non-persistent instances
			if (this.CoreDataObject.IsNew)
				return null;

			// get the right ICoreInternalAttributedLinkDefinition in case the argument does not map to it one to one
			if (!TryGetInternalAttributedLinkDefinition(targetObjectType, linkDefinition,
				out internalAttributedLinkDefinition))
			{
				return null;
			}

			try
			{
				var queryDescription = CreateLinkQueryDescription(internalAttributedLinkDefinition);
				var considerUncommittedTargets = this.CoreDataObject.IsUncommitted;

				// when accessing links on user-sensible object types, use the special backend API to check ACLs
				IObjectTypeDefinition targetObjectTypeWithAcls;
				if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(targetObjectType,
						out targetObjectTypeWithAcls)
					&& targetObjectTypeWithAcls.IsUserSensitive
					&& !considerUncommittedTargets
					&& _serverFeatureSet.LinkListEndpoint.IsAvailable)
				{
					return await LoadLinkViaLinkObjectAsync(internalAttributedLinkDefinition,
						targetObjectType, queryDescription);
				}

				return await LoadLinkViaLinkedDataObjectAsync(internalAttributedLinkDefinition,
					targetObjectType, queryDescription, considerUncommittedTargets);
			}
			catch (BackendException)
			{
				// No link available
				return null;
			}
		}

		/// <summary>
		/// Turns the internal definition back into the backend's query terms, converting direction
		/// with GetLinkDirectionFromDefinitionDirection.
		/// </summary>
		private LinkQueryDescription CreateLinkQueryDescription(ICoreInternalAttributedLinkDefinition linkDefinition)
		{
			var linkDirection = GetLinkDirectionFromDefinitionDirection(linkDefinition.Direction);
			return new LinkQueryDescription
			{
				Attribute = linkDefinition.Attribute,
				Direction = linkDirection,
				SourceRole = linkDefinition.SourceRole,
				TargetRole = linkDefinition.TargetRole,
			};
		}

		/// <summary>
		/// Only the first returned link object is used; further links are ignored.
		/// </summary>
		private async Task<ICoreLink> LoadLinkViaLinkObjectAsync(
			ICoreInternalAttributedLinkDefinition linkDefinition, ObjectType targetObjectType,
			LinkQueryDescription linkQueryDescription)
		{
			var result = await _backend.GetLinks(this.CoreDataObject.ObjectTypeName, this.CoreDataObject.GGUID,
				targetObjectType.Name, linkQueryDescription, null);

			var firstLinkObject = result.FirstOrDefault();
			return firstLinkObject == null
				? null
				: new CoreLinkWithTargetReference(
					_backend, _coreDataObjectFactory, targetObjectType, firstLinkObject.Target.Guid, linkDefinition);
		}

		/// <summary>
		/// Requests only the Gguid field, since the resulting link keeps just the target's type and
		/// GUID.
		/// </summary>
		private async Task<ICoreLink> LoadLinkViaLinkedDataObjectAsync(
			ICoreInternalAttributedLinkDefinition linkDefinition, ObjectType targetObjectType,
			LinkQueryDescription linkQueryDescription, bool considerUncommittedTargets)
		{
			var linkedCoreDataObject = await _backend.GetLinkedDataObject(
				this.CoreDataObject.ObjectTypeName,
				this.CoreDataObject.GGUID, targetObjectType.Name,
				linkQueryDescription, considerUncommittedTargets, new[] {FieldNames.Gguid});

			return linkedCoreDataObject == null
				? null
				: new CoreLinkWithTargetReference(
					_backend, _coreDataObjectFactory, targetObjectType,
					linkedCoreDataObject.GGUID, linkDefinition);
		}

		#endregion

		/// <summary>
		/// Pending links are handed to the saving object before the base save runs.
		/// </summary>
		protected override async Task OnBeforeSaveAsync()
		{
			await CommitLinksAsync();

			await base.OnBeforeSaveAsync();
		}
	    
		#region Editable copy creation

		/// <summary>
		/// Hook registration must precede the copy's save, because its handler reports changes to
		/// the hook only while committing.
		/// </summary>
		protected override Task OnBeforeSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
		{
			RegisterToEditingObjectLinkChanges(editingCoreDataObject);

			return base.OnBeforeSaveEditableCopyAsync(editingCoreDataObject);
		}

		/// <summary>
		/// Changes captured during the copy's save are replayed first, then the hook is detached
		/// and the captured state cleared.
		/// </summary>
		protected override Task OnAfterSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
		{
			NotifyEditingObjectLinkChanges();
			UnregisterFromEditingObjectLinkChanges();

			return base.OnAfterSaveEditableCopyAsync(editingCoreDataObject);
		}

		/// <summary>
		/// Unregisters first, so this handler is attached to at most one editing handler at a time.
		/// If the copy has no InternalLinks, no hook is registered and nothing is captured.
		/// </summary>
		private void RegisterToEditingObjectLinkChanges(ICoreDataObject editingCoreDataObject)
		{
			UnregisterFromEditingObjectLinkChanges();

			_editingObjectLinkHandler = editingCoreDataObject.InternalLinks;
			_editingObjectLinkHandlerHook = new EditingObjectLinkHandlerHook(
				linkChanges => _editingObjectLinkChanges = linkChanges);
			_editingObjectLinkHandler?.RegisterHook(_editingObjectLinkHandlerHook);
		}

		/// <summary>
		/// Unregisters only when both handler and hook are known, then clears all three fields in
		/// every case.
		/// </summary>
		private void UnregisterFromEditingObjectLinkChanges()
		{
			if (_editingObjectLinkHandler != null && _editingObjectLinkHandlerHook != null)
				_editingObjectLinkHandler.UnregisterHook(_editingObjectLinkHandlerHook);
			_editingObjectLinkHandler = null;
			_editingObjectLinkChanges = null;
			_editingObjectLinkHandlerHook = null;
		}

		/// <summary>
		/// The captured set is read and cleared before replay, so a repeated call does nothing.
		/// Nothing is raised when no changes were captured. Removals are replayed before additions,
		/// all inside one BatchChange on the data object.
		/// </summary>
		private void NotifyEditingObjectLinkChanges()
		{
			var editingObjectLinkChanges = _editingObjectLinkChanges;
			_editingObjectLinkChanges = null;
			if (editingObjectLinkChanges == null || !editingObjectLinkChanges.Any)
				return;

			this.CoreDataObject.BatchChange(() =>
			{
				foreach (var link in editingObjectLinkChanges.Removed)
				{
					RaiseLinkChangedEventFromBatch(link, CoreLinkChange.Removed);
				}
				foreach (var link in editingObjectLinkChanges.Added)
				{
					RaiseLinkChangedEventFromBatch(link, CoreLinkChange.Added);
				}
			});
		}

		/// <summary>
		/// Raised with forceLinkChangeInBatch false; any batching comes from the surrounding
		/// BatchChange.
		/// </summary>
		private void RaiseLinkChangedEventFromBatch(ICoreLink link, CoreLinkChange change)
		{
			this.CoreDataObject.RaiseChangeEvent(this, new CoreLinkChangedEventArgs(this.CoreDataObject, link, change, false));
		}

		#endregion
	}
}
