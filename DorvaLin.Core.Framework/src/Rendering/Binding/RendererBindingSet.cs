/*
 * Copies view-model property values onto a renderer by reflection. Bind records pairs of
 * properties taken from simple member-access lambdas, keyed by the view-model property name. Apply
 * subscribes once to the view model's PropertyChanged and pushes every bound value; after that,
 * each change notification pushes only the binding whose name matches. Dispose detaches the
 * handler and drops both references, after which Bind and Apply do nothing.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.Framework.Rendering.Binding
{
    internal class RendererBindingSet<TRenderer, TViewModel> : IRendererBindingSet<TRenderer, TViewModel>, IDisposable
        where TRenderer : class, IBindableRenderer
        where TViewModel : IBaseViewModel
    {
        private BaseViewModel _itemViewModel;
        private IBindableRenderer _renderer;

        /// <summary>
        /// One entry per view-model property, so binding the same source property again replaces
        /// the earlier target.
        /// </summary>
        private readonly IDictionary<string, RendererBinding> _bindings = new Dictionary<string, RendererBinding>();

        private bool _eventHandlerRegistered;

        public RendererBindingSet(BaseViewModel itemViewModel, IBindableRenderer renderer)
        {
            _itemViewModel = itemViewModel;
            _renderer = renderer;
        }

        /// <inheritdoc />
        public void Bind<TProperty>(Expression<Func<TRenderer, TProperty>> targetProperty,
            Expression<Func<TViewModel, TProperty>> sourceProperty)
        {
            if (_itemViewModel == null)
            {
                return;
            }
            // Only a lambda whose body is a plain property access, such as vm => vm.Title, yields
            // a PropertyInfo; anything else is ignored without error.
            var itemViewModelPropertyInfo = (sourceProperty?.Body as MemberExpression)?.Member as PropertyInfo;
            if (string.IsNullOrEmpty(itemViewModelPropertyInfo?.Name))
            {
                return;
            }

            var rendererPropertyInfo = (targetProperty?.Body as MemberExpression)?.Member as PropertyInfo;
            if (string.IsNullOrEmpty(rendererPropertyInfo?.Name))
            {
                return;
            }

            _bindings[itemViewModelPropertyInfo.Name] = new RendererBinding(rendererPropertyInfo,
                itemViewModelPropertyInfo);
        }

        /// <inheritdoc />
        public void Apply()
        {
            // The flag keeps repeated Apply calls from adding the handler more than once.
            if (!_eventHandlerRegistered && _itemViewModel != null)
            {
                _itemViewModel.PropertyChanged += ItemViewModelOnPropertyChanged;
                _eventHandlerRegistered = true;
            }

            if (_itemViewModel != null && _renderer != null)
            {
                foreach (RendererBinding binding in _bindings.Values)
                {
                    // RendererBinding.CopyValue catches any exception, so a failing property
                    // leaves that target unchanged and the remaining bindings still copy.
                    binding.CopyValue(_renderer, _itemViewModel);
                }
            }
        }

        private void ItemViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Notifications with a null property name, or for properties that have no binding, are
            // skipped rather than refreshing everything.
            if (_renderer != null && eventArgs.PropertyName != null &&
                _bindings.TryGetValue(eventArgs.PropertyName, out RendererBinding binding))
            {
                binding.CopyValue(_renderer, _itemViewModel);
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (_eventHandlerRegistered)
            {
                _itemViewModel.PropertyChanged -= ItemViewModelOnPropertyChanged;
                _eventHandlerRegistered = false;
            }

            _bindings.Clear();

            _itemViewModel = null;
            _renderer = null;
        }
    }
}
