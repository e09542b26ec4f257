/*
 * Represents one team in a selector list. The item can always be selected, never navigates
 * forward, and carries an optional team color entry. The displayed color is not stored but is
 * recomputed from that entry on every read, so setting the entry raises change notifications for
 * both the entry and the derived color.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Coloring;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    public class TeamSelectorItemViewModel : PermissionSelectorItemViewModel
    {
        private TeamColorEntry? _teamColorEntry;

        public override bool Selectable
        {
            get { return true; }
        }

        public override bool NavigatesForward
        {
            get { return false; }
        }

        /// <summary>
        /// Computed color value
        /// If <see cref="TeamColorEntry"/> is set, this color will be computed accordingly
        /// </summary>
        public Color? TeamColor
        {
            get { return GetTeamColor(); }
        }

        /// <summary>
        /// Team color assignment entry
        /// </summary>
        public TeamColorEntry? TeamColorEntry
        {
            get { return _teamColorEntry; }
            set
            {
                _teamColorEntry = value;
                OnPropertyChanged(nameof(TeamColorEntry));
                OnPropertyChanged(nameof(TeamColor));
            }
        }

        public TeamSelectorItemViewModel(IPermissionObject permissionObject, bool prefixDisplayNameWithDomain, IImageProviders imageProviders)
            : base(permissionObject, prefixDisplayNameWithDomain, imageProviders)
        {
        }

        private Color? GetTeamColor()
        {
            // With no entry the color is null; otherwise the entry's value is looked up through
            // CalendarColorRepository, so clearing the entry also clears the color.
            return _teamColorEntry.HasValue == false ? null : (Color?) CalendarColorRepository.GetTeamSelectorColor(_teamColorEntry.Value);
        }
    }
}
