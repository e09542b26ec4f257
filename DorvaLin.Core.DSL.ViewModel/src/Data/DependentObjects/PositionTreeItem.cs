/*
 * Base node of a tree of dependent data objects, holding child nodes, a depth level, group
 * information supplied by subclasses, and an IsOptional flag read from a field the subclass
 * supplies. The IsOptionalChanged event subscribes to that field's ValueChanged only while it has
 * handlers, and re-raises each change with this item as sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public abstract class PositionTreeItem : IPositionTreeItem
    {
        private readonly List<PositionTreeItem> _children = new List<PositionTreeItem>();

        protected PositionTreeItem(IDependentCoreDataObject dependentCoreDataObject)
        {
            DependentCoreDataObject = dependentCoreDataObject;
        }

        public IDependentCoreDataObject DependentCoreDataObject { get; }

        public int Level { get; private set; }

        public abstract bool IsGroup { get; }

        public abstract LorleRix.DomainEntity.GUID GroupGuid { get; }

        public IReadOnlyList<IPositionTreeItem> Children => _children;

        public bool IsOptional => IsOptionalField.GetValue<bool>();

        protected abstract ICoreField IsOptionalField { get; }

        public event EventHandler IsOptionalChanged
        {
            add
            {
                // The field subscription is made only for the first handler, so the field holds a
                // single link to this item however many handlers are attached.
                if (_isOptionalChanged == null || !_isOptionalChanged.GetInvocationList().Any())
                {
                    IsOptionalField.ValueChanged += OnIsOptionalChanged;
                }

                _isOptionalChanged += value;
            }
            remove
            {
                _isOptionalChanged -= value;
                // Once the last handler is removed, the field subscription is dropped, so the
                // field no longer references this item through the event.
                if (_isOptionalChanged == null || !_isOptionalChanged.GetInvocationList().Any())
                {
                    IsOptionalField.ValueChanged -= OnIsOptionalChanged;
                }
            }
        }

        private EventHandler _isOptionalChanged;

        private void OnIsOptionalChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            _isOptionalChanged?.Invoke(this, EventArgs.Empty);
        }

        public void AddChild(PositionTreeItem child)
        {
            _children.Add(child);
        }

        /// <summary>
        /// AddChild does not set a child's level, so SetLevel must run after the tree is built; for
        /// example, SetLevel(0) on a root gives its children level 1 and their children level 2.
        /// </summary>
        public void SetLevel(int level)
        {
            Level = level;
            foreach (var child in _children)
            {
                child.SetLevel(level + 1);
            }
        }
    }
}
