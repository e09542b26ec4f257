/*
 * Shows external permission entries as a sorted list and hides the widget while that list is
 * empty. The base class calls UpdateContent with the data object's entries when the context is
 * applied and on each change event. UpdateContent filters by owner type and drops blocked entries
 * owned by someone other than the session owner. It then wraps and sorts the remaining entries,
 * publishes them through Items, and re-evaluates the visibility condition registered in
 * Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Lists
{
    /// <summary>
    /// A widget, that shows a list of all permitted <see cref="ICoreExternalPermissionEntry"/>s.
    /// </summary>
    public class ExternalPermissionListReadViewModel : ExternalPermissionListViewModelBase
    {
        private readonly ISession                                   _session;
        /// <summary>
        /// Null means there is no owner-type filter and every type is shown.
        /// </summary>
        private readonly HashSet<CoreExternalPermissionOwnerType> _typesToDisplay;

        /// <summary>
        /// Stays null until Initialize runs; UpdateContent uses a null-conditional call, so an
        /// update before that only skips re-evaluation.
        /// </summary>
        private IConditionToken _visibilityConditionToken;

        /// <summary>
        /// Starts empty rather than null, so the visibility check can read Count before the first
        /// update.
        /// </summary>
        private IReadOnlyList<ExternalPermissionListItemViewModel> _items = Array.Empty<ExternalPermissionListItemViewModel>();

        public IReadOnlyList<ExternalPermissionListItemViewModel> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalPermissionListReadViewModel"/> class.
        /// </summary>
        public ExternalPermissionListReadViewModel(
            ISession                                    session,
            IEnumerable<CoreExternalPermissionOwnerType> typesToDisplay = null)
        {
            _session      = session;
            // Copying into a HashSet collapses duplicate types and gives quick lookups; a null
            // argument stays null to mean all types.
            _typesToDisplay = typesToDisplay == null ? null : new HashSet<CoreExternalPermissionOwnerType>(typesToDisplay);
        }

        public override void Initialize()
        {
            base.Initialize();

            // The widget is visible only while at least one item passed the filters.
            _visibilityConditionToken = AddVisibilityCondition(() => _items.Count > 0);
        }

        protected override void UpdateContent(IReadOnlyCollection<ICoreExternalPermissionEntry> allEntries)
        {
            // With typesToDisplay {Resource}, a User entry is dropped; with null, the ?? true
            // keeps every entry.
            Items = allEntries
                    .Where(entry => _typesToDisplay?.Contains(entry.OwnerType) ?? true)
                    .Where(entry => !IsHiddenEntry(entry))
                    .Select(entry => new ExternalPermissionListItemViewModel(entry))
                    .OrderBy(item => item, PermissionItemViewModelComparer.Default)
                    .ToList();

            // Must follow the Items assignment, because the condition reads _items.Count.
            _visibilityConditionToken?.Reevaluate();
        }

        /// <summary>
        /// A blocked entry stays visible only to its own owner: it is hidden when its OwnerGuid
        /// differs from the session owner's Guid.
        /// </summary>
        private bool IsHiddenEntry(ICoreExternalPermissionEntry entry) =>
            entry.InvitationStatus == CorePermissionInvitationStatus.Blocked &&
            entry.OwnerGuid        != _session.Owner.Guid;
    }
}
