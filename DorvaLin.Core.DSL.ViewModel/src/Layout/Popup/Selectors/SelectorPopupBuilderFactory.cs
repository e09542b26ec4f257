/*
 * Builds popups that let the user pick one item or several items from a list, and returns the pick
 * as a SelectorPopupResult. The factory hands out a new fluent builder on each call. The builder
 * collects a caption, item view models and optional button captions, and Build passes them into a
 * popup object. ShowAsync on that popup shows a list widget through the window manager and waits
 * on a TaskCompletionSource that list taps or buttons complete. It then closes the popup and
 * returns the result. An empty item list returns Cancelled without showing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Selectors;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors
{
    /// <summary>
    /// Holds only the two services that it passes to every builder, so builders returned by
    /// separate calls share no selection state.
    /// </summary>
    public class SelectorPopupBuilderFactory : ISelectorPopupBuilderFactory
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;

        public SelectorPopupBuilderFactory(IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager)
        {
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
        }

        /// <summary>
        /// The single-select result carries one TItem. It completes as soon as an item is tapped.
        /// </summary>
        public ISelectorPopupBuilder<TItem> CreateSingleSelect<TItem>()
        {
            return new SingleSelectSelectorPopupBuilder<TItem>(_popupViewModelFactory, _windowManager);
        }

        /// <summary>
        /// The multi-select result carries the checked items as a read-only collection. It
        /// completes only when a button is pressed.
        /// </summary>
        public ISelectorPopupBuilder<TItem, IReadOnlyCollection<TItem>> CreateMultiSelect<TItem>()
        {
            return new MultiSelectSelectorPopupBuilder<TItem>(_popupViewModelFactory, _windowManager);
        }

        /// <summary>
        /// Each fluent method mutates a field and returns this, so calls can chain in any order.
        /// Repeated calls overwrite earlier values, except WithItem, which appends. Build reads the
        /// fields as they are at that moment.
        /// </summary>
        private abstract class SelectorPopupBuilder<TItem, TResult> : ISelectorPopupBuilder<TItem, TResult>
        {
            protected readonly IPopupViewModelFactory PopupViewModelFactory;
            protected readonly IWindowManager WindowManager;

            /// <summary>
            /// Starts empty, and WithCaption turns null into empty, so popups never receive a null
            /// caption from this builder.
            /// </summary>
            protected string Caption = string.Empty;
            /// <summary>
            /// Items keep insertion order and duplicates are not checked. The popup constructors
            /// copy this list with ToList, so WithItem calls made after Build do not change an
            /// already built popup.
            /// </summary>
            protected readonly List<SelectorListItemViewModel> Items = new List<SelectorListItemViewModel>();
            /// <summary>
            /// Stays null unless WithCancelButton is called. CreateButtons skips a null or empty
            /// caption, so by default there is no cancel button.
            /// </summary>
            protected string CancelButtonCaption;
            /// <summary>
            /// Null or empty means no neutral button is added.
            /// </summary>
            protected string NeutralButtonCaption;

            protected SelectorPopupBuilder(IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager)
            {
                PopupViewModelFactory = popupViewModelFactory;
                WindowManager = windowManager;
            }

            public ISelectorPopupBuilder<TItem, TResult> WithCaption(string caption)
            {
                Caption = caption ?? string.Empty;

                return this;
            }

            /// <summary>
            /// Appends one item. The selected flag becomes its initial state.
            /// </summary>
            public ISelectorPopupBuilder<TItem, TResult> WithItem(string caption, TItem item, bool selected = false,
                Action<ISelectorPopupBuilderItemConfigurator> configuratorAction = null)
            {
                SelectorListItemViewModel itemViewModel;

                // The configurator runs synchronously before the item is added. Only that path can
                // set an icon, description or decorations; otherwise the shorter view model
                // constructor is used.
                if (configuratorAction != null)
                {
                    var configurator = new SelectorPopupBuilderItemConfigurator<TItem>(caption, item, selected);

                    configuratorAction(configurator);

                    itemViewModel = configurator.Create();
                }
                else
                {
                    itemViewModel = new SelectorListItemViewModel(caption, item, selected);
                }

                Items.Add(itemViewModel);

                return this;
            }

            public ISelectorPopupBuilder<TItem, TResult> WithCancelButton(string buttonCaption = null)
            {
                // Null or empty falls back to the localized Strings.DialogCancel, so any call to
                // this method guarantees a cancel button.
                CancelButtonCaption = !string.IsNullOrEmpty(buttonCaption) ? buttonCaption : Strings.DialogCancel;

                return this;
            }

            public ISelectorPopupBuilder<TItem, TResult> WithButton(string buttonCaption)
            {
                // Null becomes empty, and empty suppresses the button. As a result,
                // WithButton(null) or WithButton("") removes a neutral button set by an earlier
                // call.
                NeutralButtonCaption = buttonCaption ?? string.Empty;

                return this;
            }

            public abstract ISelectorPopup<TResult> Build();
        }

        /// <summary>
        /// Also implements the single-parameter ISelectorPopupBuilder&lt;TItem&gt;, which is what
        /// CreateSingleSelect returns.
        /// </summary>
        private class SingleSelectSelectorPopupBuilder<TItem> : SelectorPopupBuilder<TItem, TItem>, ISelectorPopupBuilder<TItem>
        {
            public SingleSelectSelectorPopupBuilder(IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager) 
                : base(popupViewModelFactory, windowManager)
            {
            }

            public override ISelectorPopup<TItem> Build()
            {
                return new SingleSelectSelectorPopup<TItem>(PopupViewModelFactory, WindowManager, Caption, Items, CancelButtonCaption, NeutralButtonCaption);
            }
        }

        private class MultiSelectSelectorPopupBuilder<TItem> : SelectorPopupBuilder<TItem, IReadOnlyCollection<TItem>>
        {
            public MultiSelectSelectorPopupBuilder(IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager)
                : base(popupViewModelFactory, windowManager)
            {
            }

            public override ISelectorPopup<IReadOnlyCollection<TItem>> Build()
            {
                return new MultiSelectSelectorPopup<TItem>(PopupViewModelFactory, WindowManager, Caption, Items,
                    CancelButtonCaption, NeutralButtonCaption);
            }
        }

        /// <summary>
        /// Gathers optional extras for one item. Each setter overwrites its field and returns this,
        /// and any field left unset reaches the view model as null.
        /// </summary>
        private class SelectorPopupBuilderItemConfigurator<TItem> : ISelectorPopupBuilderItemConfigurator
        {
            private readonly string _caption;
            private readonly TItem _item;
            private readonly bool _selected;

            private ICrossImage _icon;
            private string _description;
            private RendererFactory _leftDecorationRendererFactory;
            private ICrossImage _rightDecorationIcon;

            public SelectorPopupBuilderItemConfigurator(string caption, TItem item, bool selected)
            {
                _caption = caption;
                _item = item;
                _selected = selected;
            }

            public ISelectorPopupBuilderItemConfigurator SetIcon(ICrossImage icon)
            {
                _icon = icon;

                return this;
            }

            public ISelectorPopupBuilderItemConfigurator SetDescription(string description)
            {
                _description = description;

                return this;
            }

            public ISelectorPopupBuilderItemConfigurator SetLeftDecoration(RendererFactory rendererFactory)
            {
                _leftDecorationRendererFactory = rendererFactory;

                return this;
            }

            public ISelectorPopupBuilderItemConfigurator SetRightDecorationIcon(ICrossImage icon)
            {
                _rightDecorationIcon = icon;

                return this;
            }

            public SelectorListItemViewModel Create()
            {
                return new SelectorListItemViewModel(
                    _caption,
                    _item,
                    _selected,
                    _icon,
                    _description,
                    _leftDecorationRendererFactory,
                    _rightDecorationIcon
                );
            }
        }

        /// <summary>
        /// Completes on the first of three events: an item tap, the neutral button or the cancel
        /// button.
        /// </summary>
        private class SingleSelectSelectorPopup<TItem> : ISelectorPopup<TItem>
        {
            private readonly IPopupViewModelFactory _popupViewModelFactory;
            private readonly IWindowManager _windowManager;
            private readonly string _caption;
            private readonly IReadOnlyList<SelectorListItemViewModel> _items;
            private readonly string _cancelButtonCaption;
            private readonly string _neutralButtonCaption;

            public SingleSelectSelectorPopup(
                IPopupViewModelFactory popupViewModelFactory,
                IWindowManager windowManager,
                string caption,
                IEnumerable<SelectorListItemViewModel> items,
                string cancelButtonCaption,
                string neutralButtonCaption
            )
            {
                _popupViewModelFactory = popupViewModelFactory;
                _windowManager = windowManager;
                _caption = caption;
                _cancelButtonCaption = cancelButtonCaption;
                _neutralButtonCaption = neutralButtonCaption;
                // Snapshots the builder's list so the popup is independent of later builder
                // changes.
                _items = items.ToList();
            }

            public async Task<SelectorPopupResult<TItem>> ShowAsync()
            {
                // With no items there is nothing to choose, so no popup is shown and Cancelled is
                // returned at once.
                if (!_items.Any())
                {
                    return SelectorPopupResult<TItem>.Cancelled;
                }

                var taskCompletionSource = new TaskCompletionSource<SelectorPopupResult<TItem>>();

                // The list reports a tap through this callback. A non-null item's Object is cast
                // back to TItem, and a null item is treated as a cancel.
                var widget = new SelectorListViewModel(_items, item =>
                {
                    var result = item != null
                        ? SelectorPopupResult<TItem>.Selected((TItem)item.Object)
                        : SelectorPopupResult<TItem>.Cancelled;

                    // TrySetResult makes the first completion win. A later tap or button press
                    // after the result is set is ignored instead of throwing.
                    taskCompletionSource.TrySetResult(result);
                });

                // CreateButtons is an iterator, so the button objects are created only when
                // CreateFromWidget enumerates the sequence.
                var popupViewModel = _popupViewModelFactory.CreateFromWidget(widget, new BaseWidgetDefinition(), _caption, CreateButtons(taskCompletionSource));

                _windowManager.ShowPopup(popupViewModel);

                // Suspends until one of the callbacks sets the completion source.
                var result = await InteractableTaskExecutor.YieldAndAwaitAsync(taskCompletionSource);

                // The popup is closed here, after a result exists, so the tap and button callbacks
                // only set the result and do not close it themselves.
                popupViewModel.Close();

                return result;
            }

            /// <summary>
            /// Buttons appear in the order neutral then cancel, each only when its caption is
            /// non-empty. For example, WithCancelButton() alone yields a single Negative button
            /// labelled Strings.DialogCancel, while no button calls yields an empty sequence.
            /// </summary>
            private IEnumerable<DialogPopupButton> CreateButtons(TaskCompletionSource<SelectorPopupResult<TItem>> taskCompletionSource)
            {
                if (!string.IsNullOrEmpty(_neutralButtonCaption))
                {
                    yield return new DialogPopupActionButton(_neutralButtonCaption, DialogPopupButtonType.Neutral, () => taskCompletionSource.TrySetResult(SelectorPopupResult<TItem>.NeutralButtonSelected));
                }

                if (!string.IsNullOrEmpty(_cancelButtonCaption))
                {
                    yield return new DialogPopupActionButton(_cancelButtonCaption, DialogPopupButtonType.Negative, () => taskCompletionSource.TrySetResult(SelectorPopupResult<TItem>.Cancelled));
                }
            }
        }

        /// <summary>
        /// Has no per-item callback. The selection is read from the items' Selected flags only when
        /// OK is pressed.
        /// </summary>
        private class MultiSelectSelectorPopup<TItem> : ISelectorPopup<IReadOnlyCollection<TItem>>
        {
            private readonly IPopupViewModelFactory _popupViewModelFactory;
            private readonly IWindowManager _windowManager;
            private readonly string _caption;
            private readonly IReadOnlyList<SelectorListItemViewModel> _items;
            private readonly string _cancelButtonCaption;
            private readonly string _neutralButtonCaption;

            public MultiSelectSelectorPopup(
                IPopupViewModelFactory popupViewModelFactory,
                IWindowManager windowManager,
                string caption,
                IEnumerable<SelectorListItemViewModel> items,
                string cancelButtonCaption,
                string neutralButtonCaption
            )
            {
                _popupViewModelFactory = popupViewModelFactory;
                _windowManager = windowManager;
                _caption = caption;
                _cancelButtonCaption = cancelButtonCaption;
                _neutralButtonCaption = neutralButtonCaption;
                _items = items.ToList();
            }

            public async Task<SelectorPopupResult<IReadOnlyCollection<TItem>>> ShowAsync()
            {
                if (!_items.Any())
                {
                    return SelectorPopupResult<IReadOnlyCollection<TItem>>.Cancelled;
                }

                var taskCompletionSource = new TaskCompletionSource<SelectorPopupResult<IReadOnlyCollection<TItem>>>();

                // Built without a tap callback, so tapping items never completes the task. Only
                // the buttons do.
                var widget = new SelectorListViewModel(_items);

                var popupViewModel = _popupViewModelFactory.CreateFromWidget(widget, new BaseWidgetDefinition(), _caption, CreateButtons(taskCompletionSource));

                _windowManager.ShowPopup(popupViewModel);

                // Waits until OK, neutral or cancel sets the completion source.
                var result = await InteractableTaskExecutor.YieldAndAwaitAsync(taskCompletionSource);

                popupViewModel.Close();

                return result;
            }

            /// <summary>
            /// OK is always yielded first as the Positive button, so a multi-select popup can
            /// always be confirmed even when no other buttons were configured.
            /// </summary>
            private IEnumerable<DialogPopupButton> CreateButtons(TaskCompletionSource<SelectorPopupResult<IReadOnlyCollection<TItem>>> taskCompletionSource)
            {
                yield return new DialogPopupActionButton(Strings.DialogOkButtonText, DialogPopupButtonType.Positive,
                    () =>
                    {
                        // Filters the snapshot in builder order. For example, with items A
                        // (checked), B and C (checked), the result is [A, C]. With none checked,
                        // the result is an empty array wrapped in Selected, not Cancelled.
                        taskCompletionSource.TrySetResult(SelectorPopupResult<IReadOnlyCollection<TItem>>.Selected(_items
                            .Where(item => item.Selected)
                            .Select(item => (TItem)item.Object)
                            .ToArray()
                        ));
                    }
                );

                // Appears only when WithButton was given a non-empty caption, and it yields
                // NeutralButtonSelected.
                if (!string.IsNullOrEmpty(_neutralButtonCaption))
                {
                    yield return new DialogPopupActionButton(
                        _neutralButtonCaption, DialogPopupButtonType.Neutral, () =>
                            taskCompletionSource.TrySetResult(SelectorPopupResult<IReadOnlyCollection<TItem>>.NeutralButtonSelected));
                }

                // Appears only after WithCancelButton, and it yields the same Cancelled value as
                // the empty-list shortcut.
                if (!string.IsNullOrEmpty(_cancelButtonCaption))
                {
                    yield return new DialogPopupActionButton(
                        _cancelButtonCaption, DialogPopupButtonType.Negative, () =>
                            taskCompletionSource.TrySetResult(SelectorPopupResult<IReadOnlyCollection<TItem>>.Cancelled));
                }
            }
        }
    }
}
