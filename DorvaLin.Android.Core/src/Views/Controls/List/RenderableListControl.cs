using System.Collections.Generic;
using DorvaLin.Android.Core.Rendering.View.List;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls.List;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Rendering.Renderer;
using Android.Content;
using AndroidX.Core.Content;
using DorvaLin.Android.Core.Util;

namespace DorvaLin.Android.Core.Views.Controls.List
{
    /// <summary>
    /// Recycler-based list whose rows are produced by renderers; row clickability follows whether a
    /// selection command is set.
    /// </summary>
    public class RenderableListControl<TItem> : RenderableListViewBase<IRenderer>, ICrossRenderableListControl<TItem>
        where TItem : BaseViewModel
    {
        public bool Visible
        {
            get { return Visibility == global::Android.Views.ViewStates.Visible; }
            set { Visibility = value ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone; }
        }

        public new IEnumerable<TItem> Items
        {
            get { return Adapter.ItemsSource as IEnumerable<TItem>; }
            // A list (an observable collection too) is kept, so the list follows its changes; other items are copied.
            set { Adapter.ItemsSource = value as System.Collections.IList ?? new List<TItem>(value); }
        }

        public new ICommand<TItem> ItemSelectedCommand
        {
            // Returns null if the adapter holds a command that is not an ICommand of TItem.
            get { return Adapter.ItemSelectedCommand as ICommand<TItem>; }
            set
            {
                Adapter.ItemSelectedCommand = value;
				OnItemSelectedCommandChanged();
            }
        }

        /// <summary>
        /// Rows created afterwards show the list item background (pressed and activated states) instead of their
        /// renderer's.
        /// </summary>
        public bool ItemHighlightingEnabled { get; set; }

        /// <summary>
        /// The tapped row stays highlighted (activated) until another row is tapped.
        /// </summary>
        public bool KeepSelectedItemHighlighting { get; set; }

        public RenderableListControl(Context context) : base(context)
        {
            // Separators are on by default for this list.
            ItemSeparatorsVisible = true;
        }

        protected override RenderableListItemView CreateListItemView()
        {
            // Row views created later take their clickable state from the current command here.
            var itemView = new RenderableListItemView(Context) { Clickable = ItemSelectedCommand != null };
            if (ItemHighlightingEnabled)
            {
                itemView.Background = ContextCompat.GetDrawable(Context, Resource.Drawable.ListWidgetItemBackground);
                itemView.IgnoreRendererBackground = true;
            }
            itemView.Click += OnItemViewClick;
            return itemView;
        }

        private void OnItemViewClick(object sender, System.EventArgs eventArgs)
        {
            if (!KeepSelectedItemHighlighting)
            {
                return;
            }

            for (var index = 0; index < ChildCount; index++)
            {
                GetChildAt(index).Activated = false;
            }
            ((global::Android.Views.View)sender).Activated = true;
        }

        private void OnItemSelectedCommandChanged()
		{
            // update clickable state of each child
		    for (var index = 0; index < Adapter.ItemCount; index++)
		    {
		        // Only rows that currently have a bound view holder are updated; rows created
		        // later are handled by CreateListItemView.
		        var childItemView = this.FindViewHolderForAdapterPosition(index)?.ItemView;
                if (childItemView != null)
                {
                    childItemView.Clickable = ItemSelectedCommand != null;
                }
            }
        }

        protected override void CreateItemBindings(RenderableListItemView listItemView)
        {
        }

        /// <summary>
        /// The height in pixels that itemCount rows take by the list renderer's estimated item height; 0 without one.
        /// </summary>
        public int EstimateHeight(int itemCount)
        {
            var estimatedItemHeight = ListRenderer?.EstimatedItemHeight;
            return estimatedItemHeight.HasValue ? Context.ConvertPointsToPixels(estimatedItemHeight.Value * itemCount) : 0;
        }
    }
}
