/*
 * Abstract base for parents-list rows. It wraps a ParentsHierarchyItem as the list item's object
 * and exposes that item's parent definition. It also holds per-row display state: icon, indent
 * width and a mandatory flag that notifies bindings. Subclasses supply the caption and may set
 * removability and a remove command.
 */
using System;
using System.Linq;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Item
{
    public abstract class ParentsListItemViewModel : ListItemViewModel<ParentsHierarchyItem>
    {
        #region HierarchyItem

        public ParentsHierarchyItem HierarchyItem => this.Object;

        public override string Description { get; } = string.Empty;

        public ICoreHierarchicalParentDefinition ParentDefinition => HierarchyItem.ParentDefinition;

        #endregion

        #region State

        public override bool Selectable => true;

        public bool IsEnabled { get; } = true;

        public int IndentWidth { get; }

        private bool _mandatory;

        public bool Mandatory
        {
            get => _mandatory;
            set
            {
                _mandatory = value;
                // The notification is raised on every assignment, even when the value is
                // unchanged.
                OnPropertyChanged(nameof(Mandatory));
            }
        }

        #endregion

        #region Action

        public bool IsRemovable { get; protected set; }

        public IAsyncCommand RemoveCommand { get; protected set; }

        #endregion

        #region Construction

        protected ParentsListItemViewModel(ParentsHierarchyItem hierarchyItem, ICrossImage icon, int indentLevel) : base(hierarchyItem)
        {
            Icon = icon;
            // The indent level is capped at 2 before scaling, so deeper rows line up with level 2.
            // For example, level 1 gives one ParentsIndentWidth, while level 5 gives 2 ×
            // ParentsIndentWidth, the same as level 2.
            IndentWidth = (int) (Math.Min(2, indentLevel) * Dimensions.ParentsIndentWidth);
        }

        #endregion
    }
}
