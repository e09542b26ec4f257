/*
 * Shows one form container's form inside a RelativeLayout, keeping its scroll, size, progress bar,
 * form, ready and background values in step with the IFormContainer through one-way bindings.
 * Setting Ready to true starts an asynchronous build that adds an optional header view, the root
 * widget wrapped in a RootWidgetContainerView, and a progress bar placed on top. Setting Ready to
 * false removes every child. The build waits for ViewChangeSynchronizer and then checks Ready and
 * Form again, so a request that has been overtaken builds nothing. Later ScrollerEnabled and
 * RequestedSize changes go to the wrapper held in _rootWidgetContainerView.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Android.Widget;
using VelreRa.Extensions;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Widget;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget;
using Color = DorvaLin.Core.Base.Resource.Color;

namespace DorvaLin.Android.Core.Views.Layout
{
    public sealed class FormContainerView : RelativeLayout, IBindingOwnerView, IPopupContentContainerView
    {
        private readonly IWidgetViewFactory _widgetViewFactory;
        private readonly IFormContainer _formContainer;
        /// <summary>
        /// Dialog gives the form popup sizing and gives the progress bar dialog padding. Overlay
        /// only changes the progress bar margins. Null or any other value uses the full-size form
        /// layout.
        /// </summary>
        private readonly PopupStyle? _popupStyle;
        private readonly bool _autoHeight;
        /// <summary>
        /// Holds the header built for the current form, or null when that form has none. Its id is
        /// set to formHeader so the form and progress bar can be placed below it.
        /// </summary>
        private View _headerView;
        /// <summary>
        /// Stays null until the first form is built. After that it receives the later
        /// ScrollerEnabled and RequestedSize changes.
        /// </summary>
        private RootWidgetContainerView _rootWidgetContainerView;

        private bool _ready;
        public bool Ready
        {
            get
            {
                return _ready;
            }
            set
            {
                _ready = value;
                // Each set starts a build or a clear, even when the value is unchanged, so setting
                // true again rebuilds the form.
                UpdateReadyState();
            }
        }

        private Color? _formBackgroundColor;
        public Color? FormBackgroundColor
        {
            get { return _formBackgroundColor; }
            set
            {
                _formBackgroundColor = value;
                UpdateBackgroundColor();
            }
        }

        private bool _scrollerEnabled = true;
        public bool ScrollerEnabled
        {
            get
            {
                return _scrollerEnabled;
            }
            set
            {
                _scrollerEnabled = value;
                // Before the first form is built the value is only stored.
                // CreateFormRootWidgetView reads it later.
                UpdateScrollerEnabled();
            }
        }

        private CrossSizeRequest _requestedSize;
        public CrossSizeRequest RequestedSize
        {
            get { return _requestedSize; }
            set
            {
                _requestedSize = value;
                UpdateRequestedSize();
            }
        }

        public IMvxBindingContext BindingContext { get; set; }

        public IFormViewModel Form { get; set; }
        public IProgressBar ProgressBar { get; set; }

        /// <summary>
        /// Set during each build: true when the view type the factory reports for the root widget
        /// is a WebView or a subclass of it.
        /// </summary>
        public bool RequiresFocusWorkaround { get; private set; }

        public FormContainerView(Context context, IWidgetViewFactory widgetViewFactory,
            IFormContainer formContainer, bool? autoHeight = false, PopupStyle? popupStyle = null)
            : base(context, null, Resource.Attribute.AppFormContainerStyleAttribute)
		{
			_widgetViewFactory = widgetViewFactory;
			_formContainer = formContainer;
		    // A null autoHeight is treated as false.
		    _autoHeight = autoHeight ?? false;
		    _popupStyle = popupStyle;
			
            SetupProgressBar();
            // Bindings are created in the constructor, so the view follows the container from the
            // moment it exists.
            CreateBindings();
		}

        private void SetupProgressBar()
        {
        }

		private void CreateBindings()
		{
			// The form container is the data context for every binding below and for the header
			// visibility binding.
			BindingContext = new MvxBindingContext(_formContainer);

			var bindingSet = this.CreateBindingSet<FormContainerView, IFormContainer>();

			bindingSet.Bind(this).For(containerView => containerView.ScrollerEnabled).To(
				container => container.ScrollerEnabled).OneWay();

			bindingSet.Bind(this).For(containerView => containerView.RequestedSize).To(
				container => container.RequestedSize).OneWay();

            bindingSet.Bind(this).For(containerView => containerView.ProgressBar).To(
                container => container.ProgressBar).OneWay();

            bindingSet.Bind(this).For(containerView => containerView.Form).To(
                container => container.Form).OneWay();

			bindingSet.Bind(this).For(containerView => containerView.Ready).To(
				container => container.Ready).OneWay();

            bindingSet.Bind(this).For(containerView => containerView.FormBackgroundColor).To(
                container => container.BackgroundColor).OneWay();

			bindingSet.Apply();
		}

        private void UpdateReadyState()
        {
            if (Ready)
            {
                // The build is not awaited, so the setter returns before any view has been added.
                DisplayFormAsync(Form).Forget();
            }
            else
            {
                // Only removes children. The _headerView and _rootWidgetContainerView references
                // are kept.
                ClearContent();
            }
        }

		private void ClearContent()
		{
            RemoveAllViews();
		}

        private async Task DisplayFormAsync(IFormViewModel formViewModel)
        {
            if (formViewModel != null)
            {
                var widgetViewType = _widgetViewFactory.GetWidgetViewType(formViewModel.RootWidget);
                // Worked out before the wait. A null form leaves the previous value in place.
                RequiresFocusWorkaround = typeof(global::Android.Webkit.WebView).IsAssignableFrom(widgetViewType);
            }
            // Ready or Form can change while this waits.
            await ViewChangeSynchronizer.WaitUntilViewChangesAllowed();
            // Drops stale requests. For example, Ready is set with form A, then Form becomes B and
            // Ready is set again: the call for A finds Form equal to B and returns, so only B is
            // built.
            if (!Ready || formViewModel != Form)
                return;
            if (HasHeaderView())
            {
                // Removes the old header's visibility binding before the header is detached, so
                // the binding no longer updates a view that is gone.
                this.ClearBindings(_headerView);
            }

            // Runs before the null and Unloaded checks, so a null or unloaded form leaves the
            // container empty.
            RemoveAllViews();

            if(formViewModel == null)
                return;
            if (formViewModel.Unloaded)
                return;
            // The header is added first so the formHeader id exists for the Below rules in the
            // form and progress bar layouts.
            AddHeaderView(formViewModel);
            AddFormView(formViewModel);
            // The progress bar is added last and brought to the front, so it draws over the form.
            SetupProgressBarLayout();
        }

        private bool HasHeaderView()
        {
            return _headerView != null;
        }

        private void AddHeaderView(IFormViewModel formViewModel)
        {
            // Always overwritten, so HasHeaderView reflects the current form, not an earlier one.
            _headerView = CreateHeaderView(formViewModel);
            if (!HasHeaderView())
                return;
            SetHeaderLayoutParameters();
            AddView(_headerView);
            BindHeaderViewVisibility();
        }

        private View CreateHeaderView(IFormViewModel formViewModel)
        {
            if (formViewModel?.Header == null)
                return null;
            // The cast throws if Header is not a WidgetViewModel.
            return _widgetViewFactory.CreateRoot((WidgetViewModel)formViewModel.Header, Context);
        }

        private void SetHeaderLayoutParameters()
        {
            var layoutParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            layoutParams.AddRule(LayoutRules.AlignParentTop);
            _headerView.Id = Resource.Id.formHeader;
            _headerView.LayoutParameters = layoutParams;
        }

        private void BindHeaderViewVisibility()
        {
            // The header's Visibility follows the container's HeaderVisible through the
            // "Visibility" converter, one way.
            this.CreateBinding(_headerView).For(containerView => containerView.Visibility).To(
                (IFormContainer container) => container.HeaderVisible).WithConversion(
                "Visibility").OneWay().Apply();
        }

        private void AddFormView(IFormViewModel formViewModel)
        {
            var formView = CreateFormRootWidgetView(formViewModel);
            _rootWidgetContainerView = formView;
            SetupLayout(formView);
            AddView(formView);
        }

	    private RootWidgetContainerView CreateFormRootWidgetView(IFormViewModel formViewModel)
	    {
	        var widgetView = _widgetViewFactory.CreateRoot(formViewModel.RootWidget, Context);
	        // Passes the current ScrollerEnabled and RequestedSize. Later changes arrive through
	        // UpdateScrollerEnabled and UpdateRequestedSize.
	        return new RootWidgetContainerView(Context, widgetView, _popupStyle, _autoHeight, ScrollerEnabled, RequestedSize);
        }

        private void SetupLayout(RootWidgetContainerView formView)
        {
            // Only Dialog uses the popup layout. Overlay and null fill the parent.
            switch(_popupStyle)
            {
                case PopupStyle.Dialog:
                    SetupPopupFormLayout(formView);
                    break;
                default:
                    SetupFormLayout(formView);
                    break;
            }
        }

        private void SetupPopupFormLayout(RootWidgetContainerView formView)
	    {
            var rootWidgetHeight = formView.RootWidgetHeightLayoutParam;
            // In dialog mode the container takes the root widget's height too, so the popup wraps
            // the form instead of filling the screen.
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, rootWidgetHeight);
	        var layoutParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, rootWidgetHeight);
	        if (HasHeaderView())
	        {
	            layoutParams.AddRule(LayoutRules.Below, Resource.Id.formHeader);
	        }
	        else
	        {
	            layoutParams.AddRule(LayoutRules.AlignParentTop);
	        }
	        formView.LayoutParameters = layoutParams;
	    }

		private void SetupProgressBarLayout()
		{
            var progressBarView = new ProgressBarView(Context);
            // The bar's height is converted from points to pixels. Its width spans the parent,
            // less the margins set below.
            var height = Context.ConvertPointsToPixels(Dimensions.LoadingIndicatorHeight);
            var layoutParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent , height);
		    layoutParams.AddRule(LayoutRules.AlignParentLeft);
		    layoutParams.AddRule(LayoutRules.AlignParentRight);
            // Dialog uses the dialog padding and Overlay uses the form margin as equal left and
            // right margins. Any other style leaves no margins.
            switch (_popupStyle)
            {
                case PopupStyle.Dialog:
                    {
                        var progressBarPadding = Context.ConvertPointsToPixels(Dimensions.PopupDialogPadding);
                        layoutParams.LeftMargin = progressBarPadding;
                        layoutParams.RightMargin = layoutParams.LeftMargin;
                        break;
                    }
                case PopupStyle.Overlay:
                    {
                        var formMargin = Context.ConvertPointsToPixels(Dimensions.FormMargin);
                        layoutParams.LeftMargin = formMargin;
                        layoutParams.RightMargin = layoutParams.LeftMargin;
                        break;
                    }
            }
            // The bar is placed directly under the header, or at the top, so it overlaps the top
            // edge of the form.
            if (HasHeaderView())
            {
                layoutParams.AddRule(LayoutRules.Below, Resource.Id.formHeader);
            }
            else
            {
                layoutParams.AddRule(LayoutRules.AlignParentTop);
            }
            // Takes the ProgressBar value current at build time. A later change to ProgressBar
            // does not reach this view until the form is built again.
            progressBarView.DataContext = ProgressBar;
            AddView(progressBarView, layoutParams);
            progressBarView.BringToFront();
        }

        private void SetupFormLayout(View formView)
        {
            var layoutParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            if (HasHeaderView())
            {
                layoutParams.AddRule(LayoutRules.Below, Resource.Id.formHeader);
            }
            else
            {
                layoutParams.AddRule(LayoutRules.AlignParentTop);
            }
            // Anchored both below the header and to the bottom, so the form fills the height the
            // header leaves.
            layoutParams.AddRule(LayoutRules.AlignParentBottom);
            formView.LayoutParameters = layoutParams;
        }

        private void UpdateBackgroundColor()
        {
            // A null color gives a transparent background.
            SetBackgroundColor(FormBackgroundColor.HasValue
                ? FormBackgroundColor.Value.ToAndroidColor()
                : global::Android.Graphics.Color.Transparent);
        }

        private void UpdateScrollerEnabled()
        {
            if(_rootWidgetContainerView != null)
            {
                _rootWidgetContainerView.ScrollerEnabled = ScrollerEnabled;
            }
        }

        private void UpdateRequestedSize()
        {
            if(_rootWidgetContainerView != null)
            {
                _rootWidgetContainerView.RequestedSize = RequestedSize;
            }
        }
    }
}
