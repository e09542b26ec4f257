/*
 * A popup that is also a host for nested popups and a form parent. The constructor picks defaults
 * by style: Dialog turns on auto size and tap-outside dismissal with a 0.5 width ratio, while
 * other styles get 0.7. Load gives the content the progress bar and awaits its loading.
 * SetLayoutInfo stores the layout, refreshes WidthRatio and passes the layout to nested popups and
 * the progress bar. Closing goes through the Closed setter, which closes inner popups, raises
 * OnClosed and then unloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Popup.Button;

namespace DorvaLin.Core.Framework.Layout.Popup
{
    public class PopupViewModel : PopupHost, IFormParent
    {
        public delegate void PopupClosedEventHandler(PopupViewModel popupViewModel);
        public delegate IPopupContent PopupContentFactory(PopupViewModel popupViewModel);

        public event PopupClosedEventHandler OnClosed;

        private const float DEFAULT_WIDTH_RATIO_DIALOG = 0.5f;
        private const float DEFAULT_WIDTH_RATIO_OVERLAY = 0.7f;
        private const float WIDTH_RATIO_FULLSCREEN = 1f;
        /// <summary>
        /// Stays null until the first SetLayoutInfo, and until then WidthRatio returns the stored
        /// base ratio unchanged.
        /// </summary>
        private LayoutInfo _currentLayoutInfo;
        private float _widthRatio;

        public virtual PopupStyle Style { get; }
        public virtual IPopupContent Content { get; }
        public string Title { get; }
        public bool TitleVisible => !string.IsNullOrEmpty(Title);
        public IList<DialogPopupButton> Buttons { get; }
        public bool ButtonsVisible => Buttons?.Any() == true;
        public bool DismissByTappingOutside { get; set; }
        public Color? BackgroundColor { get; set; }
        public bool AutoWidth { get; set; }
        public bool AutoHeight { get; set; }
        public float WidthRatio
        {
            // The setter stores only the base ratio, and the getter may return a larger value
            // derived from the current layout.
            get { return CalculateWidthRatio(); }
            set
            {
                _widthRatio = value;
                OnPropertyChanged(nameof(WidthRatio));
            }
        }
        public bool Closed
        {
            get { return _closed; }

            set
            {
                // Setting the same value again does nothing, so the close side effects run once
                // per transition to true.
                if (_closed == value)
                {
                    return;
                }
                _closed = value;
                if (_closed)
                {
                    // Inner popups close before OnClosed, so the host clears its slot only after
                    // the whole subtree is gone, and unloading comes last.
                    CloseInnerPopups();
                    OnClosed?.Invoke(this);
                    OnUnload();
                }

                OnPropertyChanged(nameof(Closed));
            }
        }
        private readonly ProgressBar _progressBar;
        public IProgressBar ProgressBar => _progressBar;

        private bool _closed;

        internal PopupViewModel(IMainThreadDispatcher mainThreadDispatcher, PopupStyle style, PopupContentFactory contentFactory, string title, IList<DialogPopupButton> buttons)
            : base(mainThreadDispatcher)
        {
            Style = style;
            _progressBar = new ProgressBar(mainThreadDispatcher);
            AutoWidth = style == PopupStyle.Dialog;
            AutoHeight = style == PopupStyle.Dialog;
            _widthRatio = style == PopupStyle.Dialog ? DEFAULT_WIDTH_RATIO_DIALOG : DEFAULT_WIDTH_RATIO_OVERLAY;
            Title = title;
            Buttons = buttons;
            // Each button gets a back reference to this popup.
            foreach (var button in buttons)
            {
                button.Popup = this;
            }
            DismissByTappingOutside = style == PopupStyle.Dialog;
            // The factory runs last, so it receives a popup whose style, title and buttons are
            // already set. Later code null-checks Content.
            Content = contentFactory.Invoke(this);
        }

        public virtual async Task Load()
        {
            if (Content != null)
            {
                Content.SetProgressBar(ProgressBar);
                // When the content has no tracker, the progress bar keeps its own.
                if (Content.ProgressTracker != null)
                {
                    _progressBar.ProgressTracker = Content.ProgressTracker;
                }

                await Content.LoadAsync();
            }
        }

        public void SetLayoutInfo(LayoutInfo layoutInfo)
        {
            _currentLayoutInfo = layoutInfo;
            // WidthRatio depends on the stored layout, so bindings are told to re-read it.
            OnPropertyChanged(nameof(WidthRatio));
            UpdatePopupLayout(layoutInfo);
            _progressBar.LayoutIfNeeded(layoutInfo, AutoWidth ? WIDTH_RATIO_FULLSCREEN : WidthRatio);
        }

        private float CalculateWidthRatio()
        {
            if (AutoWidth)
            {
                return WIDTH_RATIO_FULLSCREEN;
            }
            if (_currentLayoutInfo == null)
            {
                return _widthRatio;
            }
            if (_currentLayoutInfo.DisplayClass == DisplayClass.Small)
            {
                return WIDTH_RATIO_FULLSCREEN;
            }
            // Takes the larger of the minimum-width fraction and the base ratio. With a minimum
            // width of 400 on a 1000-wide screen, 0.4 loses to an overlay's 0.7. With a minimum of
            // 800, the result is 0.8.
            return Math.Max((float)_currentLayoutInfo.GetMinimumPopupWidth() / (float)_currentLayoutInfo.ScreenWidth, _widthRatio);
        }

        protected override void OnChildPopupShown(PopupStyle style)
        {
            // Only overlay children hide this popup's content, and dialogs leave it as it is.
            if (style == PopupStyle.Overlay)
            {
                Content?.OnHidden();
            }
        }

        protected override void OnChildPopupClosed(PopupStyle style)
        {
            if (style == PopupStyle.Overlay)
            {
                Content?.OnShownAgain();
            }
        }

        public virtual void Close()
        {
            Closed = true;
        }

        bool IFormParent.IsDismissable(IFormViewModel formViewModel)
        {
            // A form in a popup can always be dismissed, and dismissing it closes the whole popup.
            return true;
        }
        void IFormParent.Dismiss(IFormViewModel formViewModel)
        {
            Close();
        }

        public override void OnUnload()
        {
            // The progress bar and content unload before the base class does.
            _progressBar.OnUnload();
            Content?.OnUnload();
            base.OnUnload();
        }

    }
}
