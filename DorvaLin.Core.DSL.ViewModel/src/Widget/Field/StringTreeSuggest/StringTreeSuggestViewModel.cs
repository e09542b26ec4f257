/*
 * Builds a tree of string suggestions from the field definition and shows it as a flat list the
 * user can open, close and select from. A script can set which items are kept and the order they
 * appear in. The constructor builds the tree first and then the flat Items list. ApplyContext
 * turns the current field value into a selection. The item commands change selection, which
 * spreads to parents and children, and open or close branches. Accept joins the deepest selected
 * values, checks them against the length limit, writes the field and closes the owning form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Util;
using LorleRix.DomainEntity.Schema;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest
{
	public sealed class StringTreeSuggestViewModel : WidgetViewModel
	{
		private readonly IMainThreadDispatcher _mainThreadDispatcher;
		private readonly IWindowManager _windowManager;
		private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
		private readonly IFormViewModel _formViewModel;
		private readonly IFieldDefinition _fieldDefinition;
		/// <summary>
		/// Read once from the definition; null means there is no length limit.
		/// </summary>
		private readonly int? _maximumValueLength;
		private readonly StringTreeSuggestFieldViewModel _fieldViewModel;
		/// <summary>
		/// Holds every item, hidden ones included, plus the root; Items keeps only the shown,
		/// ordered non-root items.
		/// </summary>
		private Tree<StringTreeSuggestItemViewModel> _tree;
		private List<StringTreeSuggestItemViewModel> _items;

		public List<StringTreeSuggestItemViewModel> Items
		{
			get => _items;
			private set
			{
				_items = value;
				OnPropertyChanged(nameof(Items));
			}
		}

		public ICommand OnItemSelectedCommand => new SimpleCommand<StringTreeSuggestItemViewModel>(UpdateSelection);
		public ICommand OnItemOpenCommand => new SimpleCommand<StringTreeSuggestItemViewModel>(OpenCloseNode);
		public ICommand AcceptCommand => new SimpleCommand(Accept);

		public StringTreeSuggestViewModel(
			IMainThreadDispatcher mainThreadDispatcher,
			IWindowManager windowManager,
			IScriptEvaluatorFactory scriptEvaluatorFactory,
			IFormViewModel formViewModel,
			IFieldDefinition fieldDefinition,
			StringTreeSuggestFieldViewModel fieldViewModel
		)
		{
			_mainThreadDispatcher = mainThreadDispatcher;
			_windowManager = windowManager;
			_scriptEvaluatorFactory = scriptEvaluatorFactory;
			_formViewModel = formViewModel;
			_fieldDefinition = fieldDefinition;
			_maximumValueLength = _fieldDefinition.MaximumLength;
			_fieldViewModel = fieldViewModel;

			// The tree must be complete before CreateItems flattens it into Items.
			CreateSuggestionTree();
			CreateItems();
		}

		private void CreateSuggestionTree()
		{
			Tree<StringTreeSuggestNodeDescription> descriptionTree = _fieldDefinition.SuggestedStringTree;

			_tree = new Tree<StringTreeSuggestItemViewModel>();
			// When there is no description tree, _tree stays empty and Items becomes an empty
			// list.
			if (descriptionTree?.Root == null)
			{
				return;
			}

			// Maps each script string to its place in the script's output; this drives both
			// ordering and filtering.
			bool hasScriptSuggestions = TryGetScriptSuggestions(out var suggestions);

			StringTreeSuggestItemViewModel CreateItem(StringTreeSuggestNodeDescription itemDescription)
			{
				int level = descriptionTree.LevelOf(itemDescription) - 1;

				// Values the script does not name get int.MaxValue, so they sort after named ones.
				// For a script result of ["B","A"], B gets 0, A gets 1 and every other item gets
				// MaxValue.
				if (!hasScriptSuggestions || itemDescription == null || !suggestions.TryGetValue(itemDescription.Value, out int position))
				{
					position = int.MaxValue;
				}

				return new StringTreeSuggestItemViewModel(itemDescription, level, OnItemSelectedCommand, OnItemOpenCommand, _mainThreadDispatcher)
				{
					Position = position,
					Visibility = level == 0
				};
			}

			bool ApplyScriptFilteringForItem(StringTreeSuggestItemViewModel item)
			{
				if (!hasScriptSuggestions)
				{
					return true;
				}

				// Removing the matched caption means a later item with the same caption is
				// rejected by the script, unless it keeps visible descendants.
				if (item == null || !suggestions.ContainsKey(item.Caption))
				{
					return false;
				}

				suggestions.Remove(item.Caption);
				return true;
			}
			
			bool CreateAndAddItem(StringTreeSuggestItemViewModel parent, StringTreeSuggestItemViewModel item)
			{
				AddSuggestionTreeItem(parent, item);

				// Children are built and added first. The non-short-circuit | makes every child
				// recurse even after one has turned out visible, so the result is true if any
				// child stays visible.
				bool hasAnyChild = descriptionTree.ChildrenOf(item.Description).Select(CreateItem).Aggregate(false, (hasChild, child) => hasChild | CreateAndAddItem(item, child));

				// A parent takes the smallest position among its children, so a branch sorts by
				// its earliest script hit. Children at 3 and 1 give a MaxValue parent position 1.
				if (parent != null && item.Position < parent.Position)
				{
					parent.Position = item.Position;
				}

				// Only children that stay visible make an item openable.
				item.IsOpenable = hasAnyChild;
				item.IsOpened = false;

				// With no script every item is kept. With a script, an item is hidden only when it
				// is rejected and has no visible descendant.
				item.Hidden = !ApplyScriptFilteringForItem(item) && !hasAnyChild;

				return !item.Hidden;
			}

			CreateAndAddItem(null, CreateItem(descriptionTree.Root));
		}

		private bool TryGetScriptSuggestions(out Dictionary<string, int> scriptSuggestions)
		{
			scriptSuggestions = new Dictionary<string, int>();

			if (_fieldDefinition.SuggestionScript == null)
			{
				return false;
			}

			object[] values = _scriptEvaluatorFactory
				.CreateForScriptProperty<object[]>(() => _formViewModel?.ScriptContext, _fieldDefinition.SuggestionScript, ScriptEvaluatorOptions.Default)
				.GetValue(null);

			// Non-string entries are dropped, and duplicates keep the index of their first
			// appearance. A null result still returns true with an empty map, which hides every
			// item.
			var stringValues = values?.OfType<string>().Distinct() ?? Enumerable.Empty<string>();

			int index = 0;
			foreach (string value in stringValues)
			{
				scriptSuggestions[value] = index++;
			}

			return true;
		}

		private void CreateItems()
		{
			List<StringTreeSuggestItemViewModel> items = new List<StringTreeSuggestItemViewModel>();

			void GatherSuggestionItems(StringTreeSuggestItemViewModel item)
			{
				// Walks the tree in pre-order, sorting siblings by Position and skipping hidden
				// items together with their subtrees.
				foreach (StringTreeSuggestItemViewModel child in _tree.ChildrenOf(item).Where(child => !child.Hidden).OrderBy(child => child.Position))
				{
					items.Add(child);
					GatherSuggestionItems(child);
				}
			}

			if (_tree?.Root != null)
			{
				GatherSuggestionItems(_tree.Root);
				items.Remove(_tree.Root);
			}

			Items = items;
		}

		private void AddSuggestionTreeItem(StringTreeSuggestItemViewModel parent, StringTreeSuggestItemViewModel item)
		{
			if (parent != null)
			{
				_tree.AddNodeWithParent(item, parent);
				return;
			}

			_tree.AddRoot(item);
		}

		public override async Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context);
			// Selection is rebuilt from the field value each time a context is applied.
			ParseFromFieldValue();
		}

		private void ParseFromFieldValue()
		{
			ClearSelection();

			// Splits on commas only, so "A, B" gives "A" and " B"; SetInitialSelection trims each
			// part.
			string[] initialSelections = _fieldViewModel.Value?.Split(new[] { ',' }) ?? Array.Empty<string>();
			foreach (string initialSelection in initialSelections)
			{
				SetInitialSelection(initialSelection);
			}
		}

		private void ClearSelection()
		{
			foreach (StringTreeSuggestItemViewModel item in _tree.GetDepthFirstPreOrderEnumerator(null))
			{
				item.IsSelected = false;
			}
		}

		private void SetInitialSelection(string selectedValue)
		{
			string trimmedValue  = selectedValue.Trim();
			// The first pre-order match wins, and hidden items can match too. Values with no
			// matching item are ignored.
			StringTreeSuggestItemViewModel selectedTreeItem = _tree.GetDepthFirstPreOrderEnumerator(null).FirstOrDefault(item => item?.Value != null && item.Value.Equals(trimmedValue));

			if (selectedTreeItem == null)
			{
				return;
			}

			selectedTreeItem.IsSelected = true;
			UpdateParentSelection(selectedTreeItem);
		}

		private void Accept()
		{
			string newValueProposal = ParseToFieldValue();

			if (ValueLengthOk(newValueProposal))
			{
				SetFieldValue(newValueProposal);
				ClosePopUp();
			}
			else
			{
				ShowTooLongValueErrorMessage();
			}
		}

		private string ParseToFieldValue()
		{
			List<string> selectedValues = new List<string>();

			bool CollectSelectionFrom(StringTreeSuggestItemViewModel item)
			{
				// Only selected, visible children are visited, and the non-short-circuit | visits
				// each of them. An item's value is added only if no selected child was collected,
				// so with both Parent and its child X selected, only "X" is written.
				bool hasSelectedChild = _tree.ChildrenOf(item).Where(child => child.IsSelected && !child.Hidden).OrderBy(child => child.Position).Aggregate(false, (current, child) => current | CollectSelectionFrom(child));

				if (!hasSelectedChild && item.IsSelected && !item.Hidden)
				{
					selectedValues.Add(item.Value);
				}

				return hasSelectedChild || item.IsSelected && !item.Hidden;
			}
			
			if (_tree?.Root != null)
			{
				CollectSelectionFrom(_tree.Root);
			}

			// The ", " separator is what ParseFromFieldValue reads back by splitting on commas and
			// trimming.
			return string.Join(", ", selectedValues);
		}

		private void SetFieldValue(string newValueProposal)
		{
			_fieldViewModel.Value = newValueProposal;
		}

		private void ClosePopUp()
		{
			// The dismiss task is not awaited.
			OwnerForm?.DismissAsync();
		}

		private bool ValueLengthOk(string newValueProposal)
		{
			return _maximumValueLength == null || newValueProposal.Length <= _maximumValueLength;
		}

		private void ShowTooLongValueErrorMessage()
		{
			_windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageTooMuchNodeSelected);
		}

		private void UpdateSelection(StringTreeSuggestItemViewModel item)
		{
			if (item.IsDisabled)
			{
				return;
			}

			if (item.IsMultiSelect)
			{
				UpdateMultiSelection(item);
			}
			else
			{
				UpdateSingleSelection(item);
			}

			// Deselecting an item clears its whole subtree, so no selected item stays under an
			// unselected one.
			if (!item.IsSelected)
			{
				ClearSelectionBelow(item);
			}

			// Runs after the item's own state has changed, because it decides between selecting
			// and deselecting from IsSelected.
			UpdateParentSelection(item);
		}

		private void UpdateMultiSelection(StringTreeSuggestItemViewModel item)
		{
			item.IsSelected = !item.IsSelected;
		}

		private void UpdateSingleSelection(StringTreeSuggestItemViewModel item)
		{
			UpdateItemSingleSelection(item);
			DeselectSingleSelectionSiblings(item);
		}

		private void UpdateItemSingleSelection(StringTreeSuggestItemViewModel item)
		{
			item.IsSelected = !item.IsSelected;
		}

		private void DeselectSingleSelectionSiblings(StringTreeSuggestItemViewModel item)
		{
			foreach (StringTreeSuggestItemViewModel sibling in _tree.SiblingsOf(item))
			{
				sibling.IsSelected = false;
				ClearSelectionBelow(sibling);
			}
		}

		private void ClearSelectionBelow(StringTreeSuggestItemViewModel item)
		{
			foreach (StringTreeSuggestItemViewModel child in _tree.ChildrenOf(item))
			{
				child.IsSelected = false;
				ClearSelectionBelow(child);
			}
		}

		private void UpdateParentSelection(StringTreeSuggestItemViewModel item)
		{
			var parentItem = _tree.ParentOf(item);
			if (item.IsSelected)
			{
				UpdateParentOnSelection(parentItem);
				return;
			}

			UpdateParentOnDeselection(parentItem);
		}

		private void UpdateParentOnSelection(StringTreeSuggestItemViewModel parentItem)
		{
			// Selects every ancestor up to, but not including, the root. A single-select ancestor
			// also clears its siblings and their subtrees.
			while (parentItem != null && parentItem != _tree.Root)
			{
				parentItem.IsSelected = true;

				if (parentItem.IsSingleSelect)
				{
					DeselectSingleSelectionSiblings(parentItem);
				}

				parentItem = _tree.ParentOf(parentItem);
			}
		}

		private void UpdateParentOnDeselection(StringTreeSuggestItemViewModel parentItem)
		{
			if (parentItem == null || parentItem == _tree.Root)
			{
				return;
			}

			// A parent loses selection only when none of its children is still selected, and this
			// check carries on upward.
			if (!HasSelectedChild(parentItem))
			{
				parentItem.IsSelected = false;
				UpdateParentOnDeselection(_tree.ParentOf(parentItem));
			}
		}

		private bool HasSelectedChild(StringTreeSuggestItemViewModel parentItem)
		{
			// Hidden children count here as well.
			return _tree.ChildrenOf(parentItem).Any(child => child.IsSelected);
		}

		private void OpenCloseNode(StringTreeSuggestItemViewModel item)
		{
			// Opening shows only the direct children. Closing hides the whole subtree and closes
			// every nested node.
			bool opened = !item.IsOpened;
			item.IsOpened = opened;
			foreach (StringTreeSuggestItemViewModel child in _tree.ChildrenOf(item))
			{
				child.Visibility = opened;
				if (!opened)
				{
					CloseNodeRecursively(child);
				}
			}
		}

		private void CloseNodeRecursively(StringTreeSuggestItemViewModel item)
		{
			item.IsOpened = false;
			item.Visibility = false;
			foreach (StringTreeSuggestItemViewModel child in _tree.ChildrenOf(item))
			{
				CloseNodeRecursively(child);
			}
		}
	}
}
