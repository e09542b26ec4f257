using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.Framework.Common.Text.RangeEditing
{
    /// <summary>
    /// The suggestions a text control shows below itself: the items, how they are rendered and
    /// scrolled, how many are shown at most, and what choosing one does.
    /// </summary>
    public class CrossTextControlSuggestions : IDisposable
    {
        private bool _visible;

        public CrossTextControlSuggestions(IListRenderer listRenderer, IScrollHandler scrollHandler, int? maxItemsToDisplay, IProgressTracker progressTracker)
        {
            ListRenderer = listRenderer;
            ScrollHandler = scrollHandler;
            MaxItemsToDisplay = maxItemsToDisplay;
            ProgressTracker = progressTracker;
        }

        public IListRenderer ListRenderer { get; }

        public IScrollHandler ScrollHandler { get; }

        public int? MaxItemsToDisplay { get; }

        public IProgressTracker ProgressTracker { get; }

        public IReadOnlyList<BaseViewModel> Items { get; private set; } = new BaseViewModel[0];

        public ICommand<BaseViewModel> ItemSelectedCommand { get; private set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                {
                    return;
                }

                _visible = value;
                VisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler VisibilityChanged;

        /// <summary>
        /// Hides the suggestions and drops the items and their selection command (the owner of the
        /// scroll handler disposes it).
        /// </summary>
        public void Dispose()
        {
            Visible = false;
            Items = new BaseViewModel[0];
            ItemSelectedCommand = null;
        }

        /// <summary>
        /// Replaces the items; choosing one of them calls onItemSelected with it.
        /// </summary>
        public void SetItems<TItem>(IEnumerable<TItem> items, Action<TItem> onItemSelected) where TItem : BaseViewModel
        {
            Items = items?.Cast<BaseViewModel>().ToList() ?? new List<BaseViewModel>();
            ItemSelectedCommand = new SimpleCommand<BaseViewModel>(item =>
            {
                if (item is TItem selectedItem)
                {
                    onItemSelected?.Invoke(selectedItem);
                }
            });
        }
    }
}
