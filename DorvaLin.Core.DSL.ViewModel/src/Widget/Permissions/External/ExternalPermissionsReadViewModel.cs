using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Owner;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External
{
    /// <summary>
    /// The read <see cref="ExternalPermissionsViewModelBase"/>.
    /// </summary>
    public class ExternalPermissionsReadViewModel : ExternalPermissionsViewModelBase
    {
        /// <summary>
        /// The item view models.
        /// </summary>
        public IReadOnlyList<ExternalPermissionItemViewModel> Items
        {
            get => _items;
            set
            {
                _items = value;

                OnPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Back-field for <see cref="Items"/>.
        /// </summary>
        private IReadOnlyList<ExternalPermissionItemViewModel> _items = System.Array.Empty<ExternalPermissionItemViewModel>();

        /// <summary>
        /// Optional set of <see cref="CoreExternalPermissionOwnerType"/>s that controls which external permissions get shown.
        /// </summary>
        private readonly HashSet<CoreExternalPermissionOwnerType> _typesToDisplay;

        /// <summary>
        /// For making the view model invisible if empty.
        /// </summary>
        private IConditionToken _visibilityConditionToken;

        /// <summary>
        /// Initializes.
        /// </summary>
        /// <param name="typesToDisplay">
        /// For <see langword="null"/> all entries get displayed, otherwise only that ones
        /// having a <see cref="ICoreExternalPermissionEntry.OwnerType"/> that is included in this set.
        /// </param>
        public ExternalPermissionsReadViewModel(IEnumerable<CoreExternalPermissionOwnerType> typesToDisplay = null)
        {
            // Null means no filter. A given sequence is copied into a set, so duplicates are
            // harmless and later changes to the caller's sequence have no effect.
            _typesToDisplay = typesToDisplay == null
                                  ? null
                                  : new HashSet<CoreExternalPermissionOwnerType>(typesToDisplay);
        }

        /// <summary>
        /// Overrides <see cref="ExternalPermissionsViewModelBase.Initialize"/> to add a visibility condition.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The widget is visible only while it has items. The token is kept so UpdateContent
            // can reevaluate the condition when the items change.
            _visibilityConditionToken = AddVisibilityCondition(() => _items.Count > 0);
        }

        /// <summary>
        /// Updates the content.
        /// </summary>
        /// <param name="allEntries">Map of all permission entries.</param>
        protected override void UpdateContent(IReadOnlyCollection<ICoreExternalPermissionEntry> allEntries)
        {
            // Entries pass when no type filter exists or their owner type is in the set. The
            // result is ordered with the item comparer.
            Items = (from entry in allEntries
                     where _typesToDisplay?.Contains(entry.OwnerType) ?? true
                     select new ExternalPermissionItemViewModel(entry))
                    .OrderBy(item => item, PermissionItemViewModelComparer.Default)
                    .ToList();

            // The token is null until Initialize runs, so updates made before that skip
            // reevaluation.
            _visibilityConditionToken?.Reevaluate();
        }
    }
}
