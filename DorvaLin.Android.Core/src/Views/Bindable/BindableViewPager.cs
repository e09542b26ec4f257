/*
 * A ViewPager over a BindablePagerAdapter that reports finished swipes to a view model as the
 * PreviousPageSelected or NextPageSelected command. A swipe is recognized when the scroll state
 * goes from dragging to settling; the new current item is then compared with the adapter's
 * CurrentPosition to tell the direction, and CurrentPosition is moved to it.
 */
using System.Windows.Input;
using Android.Content;
using AndroidX.ViewPager.Widget;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class BindableViewPager : ViewPager
    {
        /// <summary>
        /// Last scroll state seen; starts at 0, the idle state.
        /// </summary>
        private int _oldState;

        public ICommand PreviousPageSelected { get; set; }

        public ICommand NextPageSelected { get; set; }

        public BindablePagerAdapter Adapter
        {
            get
            {
                return base.Adapter as BindablePagerAdapter;
            }
            set
            {
                base.Adapter = (PagerAdapter)value;
            }
        }

        public BindableViewPager(Context context, BindablePagerAdapter adapter)
          : base(context)
        {
            this.Adapter = adapter;
            this.PageScrollStateChanged += new System.EventHandler<PageScrollStateChangedEventArgs>(this.OnPageScrollStateChanged);
            // Starts at the adapter's CurrentPosition, the middle of its range, without animation;
            // the adapter must be non-null here.
            this.SetCurrentItem(this.Adapter.CurrentPosition, false);
        }

        private void OnPageScrollStateChanged(
          object sender,
          PageScrollStateChangedEventArgs e)
        {
            int state = e.State;
            // 1 is ViewPager's dragging state and 2 its settling state, so only a drag the user
            // let go of counts as a swipe.
            if (this._oldState == 1 && state == 2)
                this.OnSwipe();
            this._oldState = state;
        }

        private void OnSwipe()
        {
            int currentItem = this.CurrentItem;
            if (this.Adapter.CurrentPosition == currentItem)
                return;
            // A lower current item means a swipe back. Both commands are called without a null
            // check, so they must be set before the user can swipe.
            if (this.Adapter.CurrentPosition > currentItem)
                this.PreviousPageSelected.Execute((object)null);
            else
                this.NextPageSelected.Execute((object)null);
            // Keeps the adapter's CurrentPosition in step, so its later slot lookups are relative
            // to the new page.
            this.Adapter.CurrentPosition = currentItem;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.PageScrollStateChanged -= new System.EventHandler<PageScrollStateChangedEventArgs>(this.OnPageScrollStateChanged);
            base.Dispose(disposing);
        }
    }
}
