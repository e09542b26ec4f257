/*
 * Holds the rows of a multi-select list and applies taps, a select-all toggle and an optional cap
 * on how many rows may be selected. Subclasses add rows through AddItem and give each one
 * ItemSelectedCommand, so a tap on a row toggles it here. Every change of selection ends in
 * AfterSelectionChanged, which enables or disables rows against MaxSelectCount and refreshes
 * IsAllSelected. LoadInitialAsync runs that pass once, so the initial selection already respects
 * the cap.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.MultipleChoiceSelector
{
    public abstract class MultipleChoiceSelectorViewModelBase<TItem> : WidgetViewModel
        where TItem : MultipleChoiceSelectorItemViewModel
    {
        private readonly List<TItem> _items = new List<TItem>();

        public IReadOnlyList<TItem> Items
        {
            get
            {
                return _items;
            }
        }

        protected MultipleChoiceSelectorViewModelBase()
        {
            ItemSelectedCommand = new SimpleCommand<TItem>(OnItemSelected);
        }

        protected void AddItem(TItem item)
        {
            _items.Add(item);
        }

        public void Sort(IComparer<TItem> comparer = null)
        {
            // The default comparer orders rows by caption, ignoring case and using the current
            // culture.
            _items.Sort(comparer ?? CreateDefaultComparer());
        }

        private IComparer<TItem> CreateDefaultComparer()
        {
            return Comparer<TItem>.Create((item1, item2) => string.Compare(item1.Caption, item2.Caption, System.StringComparison.CurrentCultureIgnoreCase));
        }

        public override Task LoadInitialAsync(IContext context)
        {
            AfterSelectionChanged();
            return base.LoadInitialAsync(context);
        }

        public System.Windows.Input.ICommand ItemSelectedCommand { get; }

        public int? MaxSelectCount { get; set; }

        private void OnItemSelected(TItem item)
        {
            // Disabled rows ignore taps, so tapping can never push the selection past the cap.
            if (!item.Enabled)
            {
                return;
            }

            item.Selected = !item.Selected;

            AfterSelectionChanged();
        }

        private void AfterSelectionChanged()
        {
            if (MaxSelectCount.HasValue)
            {
                // With MaxSelectCount 2 and two rows selected, limitReached is true and only those
                // two rows stay enabled, so they can still be deselected. A null cap leaves
                // Enabled untouched.
                var limitReached = _items.Count(item => item.Selected) >= MaxSelectCount.Value;

                foreach (var item in _items)
                {
                    item.Enabled = !limitReached || item.Selected;
                }
            }

            OnPropertyChanged(nameof(IsAllSelected));
        }

        public bool ToggleAllVisible { get; set; }
        /// <summary>
        /// The row parameter is ignored; the toggle always flips every row.
        /// </summary>
        public System.Windows.Input.ICommand ToggleAllCommand => new SimpleCommand<TItem>(ToggleAll);
        public string ToggleAllCaption => Strings.DossierSelectAll;

        public bool IsAllSelected
        {
            // Returns true for an empty list, since All over no rows is true.
            get { return _items.All(filter => filter.Selected); }
            set { SetAllItems(value); }
        }

        private void ToggleAll(TItem item)
        {
            SetAllItems(!IsAllSelected);
        }

        private void SetAllItems(bool selected)
        {
            // With a cap, select-all marks only the first MaxSelectCount rows in their current
            // order. For example, a cap of 2 over five rows selects rows 0 and 1 and clears the
            // other three. Deselecting clears every row, whatever the cap.
            int i = 0;
            foreach (var item in _items)
            {
                if (selected && MaxSelectCount.HasValue && MaxSelectCount <= i)
                {
                    item.Selected = false;
                }
                else
                {
                    item.Selected = selected;
                }

                i++;
            }

            AfterSelectionChanged();
        }

        /// <summary>
        /// Unloads each row and empties the list before the base unload runs.
        /// </summary>
        public override void OnUnload()
        {
            foreach (var item in _items)
            {
                item.OnUnload();
            }
            _items.Clear();
            base.OnUnload();
        }
    }
}
