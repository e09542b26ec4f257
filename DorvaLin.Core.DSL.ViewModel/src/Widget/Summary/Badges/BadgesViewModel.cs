/*
 * Collects badge view models for a summary and raises a change for its Badges property whenever
 * any badge changes or toggles visibility, so a binding to Badges receives the current list again.
 * ApplyContext subscribes to each badge's events. OnUnload removes those handlers, unloads the
 * badges and empties the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges
{
    public class BadgesViewModel : ChildOwnerWidgetViewModel<Model.Widget.Definition.IBaseWidgetDefinition>
    {
        private readonly List<IBadgeViewModel> _badgeViewModels = new List<IBadgeViewModel>();

        /// <summary>
        /// The filter runs on each read, so it reflects current visibility and is empty after
        /// OnUnload clears the list.
        /// </summary>
        public IEnumerable<IBadgeViewModel> Badges => _badgeViewModels.Where(badge => badge.Visibility);

        public override IEnumerable<WidgetViewModel> Children => _badgeViewModels.OfType<WidgetViewModel>();

        public BadgesViewModel(IEnumerable<IBadgeViewModel> badgeViewModels)
        {
            _badgeViewModels.AddRange(badgeViewModels);
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            foreach (var badge in _badgeViewModels)
            {
                badge.VisibilityChanged += OnBadgeVisibilityChanged;
                badge.Changed += OnBadgeChanged;
            }
            // When no badge is visible at this point, the first notification is skipped; later
            // badge events still raise one.
            if (Badges.Any())
            {
                UpdateBadges();
            }
        }

        private void OnBadgeVisibilityChanged(object sender, VisibilityChangedArgs eventArgs)
        {
            UpdateBadges();
        }

        private void OnBadgeChanged(object sender, System.EventArgs eventArgs)
        {
            UpdateBadges();
        }

        private void UpdateBadges()
        {
            // Every change notifies the whole property, so listeners reread the full visible list,
            // not one badge.
            OnPropertyChanged(nameof(Badges));
        }

        public override void OnUnload()
        {
            foreach (var badge in _badgeViewModels)
            {
                badge.VisibilityChanged -= OnBadgeVisibilityChanged;
                badge.Changed -= OnBadgeChanged;
                badge.OnUnload();
            }
            _badgeViewModels.Clear();
            base.OnUnload();
        }
    }
}
