/*
 * A RecyclerView that switches off nested scrolling and its vertical scroll bar when it is built.
 * A boolean property shows or hides item separators by adding or removing one
 * RecyclerViewSeparatorItemDecoration, so at most one is attached.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.RecyclerView.Widget;

namespace DorvaLin.Android.Core.Views.Custom
{
    /// <summary>
    /// The purpose of <see cref="InlineRecyclerView"/> is to allow ListView's items to always be
    /// shown fully inside the view rather than being scrolled around inside the view.
    /// </summary>
    public class InlineRecyclerView : RecyclerView
    {
        #region Instance Fields

        /// <summary>
        /// Null while separators are hidden; ItemSeparatorsVisible reads its visibility from this
        /// field alone.
        /// </summary>
        private ItemDecoration _separatorItemDecoration;

        #endregion

        #region Properties

        public bool ItemSeparatorsVisible
        {
            get => _separatorItemDecoration != null;
            set => UpdateItemDecoration(value);
        }

        #endregion

        #region Constructors

        public InlineRecyclerView(Context context) : base(context)
        {
            Setup();
        }
        public InlineRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Setup();
        }
        public InlineRecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Setup();
        }

        #endregion

        #region Members

        private void Setup()
        {
            // With nested scrolling off, the list does not dispatch nested scroll events to a
            // scrolling parent.
            NestedScrollingEnabled = false;
            VerticalScrollBarEnabled = false;
        }

        private void UpdateItemDecoration(bool itemSeparatorsVisible)
        {
            // Returns early when the requested state already holds, so setting true twice never
            // stacks a second decoration and setting false twice never removes a null one.
            if (itemSeparatorsVisible == (_separatorItemDecoration != null)) return;
            
            if (!itemSeparatorsVisible)
            {
                RemoveItemDecoration(_separatorItemDecoration);
                _separatorItemDecoration = null;
            }
            else
            {
                _separatorItemDecoration = new RecyclerViewSeparatorItemDecoration(Context);
                AddItemDecoration(_separatorItemDecoration);
            }
        }

        #endregion
    }
}
