/*
 * Wraps a single content widget view model and controls when that content takes part in the
 * lifecycle. Content is loaded only after MarkContentToLoadAutomatically has run, directly or
 * through an early call to ContentLoadInitialAsync or ContentApplyContextAsync. After that, the
 * part's own LoadInitialAsync and ApplyContext pass the content through its load and apply steps.
 * Once the content has applied context, later lifecycle calls such as reload, hide, show and
 * display class changes are forwarded to it. The part can also link its NeedsScroller to the
 * content's value when it is placed in a parent that can scroll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout.Parts
{
    public class PartViewModel : WidgetViewModel<IPartDefinition>, IConditionalScrollingWidgetViewModel
    {
        /// <summary>
        /// Holds either nothing or only _contentWidgetViewModel, and is never null, so _children[0]
        /// is the content whenever Any() is true.
        /// </summary>
        private WidgetViewModel[] _children = Array.Empty<WidgetViewModel>();
        private WidgetViewModel _contentWidgetViewModel;

        /// <summary>
        /// Once true, LoadInitialAsync and ApplyContext start pushing the content through its own
        /// LoadInitialAsync and ApplyContext.
        /// </summary>
        private bool _loadContentAutomatically;
        /// <summary>
        /// Both flags are set in finally blocks, so each content step runs at most once, even if it
        /// throws; _contentApplyContextCalled also decides whether later lifecycle calls reach the
        /// content.
        /// </summary>
        private bool _contentLoadInitialCalled;
        private bool _contentApplyContextCalled;

        #region Properties

        public string Caption => (string) GetPartCaption();
        /// <summary>
        /// A null or empty definition caption falls back to the default part caption resource;
        /// Caption then casts the result to string.
        /// </summary>
        private TranslationProperty GetPartCaption()
        {
            if (string.IsNullOrEmpty(Definition.Caption))
                return Strings.PartsDefaultPartCaption;

            return Definition.Caption;
        }


        public IEnumerable<WidgetViewModel> Children => _children;

        public bool Loaded { get; private set; } = false;
        /// <summary>
        /// Only the first view model becomes content and the rest are dropped; an empty list leaves
        /// the part without content.
        /// </summary>
        public void SetChildren(IReadOnlyList<WidgetViewModel> childWidgetViewModels)
        {
            _contentWidgetViewModel = childWidgetViewModels.FirstOrDefault();
            _children = _contentWidgetViewModel != null ? new[] { _contentWidgetViewModel } : Array.Empty<WidgetViewModel>();
        }

        /// <summary>
        /// Does nothing without content; Loaded turns true here, before the content has actually
        /// loaded.
        /// </summary>
        public void MarkContentToLoadAutomatically()
        {
            if (_contentWidgetViewModel != null)
            {
                _loadContentAutomatically = true;
                Loaded = true;
            }
        }

        /// <summary>
        /// Called before the part's own LoadInitialAsync, this only marks the content for automatic
        /// loading, so LoadInitialAsync finishes the work later; called afterwards, it loads the
        /// content once.
        /// </summary>
        public async Task ContentLoadInitialAsync(IContext context)
        {
            if (!_loadInitialCalled)
            {
                MarkContentToLoadAutomatically();
                return;
            }

            if (_loadInitialCalled && !_contentLoadInitialCalled && _contentWidgetViewModel != null)
            {
                try
                {
                    await _contentWidgetViewModel.LoadInitialAsync(context);
                }
                finally
                {
                    _contentLoadInitialCalled = true;
                }
            }
        }

        public async Task ContentApplyContextAsync(IContext context)
        {
            // It's correct that a ApplyContext also marks the content to be loaded automatically.
            // When no ApplyContext is performed, we'll be loaded using LoadInitialAsync.
            if (!_applyContextCalled)
            {
                MarkContentToLoadAutomatically();
                return;
            }

            // The case where the widget was applied to a ViewFrame.
            try
            {
                if (_applyContextCalled && !_contentApplyContextCalled && _contentWidgetViewModel != null)
                {
                    try
                    {
                        await _contentWidgetViewModel.ApplyContext(context);
                    }
                    finally
                    {
                        _contentApplyContextCalled = true;
                    }
                }
            }
            finally
            {
                // Runs even when the content's ApplyContext throws or there is no content, so
                // Loaded is true once the part itself has applied context.
                Loaded = true;
            }
        }

        #endregion

        #region Parent-Child-Scrolling-Propagation

        private bool _needsScroller = true;
        public bool NeedsScroller
        {
            get { return _needsScroller; }
            // Raises the change notification on every set, even if the value did not change.
            set
            {
                _needsScroller = value;
                OnPropertyChanged(nameof(NeedsScroller));
            }
        }

        private IDisposable _needsScrollerPropertyChain;
        private bool _attachedToChildNeedsScroller;

        /// <summary>
        /// The link is made only once, and only when the single child supports conditional
        /// scrolling; the child is attached first so its NeedsScroller is current before the chain
        /// reads it.
        /// </summary>
        public void OnAttachedToScrollingCapableParent()
        {
            if (_children.Any())
            {
                WidgetViewModel child = _children[0];

                if (child is IConditionalScrollingWidgetViewModel conditionalScrollingWidgetViewModel)
                {
                    if (_attachedToChildNeedsScroller)
                        return;

                    conditionalScrollingWidgetViewModel.OnAttachedToScrollingCapableParent();

                    // Keeps this NeedsScroller and the child's equal in both directions, with the
                    // first update running right to left, from the child's side of the expression.
                    _needsScrollerPropertyChain = PropertyChain.Create(PropertyChainDirection.TwoWay, PropertyChainInitialUpdate.RightToLeft, () => NeedsScroller == conditionalScrollingWidgetViewModel.NeedsScroller);

                    _attachedToChildNeedsScroller = true;
                }
            }
        }

        #endregion

        #region Lifecycle

        private bool _loadInitialCalled;

        public override async Task LoadInitialAsync(IContext context)
        {
            await base.LoadInitialAsync(context);

            // Set after the base call, so ContentLoadInitialAsync calls made before this point
            // only defer the content load.
            _loadInitialCalled = true;

            // The case where we're not applied to a ViewFrame and LoadInitialAsync was only called.
            if (_loadContentAutomatically)
            {
                await ContentLoadInitialAsync(context);
            }
        }

        private bool _applyContextCalled;

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            _applyContextCalled = true;

            // The content is loaded before its context is applied; ContentLoadInitialAsync skips
            // the load if it already ran.
            if (_loadContentAutomatically)
            {
                await ContentLoadInitialAsync(context);
                await ContentApplyContextAsync(context);
            }
        }

        public override void ResetAfterClosingKeptForm()
        {
            base.ResetAfterClosingKeptForm();

            // Like the other overrides below, this forwards to the content only after its
            // ApplyContext has run, so content that never loaded is left alone.
            if (_contentWidgetViewModel != null && _contentApplyContextCalled)
            {
                _contentWidgetViewModel.ResetAfterClosingKeptForm();
            }
        }

        public override void OnDisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass)
        {
            base.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
            
            if (_contentWidgetViewModel != null && _contentApplyContextCalled)
            {
                _contentWidgetViewModel.OnDisplayClassChanged(previousDisplayClass, newDisplayClass);
            }
        }

        public override void OnHidden()
        {
            base.OnHidden();
            
            if (_contentWidgetViewModel != null && _contentApplyContextCalled)
            {
                _contentWidgetViewModel.OnHidden();
            }
        }
        
        public override void OnShownAgain()
        {
            base.OnShownAgain();
            
            if (_contentWidgetViewModel != null && _contentApplyContextCalled)
            {
                _contentWidgetViewModel.OnShownAgain();
            }
        }

        public override void OnBeforeReload()
        {
            base.OnBeforeReload();

            if (_contentWidgetViewModel != null && _contentApplyContextCalled)
            {
                _contentWidgetViewModel.OnBeforeReload();
            }
        }

        public override async Task ReloadAsync()
        {
            await base.ReloadAsync();

            if (_contentWidgetViewModel != null && _contentApplyContextCalled)
            {
                await _contentWidgetViewModel.ReloadAsync();
            }
        }

        public override void OnUnload()
        {
            // The chain is disposed and the content unloaded before both are cleared; after this,
            // _contentWidgetViewModel is null, so later lifecycle calls skip the content.
            _needsScrollerPropertyChain?.Dispose();

            _contentWidgetViewModel?.OnUnload();

            _contentWidgetViewModel = null;
            _children = Array.Empty<WidgetViewModel>();

            base.OnUnload();
        }
        
        #endregion
    }
}
