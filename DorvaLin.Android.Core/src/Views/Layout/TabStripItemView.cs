/*
 * Shows one tab of a tab strip, bound to an ITab view model. The first non-null DataContext looks
 * up the icon, title and close views and binds them, along with this view's color, selection,
 * closability and click commands; later view models only replace the DataContext. The IsSelected
 * and AppColor setters both recolor the tab through UpdateView, and CanClose toggles the close
 * icon and the title padding. These setters use the child views found in SetBindings, so they
 * depend on that lookup having run.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Android.Core.Views.Layout
{
    [Register("dorvaLin.android.core.views.layout.TabStripItemView")]
    public class TabStripItemView : BindingOwnerRelativeLayout
    {
        private ImageView _iconView;
        private TextView _titleView;
        private ImageView _closeIconView;

        private bool _isSelected;
        private Color _appColor;

        /// <summary>
        /// Null is ignored, and the bindings are created once, for the first tab.
        /// </summary>
        public new ITab DataContext
        {
            get => BindingContext?.DataContext as ITab;

            set
            {
                if (value == null)
                    return;

                if (BindingContext == null)
                    SetBindings(value);
                else
                    BindingContext.DataContext = value;
            }
        }

        public bool IsSelected
        {
            get => _isSelected;

            set
            {
                _isSelected = value;
                UpdateView();
            }
        }

        public bool CanClose
        {
            // The null-conditional check makes this false before SetBindings has found the close
            // icon.
            get => _closeIconView?.Visibility == ViewStates.Visible;

            set => UpdateCloseButtonState(value);
        }

        private void UpdateCloseButtonState(bool closeButtonVisible)
        {
            if (closeButtonVisible)
            {
                _closeIconView.Visibility = ViewStates.Visible;
                _titleView.SetPadding(0, 0, 0, 0);
            }
            else
            {
                _closeIconView.Visibility = ViewStates.Gone;
                // With the close icon gone, the title gets right padding of TabNameRightMargin
                // passed through ConvertPointsToPixels; with it shown, all padding is removed.
                _titleView.SetPadding(0, 0, Context.ConvertPointsToPixels(Dimensions.TabNameRightMargin), 0);
            }
        }

        public Color AppColor
        {
            get => _appColor;

            set
            {
                _appColor = value;
                UpdateView();
            }
        }

        public TabStripItemView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        private void SetBindings(ITab tab)
        {
            // The child views must be found before Apply, because applying pushes values into
            // setters that use them.
            _iconView = FindViewById<ImageView>(Resource.Id.tabStripItemIcon);
            _titleView = FindViewById<TextView>(Resource.Id.tabStripItemTitle);
            _closeIconView = FindViewById<ImageView>(Resource.Id.tabStripItemCloseButton);

            BindingContext = new MvxBindingContext(tab);
            var bindings = this.CreateBindingSet<TabStripItemView, ITab>();

            bindings.Bind(_iconView).For("CrossImage").To(vm => vm.AppIcon).OneWay();
            bindings.Bind(_titleView).For(view => view.Text).To(vm => vm.AppName).OneWay();
            bindings.Bind(this).For(view => view.AppColor).To(vm => vm.AppColor).OneWay();
            // Clicking anywhere on the tab runs SelectTabCommand; the close icon has its own click
            // binding to CloseTabCommand.
            bindings.Bind(this).For("Click").To(vm => vm.SelectTabCommand).OneWay();
            bindings.Bind(this).For(view => view.IsSelected).To(vm => vm.IsSelected).OneWay();
            bindings.Bind(this).For(view => view.CanClose).To(vm => vm.CanClose).OneWay();
            bindings.Bind(_closeIconView).For("Click").To(vm => vm.CloseTabCommand).OneWay();
            bindings.Apply();
        }

        /// <summary>
        /// Called on every change to IsSelected or AppColor, so an app color change on an
        /// unselected tab leaves the unselected colors in place.
        /// </summary>
        private void UpdateView()
        {
            if (IsSelected)
                OnTabSelected();
            else
                OnTabDeselected();
        }

        private void OnTabSelected()
        {
            Background = new ColorDrawable(Colors.TabBackground.ToAndroidColor());
            _titleView.SetTextColor(Colors.TabTitle.ToAndroidColor());
            _iconView.Background = new ColorDrawable(AppColor.ToAndroidColor());
        }

        private void OnTabDeselected()
        {
            Background = new ColorDrawable(Colors.TabBackgroundUnselected.ToAndroidColor());
            _titleView.SetTextColor(Colors.TabTitleUnselected.ToAndroidColor());
            // The icon backdrop takes the unselected tab color, so the app color shows only on the
            // selected tab.
            _iconView.Background = new ColorDrawable(Colors.TabBackgroundUnselected.ToAndroidColor());
        }
    }
}
