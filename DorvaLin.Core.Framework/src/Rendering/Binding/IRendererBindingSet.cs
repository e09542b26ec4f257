/*
 * A binding set for one renderer type and one view model type. Bind pairs a renderer property with
 * a view model property of the same TProperty, so mismatched types fail to compile. Apply is a
 * separate call.
 */
using System;
using System.Linq.Expressions;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.Framework.Rendering.Binding
{
    public interface IRendererBindingSet<TRenderer, TViewModel>
        where TRenderer : class, IBindableRenderer
        where TViewModel : IBaseViewModel
    {

        void Bind<TProperty>(Expression<Func<TRenderer, TProperty>> targetProperty, Expression<Func<TViewModel, TProperty>> sourceProperty);
        void Apply();

    }
}
