/*
 * Shows a popup view model as an Android dialog fragment whose fields follow the view model
 * through MvvmCross bindings set up in the constructor. Show hides the keyboard and opens a
 * separate background view. The dialog itself appears only after ShowContentDialog, which posts
 * work to the main looper that builds the content view and adds this fragment. OnCreateDialog then
 * builds an AlertDialog around that content, and OnStart sizes the window and routes button taps
 * to the button commands. The shared flags _isShowing, _closed and _willSuspend decide when a
 * bound close dismisses the dialog and when a dismissal closes the view model.
 */
using System;
using System.Linq;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Widget;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Cirrious.MvvmCross.Binding.BindingContext;
using Java.Lang;
using DorvaLin.Core.Base.Resource;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace DorvaLin.Android.Core.Views.Layout
{
    public class PopupView : AppCompatDialogFragment, IBindingOwnerView
    {
        /// <summary>
        /// Tag under which this fragment is added to the activity's support fragment manager.
        /// </summary>
        private const string FRAGMENT_TAG = "POPUPVIEW";
        private TextView _titleView;
        private readonly Context _context;
        private readonly PopupViewModel _popupViewModel;
        private readonly IWidgetViewFactory _widgetViewFactory;
        private readonly object _windowDataContext;
        private View _contentContainerView;
        private PopupBackgroundView _backgroundView;
        /// <summary>
        /// Set by OnSaveInstanceState and cleared by OnResume; while true, OnDismiss leaves the
        /// view model open.
        /// </summary>
        private bool _willSuspend;
        /// <summary>
        /// True from OnStart until ClosePopup, so a Closed value that arrives during that window
        /// dismisses at once.
        /// </summary>
        private bool _isShowing;
        /// <summary>
        /// Kept even while not showing, so OnStart can close a popup whose Closed became true
        /// before it started.
        /// </summary>
        private bool _closed;
        private float _widthRatio;
        private bool _isKeyboardOpen;
        /// <summary>
        /// Latch used by IsMoreSpaceNeededForDialog: once set, it stays true until the device is in
        /// portrait or the keyboard flag is false.
        /// </summary>
        private bool _needToShrinkPopup;
        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Bound one way from the view model. True while showing dismisses now; true before OnStart
        /// is acted on by OnStart's posted close.
        /// </summary>
        public bool Closed
        {
            get => _closed;
            set
            {
                _closed = value;
                if (_isShowing && value)
                {
                    ClosePopup();
                }
            }
        }

        /// <summary>
        /// Clears _isShowing first so a second Closed value does not dismiss twice, and dismisses
        /// allowing state loss so it still works after the activity saved its state.
        /// </summary>
        private void ClosePopup()
        {
            _isShowing = false;
            _context.HideKeyboardOnWindow(_contentContainerView?.WindowToken);
            DismissAllowingStateLoss();
        }

        public bool AutoWidth { get; set; }

        public bool AutoHeight { get; set; }

        /// <summary>
        /// Every new ratio resizes the window at once; before the dialog exists the
        /// null-conditional calls leave it unchanged.
        /// </summary>
        public float WidthRatio
        {
            get => _widthRatio;
            set
            {
                _widthRatio = value;
                UpdatePopupDimensionAndStyle();
            }
        }

        public PopupStyle Style { get; set; }

        public string Title { get; set; }

        public IPopupContent PopupContent { get; set; }

        public System.Collections.Generic.IList<DialogPopupButton> Buttons { get; set; }

        public bool DismissByTappingOutside { get; set; }

        public DorvaLin.Core.Base.Resource.Color? BackgroundColor { get; set; }

        /// <summary>
        /// The getter always returns null, so the binding only ever pushes values in; each non-null
        /// value opens a new popup on top and null is ignored.
        /// </summary>
        public PopupViewModel InnerPopup
        {
            get => default;
            set
            {
                if (value != null)
                    ShowInnerPopup(value);
            }
        }

        /// <summary>
        /// Bindings are applied here, so all bound properties hold view model values before
        /// OnCreateDialog reads them.
        /// </summary>
        public PopupView(Context context, PopupViewModel popupViewModel, IWidgetViewFactory widgetViewFactory, object windowDataContext)
        {
            _context = context;
            _popupViewModel = popupViewModel;
            _widgetViewFactory = widgetViewFactory;
            _windowDataContext = windowDataContext;
            SetBindings();
        }

        private void KeyBoardVisibilityChanged(bool isKeyboardVisible)
        {
            _isKeyboardOpen = isKeyboardVisible;
        }

        /// <summary>
        /// OneTime targets (AutoWidth, AutoHeight, Style, BackgroundColor) take the value at apply
        /// time only, while OneWay targets keep following the view model; nothing is pushed until
        /// Apply runs.
        /// </summary>
        private void SetBindings()
        {
            BindingContext = new Cirrious.MvvmCross.Binding.BindingContext.MvxBindingContext(_popupViewModel);
            var bindings = this.CreateBindingSet<PopupView, PopupViewModel>();

            bindings.Bind(this).For(view => view.Closed).To(vm => vm.Closed).OneWay();
            bindings.Bind(this).For(view => view.InnerPopup).To(vm => vm.Popup).OneWay();
            bindings.Bind(this).For(view => view.AutoWidth).To(vm => vm.AutoWidth).OneTime();
            bindings.Bind(this).For(view => view.AutoHeight).To(vm => vm.AutoHeight).OneTime();
            bindings.Bind(this).For(view => view.WidthRatio).To(vm => vm.WidthRatio).OneWay();
            bindings.Bind(this).For(view => view.Style).To(vm => vm.Style).OneTime();
            bindings.Bind(this).For(view => view.Title).To(vm => vm.Title).OneWay();
            bindings.Bind(this).For(view => view.PopupContent).To(vm => vm.Content).OneWay();
            bindings.Bind(this).For(view => view.Buttons).To(vm => vm.Buttons).OneWay();
            bindings.Bind(this).For(view => view.DismissByTappingOutside).To(vm => vm.DismissByTappingOutside).OneWay();
            bindings.Bind(this).For(view => view.BackgroundColor).To(vm => vm.BackgroundColor).OneTime();

            bindings.Apply();
        }

        /// <summary>
        /// Only the background appears here; the content dialog is added later, when
        /// ShowContentDialog is called.
        /// </summary>
        public void Show()
        {
            _context.HideKeyboardOnMainWindow();
            ShowBackgroundDialog();
        }

        private void ShowBackgroundDialog()
        {
            _backgroundView = new PopupBackgroundView(_context, this);
            _backgroundView.Show();
        }

        /// <summary>
        /// Posting to the main looper runs the fragment transaction on the UI thread, after the
        /// current message finishes.
        /// </summary>
        public void ShowContentDialog()
        {
            var handler = new Handler(Looper.MainLooper);
            handler.Post(ShowContentDialogDelayed);
        }

        /// <summary>
        /// The content view must exist before the fragment is added, because OnCreateDialog places
        /// _contentContainerView into the container. Content that is neither a form nor a page
        /// gives null, and then no fragment is added.
        /// </summary>
        private void ShowContentDialogDelayed()
        {
            _contentContainerView = CreateContentContainerView();
            if (_contentContainerView == null)
            {
                return;
            }

            // The context must be an AppCompatActivity, otherwise this cast throws
            // InvalidCastException.
            var transaction = ((global::AndroidX.Fragment.App.FragmentActivity)(global::AndroidX.AppCompat.App.AppCompatActivity)_context).SupportFragmentManager.BeginTransaction();
            transaction.Add(this, FRAGMENT_TAG);
            transaction.CommitAllowingStateLoss();
        }

        /// <summary>
        /// The inner popup shares this popup's context, widget factory and window data context, and
        /// goes through the same Show flow.
        /// </summary>
        private void ShowInnerPopup(PopupViewModel innerPopupViewModel)
        {
            _context.HideKeyboardOnWindow(_contentContainerView?.WindowToken);

            var popupView = new PopupView(_context, innerPopupViewModel, _widgetViewFactory, _windowDataContext);
            popupView.Show();
        }

        /// <summary>
        /// OnCreate runs before OnCreateDialog, so the overlay theme set here is in place when the
        /// dialog is built.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (Style == PopupStyle.Overlay)
            {
                // Overlay popups use the overlay theme, and OnActivityCreated later gives them the
                // overlay animation.
                SetStyle(StyleNormal, Resource.Style.OverlayDialogTheme);
            }
        }

        /// <summary>
        /// The window animation is set here because Dialog exists only after OnCreateDialog has
        /// run.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (Style == PopupStyle.Overlay)
            {
                Dialog.Window.Attributes.WindowAnimations = Resource.Style.OverlayDialogAnimation;
            }
        }

        /// <summary>
        /// Whether the dialog can be cancelled and closed by an outside tap both follow
        /// DismissByTappingOutside, read once when the dialog is built.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialogBuilder = CreateDialogBuilder();
            AddButtons(dialogBuilder);

            var dialog = dialogBuilder.Create();

            dialog.SetCanceledOnTouchOutside(DismissByTappingOutside);
            if (Style == PopupStyle.Dialog)
            {
                // Dialog popups wrap their content. OnStart then calls UpdatePopupDimensionAndStyle,
                // which sets the size again from AutoWidth and AutoHeight.
                dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            }

            dialog.KeyPress += OnKey;

            return dialog;
        }

        /// <summary>
        /// Back is consumed when outside taps may not dismiss, so the popup can then only be closed
        /// through its buttons or the view model; otherwise the key gets default handling.
        /// </summary>
        private void OnKey(object sender, DialogKeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Back && !DismissByTappingOutside)
            {
                e.Handled = true;
                return;
            }
            e.Handled = false;
        }

        /// <summary>
        /// AlertDialog buttons and the window exist only once the dialog is started, so sizing and
        /// button wiring happen here rather than in OnCreateDialog.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            _isShowing = true;
            UpdatePopupDimensionAndStyle();
            SetupButtonActions();
            if (_closed)
            {
                var handler = new Handler(Looper.MainLooper);
                handler.Post(ClosePopup);
            }
        }

        /// <summary>
        /// Only positive, neutral and negative buttons get actions; other types are skipped. If two
        /// buttons share a type, the later one's listener wins.
        /// </summary>
        private void SetupButtonActions()
        {
            foreach (var button in Buttons)
            {
                switch (button.ButtonType)
                {
                    case DialogPopupButtonType.Positive:
                        SetActionForButtonType(DialogButtonType.Positive, button);
                        break;
                    case DialogPopupButtonType.Neutral:
                        SetActionForButtonType(DialogButtonType.Neutral, button);
                        break;
                    case DialogPopupButtonType.Negative:
                        SetActionForButtonType(DialogButtonType.Negative, button);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Setting the button's own click listener replaces the AlertDialog handling that would
        /// dismiss it, so a tap only runs the command and the dialog stays up until Closed turns
        /// true.
        /// </summary>
        private void SetActionForButtonType(DialogButtonType dialogButtonType, DialogPopupButton button)
        {
            if (Dialog is AlertDialog alertDialog)
                alertDialog.GetButton((int)dialogButtonType)?.SetOnClickListener(new PopupButtonOnClickListener(() => OnButtonClick(button)));
        }

        /// <summary>
        /// A dismissal that follows a state save keeps the view model open; every dismissal closes
        /// the background view and detaches the key handler.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            _contentContainerView = null;
            if (!_willSuspend)
            {
                _popupViewModel.Close();
            }
            _backgroundView?.DismissAllowingStateLoss();
            ((Dialog)dialog).KeyPress -= OnKey;

            base.OnDismiss(dialog);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            System.GC.Collect();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            _willSuspend = true;
        }

        public override void OnResume()
        {
            base.OnResume();
            _willSuspend = false;
        }

        /// <summary>
        /// Form content is built by the widget factory and sized by AutoHeight and Style; page
        /// content wraps the page; anything else gives null.
        /// </summary>
        private View CreateContentContainerView()
        {
            if (PopupContent is IFormPopupContent formPopupContent)
            {
                return new FormContainerView(_context, _widgetViewFactory, formPopupContent.Container, AutoHeight, Style);
            }
            if (PopupContent is IPagePopupContent pagePopupContent)
            {
                return new PageContainerView(_context, pagePopupContent.Page);
            }
            return null;
        }

        /// <summary>
        /// Only Dialog style gets a title row; Overlay uses the bare container.
        /// </summary>
        private AlertDialog.Builder CreateDialogBuilder()
        {
            var dialogView = CreateFormContainer();
            if (Style == PopupStyle.Dialog)
            {
                dialogView = WrapDialogViewWithTitle(dialogView);
            }

            var dialogBuilder = new AlertDialog.Builder(_context, Resource.Style.MaterialAlertDialogTheme);
            dialogBuilder
                .SetCancelable(DismissByTappingOutside)
                .SetView(dialogView);
            return dialogBuilder;
        }

        /// <summary>
        /// The title view is created only for a non-empty Title; otherwise _titleView stays null
        /// and SetTitleVisibility does nothing.
        /// </summary>
        private View WrapDialogViewWithTitle(View dialogView)
        {
            var wrapperLayout = new LinearLayout(_context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
                Orientation = Orientation.Vertical
            };
            wrapperLayout.SetPadding(0, Resources.GetDimensionPixelSize(Resource.Dimension.PopupDialogPadding), 0, 0);
            if (!string.IsNullOrEmpty(Title))
            {
                _titleView = (TextView)LayoutInflater.From(_context).Inflate(Resource.Layout.AppComponent_Dialog_Title, wrapperLayout, false);
                _titleView.Text = Title;
                wrapperLayout.AddView(_titleView);
            }
            wrapperLayout.AddView(dialogView);
            return wrapperLayout;
        }

        /// <summary>
        /// Only Dialog style reacts to height changes; the check runs 50 ms later on the main
        /// looper with the height captured at the change.
        /// </summary>
        private void HeightChanged(int newHeight)
        {
            if (Style != PopupStyle.Dialog)
            {
                return;
            }

            var handler = new Handler(Looper.MainLooper);
            handler.PostDelayed(() => SetVisibilityOfTitleAndButtons(newHeight), 50);
        }

        /// <summary>
        /// The delayed check may run after dismissal, when Dialog is null, so it returns without
        /// touching any view.
        /// </summary>
        private void SetVisibilityOfTitleAndButtons(int dialogHeight)
        {
            if (Dialog == null)
            {
                return;
            }
            var visibility = IsMoreSpaceNeededForDialog(dialogHeight) ? ViewStates.Gone : ViewStates.Visible;
            SetTitleVisibility(visibility);
            SetButtonsVisibility(visibility);
        }

        private void SetTitleVisibility(ViewStates visibility)
        {
            if (_titleView != null)
            {
                _titleView.Visibility = visibility;
            }
        }

        private void SetButtonsVisibility(ViewStates visibility)
        {
            var popupButtons = Buttons
                .Select(button => GetButton(button.ButtonType))
                .Where(popupButton => popupButton != null);
            foreach (var popupButton in popupButtons)
            {
                popupButton.Visibility = visibility;
            }
        }

        /// <summary>
        /// Portrait or a closed keyboard resets the latch and shows everything. In landscape with
        /// the keyboard open, a height below the limit sets the latch; a later taller height still
        /// returns true, because the latch is checked before the height.
        /// </summary>
        private bool IsMoreSpaceNeededForDialog(int newHeight)
        {
            if (IsInPortraitMode() || !_isKeyboardOpen)
            {
                _needToShrinkPopup = false;
                return false;
            }

            if (_needToShrinkPopup)
            {
                return true;
            }
            _needToShrinkPopup = newHeight < Context.ConvertPointsToPixels(Dimensions.PopupContentHeightLimitForShrinking);
            return _needToShrinkPopup;
        }

        private bool IsInPortraitMode()
        {
            return Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Portrait;
        }

        /// <summary>
        /// Returns null when there is no dialog or the type is not one of the three AlertDialog
        /// buttons, and SetButtonsVisibility filters those nulls out.
        /// </summary>
        private Button GetButton(DialogPopupButtonType buttonType)
        {
            if (Dialog == null)
            {
                return null;
            }

            switch (buttonType)
            {
                case DialogPopupButtonType.Positive:
                    return (this.Dialog as AlertDialog).GetButton((int)DialogButtonType.Positive);
                case DialogPopupButtonType.Neutral:
                    return (this.Dialog as AlertDialog).GetButton((int)DialogButtonType.Neutral);
                case DialogPopupButtonType.Negative:
                    return (this.Dialog as AlertDialog).GetButton((int)DialogButtonType.Negative);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each button gets an empty placeholder handler here; the real action is attached in
        /// OnStart. If two buttons share a type, the later caption replaces the earlier one.
        /// </summary>
        private void AddButtons(AlertDialog.Builder dialogBuilder)
        {
            foreach (var button in Buttons)
            {
                EventHandler<DialogClickEventArgs> DefaultClickHandler = delegate { };
                switch (button.ButtonType)
                {
                    case DialogPopupButtonType.Positive:
                        dialogBuilder.SetPositiveButton(button.Caption, DefaultClickHandler);
                        break;
                    case DialogPopupButtonType.Neutral:
                        dialogBuilder.SetNeutralButton(button.Caption, DefaultClickHandler);
                        break;
                    case DialogPopupButtonType.Negative:
                        dialogBuilder.SetNegativeButton(button.Caption, DefaultClickHandler);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs the button's command with a null parameter; closing the popup is left to the view
        /// model through Closed.
        /// </summary>
        private void OnButtonClick(DialogPopupButton buttonViewModel)
        {
            buttonViewModel.ExecuteCommand.Execute(null);
        }

        /// <summary>
        /// Margins and the background are adjusted only for Overlay style.
        /// </summary>
        private void UpdatePopupDimensionAndStyle()
        {
            UpdatePopupDimension();
            if (Style == PopupStyle.Overlay)
            {
                UpdatePopupMargins();
            }
        }

        /// <summary>
        /// AutoWidth takes precedence over the ratio. A ratio below 1 is a fraction of the screen
        /// width, so 0.8 on a 1080 px wide display gives 864 px. A ratio of 1 or more fills the
        /// parent.
        /// </summary>
        private void UpdatePopupDimension()
        {
            int width;
            if (AutoWidth)
            {
                width = ViewGroup.LayoutParams.WrapContent;
            }
            else if (WidthRatio < 1)
            {
                width = (int)(_context.Resources.DisplayMetrics.WidthPixels * WidthRatio);
            }
            else
            {
                width = ViewGroup.LayoutParams.MatchParent;
            }

            int height;
            if (AutoHeight)
            {
                height = ViewGroup.LayoutParams.WrapContent;
            }
            else
            {
                height = ViewGroup.LayoutParams.MatchParent;
            }

            Dialog?.Window.SetLayout(width, height);
        }

        /// <summary>
        /// With a ratio below 1, the container's top padding becomes the navigation bar height plus
        /// the tab strip baseline scaled by density, and the window gets a transparent inset
        /// background.
        /// </summary>
        private void UpdatePopupMargins()
        {
            var margin = 0;
            InsetDrawable insetDrawable = null;

            if (WidthRatio < 1)
            {
                margin = _context.GetPixelDimension(Resource.Attribute.NavigationBarHeight) + (int)(_context.Resources.DisplayMetrics.Density * Dimensions.TabStripBaselineHeight);
                insetDrawable = new InsetDrawable(new ColorDrawable(global::Android.Graphics.Color.Transparent), 0, 0, 0, 0);
            }

            // The container is found by the PopUpContainer id that CreateContainerLayout gives it.
            var popupContainer = Dialog?.Window.FindViewById<View>(Resource.Id.PopUpContainer);
            if (popupContainer != null)
            {
                popupContainer.SetPadding(0, margin, 0, 0);
            }
            Dialog?.Window.SetBackgroundDrawable(insetDrawable);
        }

        /// <summary>
        /// Children are added in order: content, notification view, then a hidden EditText. This
        /// relies on _contentContainerView having been set by ShowContentDialogDelayed.
        /// </summary>
        private View CreateFormContainer()
        {
            var relativeLayout = CreateContainerLayout();
            relativeLayout.AddView(_contentContainerView);
            relativeLayout.AddView(CreateNotificationView());

            var focusView = new EditText(_context) { Visibility = ViewStates.Gone };
            relativeLayout.AddView(focusView, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            return relativeLayout;
        }

        private NotificationView CreateNotificationView()
        {
            // The notification view is bound to the window's data context, not to the popup view
            // model.
            var notificationView = (NotificationView)LayoutInflater.From(_context).Inflate(Resource.Layout.AppComponent_Notification, null);
            notificationView.DataContext = _windowDataContext;
            return notificationView;
        }

        /// <summary>
        /// The PopUpContainer id lets UpdatePopupMargins find this layout, and HeightChanged is
        /// passed as its size callback.
        /// </summary>
        private RelativeLayout CreateContainerLayout()
        {
            var relativeLayout = new SizeSensitiveRelateiveLayout(_context, HeightChanged)
            {
                LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
                Id = Resource.Id.PopUpContainer
            };

            // Turning off clipping to padding lets content draw into the top padding that
            // UpdatePopupMargins sets.
            relativeLayout.SetClipToPadding(false);
            return relativeLayout;
        }

        /// <summary>
        /// Adapts a managed Action to the Android click listener interface; a null action makes a
        /// click do nothing.
        /// </summary>
        private class PopupButtonOnClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly Action _actionToExecute;

            public PopupButtonOnClickListener(Action actionToExecute)
            {
                _actionToExecute = actionToExecute;
            }

            public void OnClick(View v)
            {
                _actionToExecute?.Invoke();
            }
        }

        /// <summary>
        /// Forwards only height changes. Changes in width alone are ignored, and the first layout
        /// reports a change from an old height of 0.
        /// </summary>
        private class SizeSensitiveRelateiveLayout : RelativeLayout
        {
            private readonly Action<int> _changed;

            public SizeSensitiveRelateiveLayout(Context context, Action<int> changed)
                : base(context)
            {
                _changed = changed;
            }

            protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
            {
                base.OnSizeChanged(w, h, oldw, oldh);
                if (h != oldh)
                {
                    _changed(h);
                }
            }
        }
    }
}
