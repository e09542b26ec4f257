/*
 * Holds one form view model in a layout slot and tracks whether it is loaded, visible and ready.
 * SetForm swaps forms: it detaches the previous form and, unless that form was marked kept, hides
 * and unloads it. The Form setter then rebuilds property chains that tie the container's size,
 * background color and scroller flag to the new form and its root widget. LoadIfNeededAsync loads
 * the form once it is visible or allowed to load while hidden, then marks it loaded and derives
 * the app id, header content and header visibility. Ready and HeaderVisible notifications are
 * raised through the main-thread dispatcher.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.Framework.Layout
{
    internal class FormContainer : BaseViewModel, IManageableFormContainer
    {
        public bool Loaded
        {
            get => _loaded;
            private set
            {
                _loaded = value;
                UpdateReadyState();
            }
        }

        public IFormViewModel Form
        {
            get => _form;
            private set
            {
                // _form is assigned before the hooks run so that OnBeforeFormChanged and
                // OnAfterFormChanged read the new form; the first hook runs before listeners hear
                // of the change and the second after.
                _form = value;
                OnBeforeFormChanged();
                OnPropertyChanged(nameof(Form));
                OnAfterFormChanged();
                UpdateReadyState();
            }
        }

        public bool Ready
        {
            get => _ready;
            private set
            {
                // Repeated assignments return here, so no redundant notification is dispatched.
                if (_ready == value)
                    return;
                _ready = value;
                // The notification is posted through the dispatcher, since Ready can change in the
                // continuation of LoadAsync.
                _mainThreadDispatcher.Invoke(() => OnPropertyChanged(nameof(Ready)));
            }
        }

        private bool _visible = true;

        public bool Visible
        {
            get => _visible;
            private set
            {
                _visible = value;
                UpdateReadyState();
            }
        }

        private bool _scrollerEnabled = true;

        public bool ScrollerEnabled
        {
            get => _scrollerEnabled;
            set
            {
                _scrollerEnabled = value;
                OnPropertyChanged(nameof(ScrollerEnabled));
            }
        }

        public CrossSizeRequest RequestedSize
        {
            get => _requestedSize;
            set
            {
                _requestedSize = value;
                OnPropertyChanged(nameof(RequestedSize));
            }
        }

        public Color? BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                if (_backgroundColor == value)
                    return;
                _backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        public NavigationFlags SourceNavigationFlags { get; set; }
        public float Ratio { get; private set; }
        public bool ShouldLoadWhenHidden { get; private set; }
        public IHeaderContent HeaderContent { get; set; }

        /// <summary>
        /// Defaults to the shared NullProgressBar instance instead of null.
        /// </summary>
        public IProgressBar ProgressBar { get; set; } = NullProgressBar.Instance;

        public string AppId { get; private set; } = string.Empty;

        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private IFormParent _formParent;
        /// <summary>
        /// Set when a load starts and cleared by SetForm, so each form is loaded at most once
        /// through LoadIfNeededAsync.
        /// </summary>
        private bool _loadingRequested;
        /// <summary>
        /// Describes the current form and is read when that form is removed; kept forms are only
        /// detached, never hidden or unloaded here.
        /// </summary>
        private bool _isKeptForm;
        /// <summary>
        /// Disposables returned by PropertyChain.Create; each is disposed before its chain is
        /// rebuilt, and all four are disposed in OnUnload.
        /// </summary>
        private IDisposable _scrollerEnabledPropertyChain;
        private IDisposable _requestedSizePropertyChain;
        private IDisposable _backgroundColorPropertyChain;
        private bool _loaded;
        private IFormViewModel _form;
        private bool _ready;
        private CrossSizeRequest _requestedSize;
        private Color? _backgroundColor;
        private IDisposable _headerVisibilityPropertyChain;
        /// <summary>
        /// Whether the surrounding layout shows headers; a header-provider root widget can show its
        /// header even when this is false.
        /// </summary>
        private bool _headersVisibleInCurrentLayout;
        private bool _hasHeader;
        private bool _formHeaderVisible = true;

        public FormContainer(IMainThreadDispatcher mainThreadDispatcher, IFormParent formParent)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _formParent = formParent;
            _loaded = false;
        }

        public void SetForm(IFormViewModel formViewModel, bool isFormPreloaded, bool isKeptForm)
        {
            // Ready is cleared first because UpdateReadyState returns early while Ready is true,
            // so without this the new form could never re-evaluate readiness.
            Ready = false;
            if (Form != null)
            {
                // Passing true sets Form to null, which resets RequestedSize and BackgroundColor
                // to null and ScrollerEnabled to true before the new form arrives.
                RemoveCurrentForm(true);
            }

            // Written to the field, not the Loaded setter, so readiness is evaluated once, by the
            // Form setter. For example, a preloaded form in a visible container becomes Ready as
            // soon as it is assigned.
            _loaded = isFormPreloaded;
            Form = formViewModel;
            Form?.AttachToParent(_formParent);
            _isKeptForm = isKeptForm;
            // Cleared so that LoadIfNeededAsync can load the new form.
            _loadingRequested = false;

            // A preloaded form will not pass through LoadAsync, so its header is derived here.
            if (Loaded)
                UpdateHeader();
        }

        private void RemoveCurrentForm(bool clearFormProperty)
        {
            // The form is captured first because clearing the property would otherwise lose the
            // reference needed for detaching.
            IFormViewModel currentForm = Form;
            if (currentForm == null)
                return;

            if (clearFormProperty)
                Form = null;

            currentForm.DetachFromParent(_formParent);
            if (!_isKeptForm)
            {
                currentForm.OnHidden();
                currentForm.OnUnload();
            }
        }

        private void OnBeforeFormChanged()
        {
            _requestedSizePropertyChain?.Dispose();
            _requestedSizePropertyChain = null;

            // The chain is built with right-to-left direction and initial update from a comparison
            // of the container's RequestedSize with the root widget's; without a resizable root
            // the size is cleared.
            if (Form?.RootWidget is IResizableWidgetViewModel rootWidget)
            {
                _requestedSizePropertyChain = PropertyChain.Create(
                    PropertyChainDirection.RightToLeft,
                    PropertyChainInitialUpdate.RightToLeft,
                    () => RequestedSize == rootWidget.RequestedSize);
            }
            else
                RequestedSize = null;
        }

        private void OnAfterFormChanged()
        {
            _backgroundColorPropertyChain?.Dispose();
            _backgroundColorPropertyChain = null;

            if (Form != null)
            {
                // Builds by hand an expression equal to BackgroundColor == Form.BackgroundColor,
                // reading Form through the Form property on this instead of a captured local, and
                // comparing with the Color equality operator; liftToNull is false, so the result
                // stays a bool.
                _backgroundColorPropertyChain = PropertyChain.Create(
                    PropertyChainDirection.RightToLeft,
                    PropertyChainInitialUpdate.RightToLeft,
                    Expression.Lambda<Func<bool>>(
                        Expression.Equal(
                            Expression.Property(Expression.Constant(this), nameof(BackgroundColor)),
                            Expression.Property(Expression.Property(Expression.Constant(this), nameof(Form)), nameof(Form.BackgroundColor)),
                        false,
                        typeof(Color).GetMethod("op_Equality", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(Color), typeof(Color) }, null)
                        ),
                    Array.Empty<ParameterExpression>()));
            }
            else
                BackgroundColor = null;

            _scrollerEnabledPropertyChain?.Dispose();
            _scrollerEnabledPropertyChain = null;

            // Notified on every assignment as root, including a form that is set again.
            if (Form?.RootWidget is IRootAwareWidgetViewModel rootAwareWidget)
                rootAwareWidget.OnAssignedAsRoot();

            if (Form?.RootWidget is IConditionalScrollingWidgetViewModel conditionalRootScrollingWidget)
            {
                // Only conditional scrolling roots are told about the scrolling parent and have
                // their NeedsScroller linked to ScrollerEnabled; other roots get a scroller.
                conditionalRootScrollingWidget.OnAttachedToScrollingCapableParent();
                _scrollerEnabledPropertyChain = PropertyChain.Create(
                    PropertyChainDirection.RightToLeft,
                    PropertyChainInitialUpdate.RightToLeft,
                    () => ScrollerEnabled == conditionalRootScrollingWidget.NeedsScroller);
            }
            else
                ScrollerEnabled = true;
        }

        /// <summary>
        /// Ready only ever goes from false to true here. Once set, losing Loaded or Visible does
        /// not clear it. Only SetForm resets it, before setting a form.
        /// </summary>
        private void UpdateReadyState()
        {
            if (Ready)
                return;

            // Example: with Loaded true, Visible false and a form set, this yields false; a later
            // SetVisible(true) runs this again and yields true.
            Ready = Loaded && Visible && Form != null;
        }

        public async Task LoadIfNeededAsync()
        {
            if (ShouldLoad())
            {
                // The flag is set before awaiting, so a second call during the load finds
                // ShouldLoad false and does not start another load.
                _loadingRequested = true;
                await LoadAsync();
            }
        }

        private bool ShouldLoad()
        {
            return Form != null && !Loaded && !_loadingRequested && (Visible || ShouldLoadWhenHidden);
        }

        private async Task LoadAsync()
        {
            IFormViewModel form = Form;
            await form.LoadAsync(true, true);

            // If SetForm replaced the form during the await, or the form was unloaded, the result
            // is dropped and the container is not marked loaded.
            if (form != Form || form.Unloaded)
                return;

            Loaded = true;
            UpdateHeader();
        }

        public bool HeaderVisible { get; private set; }

        private bool FormHeaderVisible
        {
            get => _formHeaderVisible;
            set
            {
                _formHeaderVisible = value;
                UpdateHeaderVisibility();
            }
        }

        public void SetHeaderVisibilityFromLayout(bool headersVisible)
        {
            _headersVisibleInCurrentLayout = headersVisible;
            UpdateHeaderVisibility();
        }

        private void UpdateHeaderVisibility()
        {
            bool isHeaderProviderRoot = Form?.RootWidget is IHeaderProviderWidgetViewModel;
            // Example: layout hides headers, the root is a header provider, the form has a header
            // and its visibility is true, so the header shows; if the form has no header it never
            // shows.
            bool headerVisibility = (_headersVisibleInCurrentLayout || isHeaderProviderRoot) && _hasHeader && _formHeaderVisible;
            if (headerVisibility == HeaderVisible)
                return;
            HeaderVisible = headerVisibility;
            _mainThreadDispatcher.Invoke(() => OnPropertyChanged(nameof(HeaderVisible)));
        }

        private void UpdateHeader()
        {
            // Falls back to the fixed id when there is no form or the form has no InAppId.
            AppId = Form?.InAppId ?? "smartdesign.base";

            if (Form?.RootWidget is IHeaderProviderWidgetViewModel)
                UpdateHeaderFromHeaderProvider((IHeaderProviderWidgetViewModel) Form.RootWidget);
            else
                UpdateHeaderFromFormHeader();

            _headerVisibilityPropertyChain?.Dispose();
            _headerVisibilityPropertyChain = null;
            // Reset through the field, so no visibility update happens here; when the form has a
            // header, the new chain links FormHeaderVisible to the header's Visibility.
            _formHeaderVisible = true;

            if (Form?.Header != null)
            {
                HeaderViewModel header = Form.Header;
                _headerVisibilityPropertyChain = PropertyChain.Create(
                    PropertyChainDirection.RightToLeft,
                    PropertyChainInitialUpdate.RightToLeft,
                    () => FormHeaderVisible == header.Visibility);
            }
        }

        private void UpdateHeaderFromHeaderProvider(IHeaderProviderWidgetViewModel headerProvider)
        {
            HeaderContent = headerProvider.HeaderContent;
            // The content comes from the root widget, but whether a header exists still depends on
            // the form having a Header.
            _hasHeader = Form?.Header != null;
            UpdateHeaderVisibility();
        }

        private void UpdateHeaderFromFormHeader()
        {
            if (Form?.Header != null)
            {
                _hasHeader = true;
                HeaderContent = Form.Header.Content;
            }
            else
            {
                _hasHeader = false;
                // Without a header, content is an empty CustomHeaderContent built with null
                // arguments, not null.
                HeaderContent = new CustomHeaderContent(null, null);
            }
            UpdateHeaderVisibility();
        }

        public void SetVisible(bool visible)
        {
            // Goes through the setter so readiness is re-evaluated; loading is not started here,
            // as LoadIfNeededAsync reads Visible only when called.
            Visible = visible;
        }

        public void SetRatio(float ratio)
        {
            Ratio = ratio;
        }

        public void SetShouldLoadWhenHidden(bool shouldLoadWhenHidden)
        {
            ShouldLoadWhenHidden = shouldLoadWhenHidden;
        }

        public void DetachForm()
        {
            // Unlike SetForm, this clears the property without detaching, hiding or unloading the
            // form, and leaves Ready unchanged.
            Form = null;
        }

        public override void OnUnload()
        {
            // All chains are disposed before the form is removed.
            _scrollerEnabledPropertyChain?.Dispose();
            _scrollerEnabledPropertyChain = null;
            _requestedSizePropertyChain?.Dispose();
            _requestedSizePropertyChain = null;
            _backgroundColorPropertyChain?.Dispose();
            _backgroundColorPropertyChain = null;
            _headerVisibilityPropertyChain?.Dispose();
            _headerVisibilityPropertyChain = null;

            // Passing false leaves the Form property untouched, so no change hooks or
            // notifications run; the field is cleared directly afterwards.
            RemoveCurrentForm(false);
            _form = null;
            _formParent = null;

            base.OnUnload();
        }
    }
}
