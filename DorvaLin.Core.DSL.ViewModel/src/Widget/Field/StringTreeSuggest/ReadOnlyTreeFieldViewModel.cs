/*
 * Parses a comma-separated string of pipe-separated paths into a flat, depth-first list of
 * read-only tree rows. Items is rebuilt from Value on every read, and OnValueChanged raises a
 * change notification for Items so bindings read it again. Building first groups nodes in a
 * dictionary keyed by their parent's joined path, then walks that dictionary from the root key so
 * each parent comes before its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest
{
    public class ReadOnlyTreeFieldViewModel : FieldViewModel<string>
    {
        /// <summary>
        /// Not cached: each get parses Value again and returns new item instances.
        /// </summary>
        public IReadOnlyList<ReadOnlyTreeItemViewModel> Items => CreateItems();

        public ReadOnlyTreeFieldViewModel(IMainThreadDispatcher mainThreadDispatcher, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageProviders imageProviders, IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
        }

        protected override bool IsEmptyValue(string value)
        {
            // Null or an empty string counts as empty, on top of the base check.
            return base.IsEmptyValue(value) || string.IsNullOrEmpty(value);
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();

            OnPropertyChanged(nameof(Items));
        }

        private IReadOnlyList<ReadOnlyTreeItemViewModel> CreateItems()
        {
            if (Value == null) return Array.Empty<ReadOnlyTreeItemViewModel>();

            // Example: "A|B, A|C" gives [["A","B"],["A","C"]]; segments are trimmed, so " A " and
            // "A" name the same node.
            var paths = Value.Split(',').Select(path => path.Split('|').Select(node => node.Trim()).ToArray()).ToArray();

            // Key is the parent's path ("" for roots); the value holds that parent's children in
            // first-seen order.
            var items = new Dictionary<string, List<ReadOnlyTreeItemViewModel>>();
            foreach (var path in paths)
            {
                var parentPath = "";
                for (var level = 0; level < path.Length; ++level)
                {
                    if (!items.TryGetValue(parentPath, out var pathItems))
                    {
                        pathItems = new List<ReadOnlyTreeItemViewModel>();
                        items[parentPath] = pathItems;
                    }

                    // Joins the trimmed segments up to this level with " | ", e.g. "A | B"; this
                    // node's children are later stored under exactly this key.
                    var currentItemPath = string.Join(" | ", path, 0, level + 1);

                    var alreadyContains = pathItems.Any(child => child.Caption == path[level]);
                    // Duplicate captions under one parent are skipped, so the example yields a
                    // single A with children B and C; empty segments add no item but still extend
                    // parentPath.
                    if (!alreadyContains && !string.IsNullOrEmpty(path[level]))
                    {
                        pathItems.Add(new ReadOnlyTreeItemViewModel(path[level], currentItemPath, level));
                    }

                    parentPath = currentItemPath;
                }
            }

            return CreateTreeItemsRecursivelyForPath(string.Empty).ToArray();


            // Pre-order walk: each item is followed by its whole subtree, giving A, A | B, A | C
            // for the example.
            IEnumerable<ReadOnlyTreeItemViewModel> CreateTreeItemsRecursivelyForPath(string path)
            {
                if (!items.TryGetValue(path, out var pathItems)) yield break;

                foreach (var treeItem in pathItems)
                {
                    yield return treeItem;

                    foreach (var childItem in CreateTreeItemsRecursivelyForPath(treeItem.Path)) yield return childItem;
                }
            }
        }

        public sealed class ReadOnlyTreeItemViewModel : Framework.Common.Binding.BaseViewModel
        {
            public string Caption { get; }

            public string Path { get; }

            public int Level { get; }

            public ReadOnlyTreeItemViewModel(string caption, string path, int level)
            {
                Caption = caption;
                Path = path;
                Level = level;
            }
        }
    }
}
