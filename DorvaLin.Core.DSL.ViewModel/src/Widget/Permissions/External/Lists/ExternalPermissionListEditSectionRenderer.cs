/*
 * Draws a section's permission entries as one group of chips, bound to
 * ExternalPermissionListEditSectionViewModel. CreateBindings wires the view model's Items,
 * EditCommand and RemoveItemCommand to the renderer's Items, TapCommand and ChipRemovedCommand.
 * Each assignment to Items rebuilds the chips and then invalidates the size, so layout is
 * recomputed for the new chip set. Colors and dimensions come from shared resources. Group spacing
 * is zero because UpdateItems appends at most one group per rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Rendering.Renderers;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Lists
{
    public class ExternalPermissionListEditSectionRenderer : ChipsRenderer, IBindableRenderer
    {
        private IReadOnlyList<ExternalPermissionListEditSectionItemViewModel> _items;

        public override Color BackgroundColor => Colors.ExternalPermissionListSectionBackground;

        protected override Color ChipHoverOverlayColor => Color.Transparent;
        protected override double ChipHeight => Dimensions.ExternalPermissionListSectionItemHeight;
        protected override double ChipIconSize => Dimensions.ExternalPermissionListSectionItemIconSize;
        protected override double ChipHorizontalPadding => Dimensions.ExternalPermissionListSectionItemHorizontalPadding;
        protected override double ChipSpacing => Dimensions.ExternalPermissionListSectionItemSpacing;
        protected override double ChipGroupSpacing => 0;
        protected override double ChipRemoveButtonWidth => Dimensions.ExternalPermissionListSectionItemRemoveButtonWidth;
        protected override double ChipRemoveButtonIconSize => Dimensions.ExternalPermissionListSectionItemRemoveButtonIconSize;

        public IReadOnlyList<ExternalPermissionListEditSectionItemViewModel> Items
        {
            get => _items;
            set
            {
                _items = value;

                // Chips are rebuilt before InvalidateSize so the size pass sees the new chips.
                UpdateItems();
                InvalidateSize();
            }
        }

        public void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            var bindingSet = bindingFactory.CreateBindingSet<ExternalPermissionListEditSectionRenderer, ExternalPermissionListEditSectionViewModel>();

            bindingSet.Bind(renderer => renderer.Items, viewModel => viewModel.Items);
            bindingSet.Bind<ICommand>(renderer => renderer.TapCommand, viewModel => viewModel.EditCommand);
            bindingSet.Bind<ICommand>(renderer => renderer.ChipRemovedCommand, viewModel => viewModel.RemoveItemCommand);

            bindingSet.Apply();
        }

        private void UpdateItems()
        {
            ResetChipGroups();

            // A null or empty list leaves no chip group at all, rather than an empty group.
            if (_items == null || !_items.Any())
            {
                return;
            }

            var chipGroup = AppendNewChipGroup();
            foreach (var item in _items)
            {
                // Internal owners get the internal colors and the item's icon, while other entries
                // get the email colors and no icon. In both branches the final argument is the
                // inverse of Removable.
                if (item.IsInternalOwner)
                {
                    chipGroup.Add(item, Colors.ExternalPermissionListSectionInternalItemBackground, item.Title, Colors.ExternalPermissionListSectionInternalItemText, null, 0, item.Icon, null, false, !item.Removable);
                }
                else
                {
                    chipGroup.Add(item, Colors.ExternalPermissionListSectionEmailItemBackground, item.Title, Colors.ExternalPermissionListSectionEmailItemText, null, 0, null, null, false, !item.Removable);
                }
            }
        }
    }
}
