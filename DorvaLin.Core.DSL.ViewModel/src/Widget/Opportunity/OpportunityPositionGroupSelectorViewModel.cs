/*
 * Lets the user move an opportunity position into another position group, or back to the root,
 * through a single-select popup. ApplyContext takes the position data object from the context and
 * subscribes to its group-guid field. It then flattens the position tree into an ordered list of
 * groups with their levels. On the main thread it sets the current group and re-evaluates the
 * enabled condition registered in Initialize, so Initialize must run before ApplyContext. Picking
 * a group or the extra button writes the field, and the field's ValueChanged handler then
 * refreshes Value. OnUnload removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition.Opportunity;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Widget;
using static LorleRix.DomainEntity.FieldNames.OpportunityPosition;
using static LorleRix.DomainEntity.ObjectTypeNames;
using DomainEntity = LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Opportunity
{
    public class OpportunityPositionGroupSelectorViewModel : WidgetViewModel<IOpportunityPositionGroupSelectorDefinition>
    {
        /// <summary>
        /// Immutable popup entry holding the group's guid, its display name and its depth in the
        /// position tree, where 0 means a root item.
        /// </summary>
        internal class OpportunityPositionGroup
        {
            public DomainEntity.GUID Guid { get; }

            public string Name { get; }

            public int Level { get; }

            public OpportunityPositionGroup(DomainEntity.GUID guid, string name, int level)
            {
                Guid = guid;
                Name = name;
                Level = level;
            }
        }

        private readonly IOpportunityPositionHelper _opportunityPositionHelper;
        private readonly ISelectorPopupBuilderFactory _selectorPopupBuilderFactory;
        private IConditionToken _enabledConditionToken;
        /// <summary>
        /// Holds groups in depth-first tree order. It starts empty so GroupSelectable is false
        /// until ApplyContext has loaded groups.
        /// </summary>
        private IReadOnlyList<OpportunityPositionGroup> _groups = Array.Empty<OpportunityPositionGroup>();
        private ICoreDataObject _positionCoreDataObject;
        private ICoreField _positionGroupCoreField;

        private OpportunityPositionGroup _currentGroup;
        /// <summary>
        /// Setting this raises PropertyChanged for Value, because Value is derived from it. Only
        /// loading and the field's change handler set it.
        /// </summary>
        private OpportunityPositionGroup CurrentGroup
        {
            get => _currentGroup;
            set
            {
                _currentGroup = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Empty when there is no current group, for example when the field's guid matches none of
        /// the collected groups.
        /// </summary>
        public string Value => CurrentGroup?.Name ?? string.Empty;

        private bool GroupSelectable => _groups.Any();

        /// <summary>
        /// Creates a new command on each read.
        /// </summary>
        public IAsyncCommand ShowSelectorCommand => new AsyncCommand(OpenGroupSelectionAsync);

        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        public OpportunityPositionGroupSelectorViewModel(
            IOpportunityPositionHelper opportunityPositionHelper,
            IMainThreadDispatcher mainThreadDispatcher,
            ISelectorPopupBuilderFactory selectorPopupBuilderFactory)
        {
            _opportunityPositionHelper = opportunityPositionHelper;
            _mainThreadDispatcher = mainThreadDispatcher;
            _selectorPopupBuilderFactory = selectorPopupBuilderFactory;
        }

        public override void Initialize()
        {
            base.Initialize();

            // The widget is enabled only while at least one group exists. The token is kept so the
            // condition can be re-evaluated once groups are loaded.
            _enabledConditionToken = EnabledAggregator.AddConditionFunc(() => GroupSelectable);
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // Acts only when the primary context item's data object is a dependent object of the
            // opportunity position type; otherwise nothing is bound or loaded.
            if (context.TryGetPrimary(out IContextItemWithDataObject itemWithDataObject) &&
                itemWithDataObject.DataObject is IDependentCoreDataObject dependentCoreDataObject &&
                dependentCoreDataObject.ObjectType.Name == OpportunityPosition)
            {
                _positionCoreDataObject = dependentCoreDataObject;

                _positionGroupCoreField = dependentCoreDataObject[GroupGuid];
                _positionGroupCoreField.ValueChanged += OnPositionGroupChanged;

                // Sibling positions are found through the parent's dependent-object collection of
                // the same object type. Without that collection, no groups are loaded.
                if (dependentCoreDataObject.Parent.DependentObjects.TryGetDependentObjectCollection(
                    dependentCoreDataObject.ObjectType,
                    out var positionDependentObjects))
                {
                    (IReadOnlyList<OpportunityPositionGroup> groups, OpportunityPositionGroup currentGroup) =
                        await CollectGroupsAsync(positionDependentObjects);

                    // _groups is assigned right after the await, while CurrentGroup, which raises
                    // PropertyChanged, and the enabled state are applied through the main-thread
                    // dispatcher.
                    _groups = groups;

                    void ApplyLoadedGroups()
                    {
                        CurrentGroup = currentGroup;
                        _enabledConditionToken.Reevaluate();
                    }

                    _mainThreadDispatcher.Invoke(ApplyLoadedGroups);
                }
            }
        }

        /// <summary>
        /// Returns the groups in display order, together with the group whose guid equals the
        /// field's current value, or null if none matches.
        /// </summary>
        private async Task<(IReadOnlyList<OpportunityPositionGroup> groups, OpportunityPositionGroup currentGroup)>
            CollectGroupsAsync(ICoreDependentObjects dependentObjects)
        {
            var groups = new List<OpportunityPositionGroup>();
            var currentGroupGuid = GetCurrentGroupGuid();
            OpportunityPositionGroup currentGroup = null;

            // The tree is disposed once the walk finishes, so only plain guids, names and levels
            // leave this block.
            using (var tree = await _opportunityPositionHelper.CreatePositionTreeAsync(dependentObjects))
            {
                // Non-group items are skipped with their whole subtree, as are groups without a
                // GGUID and the edited position itself, so it is never offered as its own group
                // and none of its descendants appear. Example: root group A holding group B yields
                // A at level 0, then B at level 1.
                void CollectGroups(
                    IReadOnlyList<IPositionTreeItem> treeItems,
                    int level)
                {
                    foreach (var treeItem in treeItems)
                    {
                        if (!treeItem.IsGroup)
                        {
                            continue;
                        }

                        var treeItemGroupGuid = treeItem.DependentCoreDataObject.GGUID;
                        if (treeItemGroupGuid == null)
                        {
                            continue;
                        }

                        if (_positionCoreDataObject.IsEquivalentTo(treeItem.DependentCoreDataObject))
                        {
                            continue;
                        }

                        var name = treeItem.DependentCoreDataObject[ProductName].GetValue<string>();

                        var group = new OpportunityPositionGroup(treeItemGroupGuid, name, level);
                        groups.Add(group);
                        // The group whose guid equals the field's value becomes preselected. If
                        // guids repeat, the last match wins.
                        if (treeItemGroupGuid == currentGroupGuid)
                        {
                            currentGroup = group;
                        }

                        CollectGroups(treeItem.Children, level + 1);
                    }
                }

                CollectGroups(tree.RootItems, 0);
            }

            return (groups, currentGroup);
        }

        private async Task OpenGroupSelectionAsync()
        {
            // Returns without showing a popup when no groups were loaded.
            if (!GroupSelectable)
            {
                return;
            }

            // The extra button, labelled with the remove text, leads to MoveToRootGroup. Any other
            // result, such as cancel, changes nothing.
            var popupBuilder = _selectorPopupBuilderFactory.CreateSingleSelect<OpportunityPositionGroup>()
                .WithCancelButton(null)
                .WithButton(Base.Resource.Strings.Strings.DialogRemoveButtonText);

            foreach (var group in _groups)
            {
                popupBuilder.WithItem(
                    group.Name,
                    group,
                    group == CurrentGroup,
                    configurator =>
                    {
                        // Root-level groups get no decoration; deeper groups get an indent
                        // renderer sized by their level.
                        if (group.Level > 0)
                        {
                            configurator.SetLeftDecoration(new RendererFactory(() => new OpportunityPositionGroupIndentRenderer(group.Level)));
                        }
                    });
            }

            var result = await popupBuilder.Build().ShowAsync();

            // A Selected result with a null value changes nothing.
            if (result.Type == SelectorPopupResultType.Selected && result.Value != null)
            {
                MoveToGroup(result.Value);
            }
            else if (result.Type == SelectorPopupResultType.ButtonSelected)
            {
                MoveToRootGroup();
            }
        }

        private void MoveToGroup(OpportunityPositionGroup group)
        {
            ApplyGroup(group.Guid);
        }

        private void MoveToRootGroup()
        {
            ApplyGroup(null);
        }

        /// <summary>
        /// Writes the field only when the guid differs, so reselecting the current group, or
        /// choosing root while already at root, causes no value change. A null guid means root.
        /// Does nothing if no field was bound.
        /// </summary>
        private void ApplyGroup(DomainEntity.GUID groupGuid)
        {
            if (GetCurrentGroupGuid() == groupGuid)
            {
                return;
            }

            _positionGroupCoreField?.SetValue(groupGuid);
        }

        private DomainEntity.GUID GetCurrentGroupGuid()
        {
            return _positionGroupCoreField?.GetValue<DomainEntity.GUID>();
        }

        private void OnPositionGroupChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            var groupGuid = GetCurrentGroupGuid();
            // Looks up the new guid in the loaded groups; a guid not among them leaves Value
            // empty.
            CurrentGroup = _groups.FirstOrDefault(group => group.Guid == groupGuid);
        }

        public override void OnUnload()
        {
            // The field is null when ApplyContext never bound one, so there is nothing to detach.
            if (_positionGroupCoreField != null)
            {
                _positionGroupCoreField.ValueChanged -= OnPositionGroupChanged;
            }

            base.OnUnload();
        }

        /// <summary>
        /// Draws one coloured column per nesting level to the left of a popup item.
        /// </summary>
        private class OpportunityPositionGroupIndentRenderer : ViewRendererBase
        {
            private readonly int _level;

            /// <summary>
            /// There is one brush per level. Levels beyond the seventh get no colour from Draw, yet
            /// Measure still reserves their width.
            /// </summary>
            private static readonly CrossBrush[] Brushes = new[]
            {
                CrossBrush.CreateSolid(Base.Resource.Colors.OpportunityPositionLevel1),
                CrossBrush.CreateSolid(Base.Resource.Colors.OpportunityPositionLevel2),
                CrossBrush.CreateSolid(Base.Resource.Colors.OpportunityPositionLevel3),
                CrossBrush.CreateSolid(Base.Resource.Colors.OpportunityPositionLevel4),
                CrossBrush.CreateSolid(Base.Resource.Colors.OpportunityPositionLevel5),
                CrossBrush.CreateSolid(Base.Resource.Colors.OpportunityPositionLevel6),
                CrossBrush.CreateSolid(Base.Resource.Colors.OpportunityPositionLevel7),
            };

            public override Base.Resource.Color BackgroundColor => Base.Resource.Color.Transparent;

            public OpportunityPositionGroupIndentRenderer(int level)
            {
                _level = level;
            }

            public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
            {
                // Width grows linearly with level, e.g. level 3 takes three indent widths; height
                // is the selector item height.
                return new CrossSize(_level * Base.Resource.Dimensions.OpportunityPositionIndentWidth, Base.Resource.Dimensions.SelectorListItemHeight);
            }

            public override void Draw(ICrossCanvas canvas)
            {
                // Each column is one unit shorter than the larger of the item height and the
                // canvas height.
                var indentSize = new CrossSize(
                    Base.Resource.Dimensions.OpportunityPositionIndentWidth,
                    Math.Max(Base.Resource.Dimensions.SelectorListItemHeight, canvas.Size.Height) - 1);

                // Column i starts at i indent widths and uses brush i, so level 2 fills columns 0
                // and 1 with the first two colours.
                for (int i = 0; i < Math.Min(_level, Brushes.Length); i++)
                {
                    var offset = new CrossPoint(i * Base.Resource.Dimensions.OpportunityPositionIndentWidth, 0);
                    canvas.DrawRectangle(new CrossRect(offset, indentSize), CrossPen.Clear, Brushes[i]);
                }
            }
        }
    }
}
