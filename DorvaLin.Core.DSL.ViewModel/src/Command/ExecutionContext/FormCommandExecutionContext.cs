/*
 * Command execution context for commands started from a form, optionally from one of its widgets.
 * TryGetSourceObject runs a fixed sequence of type tests and returns the first non-null match: the
 * form context's primary data object, its primary view object, a primary context item of the
 * requested type, an accessor over the primary data-object item, the widget itself, then a form
 * parameter. A branch whose lookup fails does not end the search; later tests still run, and null
 * with false comes back when none succeeds.
 */
using System.Reflection;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext
{
    public class FormCommandExecutionContext : ICommandExecutionContext
    {
        public IFormViewModel SourceForm { get; }
        public WidgetViewModel SourceWidget { get; }

        public FormCommandExecutionContext(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            SourceForm = sourceForm;
            SourceWidget = sourceWidget;
        }

        public bool TryGetSourceObject<TSourceObject>(out TSourceObject sourceObject) where TSourceObject : class
        {
            sourceObject = GetSourceObject<TSourceObject>();
            return sourceObject != null;
        }

        private TSourceObject GetSourceObject<TSourceObject>()
            where TSourceObject : class
        {
            // Exact equality, so subtypes of ICoreDataObject skip this branch; a failed lookup
            // falls through instead of returning.
            if (typeof (ICoreDataObject) == typeof (TSourceObject))
            {
                if (TryGetCoreDataObject(out var coreDataObject))
                    return (TSourceObject) coreDataObject;
            }

            if (typeof (ICoreViewObject) == typeof (TSourceObject))
            {
                if (TryGetCoreViewObject(out var coreViewObject))
                    return (TSourceObject) coreViewObject;
            }

            // Opposite direction to the widget check: here the requested type must itself be an
            // IContextItem type, and the primary item is then cast with as, so a primary item of
            // another type yields null.
            if (typeof (IContextItem).GetTypeInfo().IsAssignableFrom(typeof (TSourceObject).GetTypeInfo()))
            {
                if (TryGetContextItem<TSourceObject>(out var contextItem))
                {
                    return contextItem;
                }
            }

            if (typeof (ICompleteCoreDataObjectAccessor) == typeof (TSourceObject))
            {
                if (TryGetCompleteCoreDataObjectAccessor(out var accessor))
                    return (TSourceObject) accessor;
            }

            // Any type the widget's runtime type is assignable to matches, so a request for
            // WidgetViewModel or object returns the widget whenever one is set.
            if (SourceWidget != null && typeof (TSourceObject).GetTypeInfo().IsAssignableFrom(SourceWidget.GetType().GetTypeInfo()))
            {
                return (TSourceObject) (object) SourceWidget;
            }

            // Reached only when nothing earlier matched; the parameter is looked up by the
            // requested type and whatever GetParameter returns becomes the result.
            if (SourceForm?.Parameters != null && typeof (IFormParameter).GetTypeInfo().IsAssignableFrom(typeof (TSourceObject).GetTypeInfo()))
            {
                return (TSourceObject) (object) SourceForm.Parameters.GetParameter(typeof (TSourceObject));
            }

            return null;
        }

        private bool TryGetCoreDataObject(out ICoreDataObject coreDataObject)
        {
            coreDataObject = null;
            // The ?. also covers a primary item that is found but null.
            if (SourceForm?.Context != null && SourceForm.Context.TryGetPrimary(out IContextItemWithDataObject contextItemWithDataObject))
            {
                coreDataObject = contextItemWithDataObject?.DataObject;
            }

            return coreDataObject != null;
        }

        private bool TryGetCoreViewObject(out ICoreViewObject coreViewObject)
        {
            coreViewObject = null;
            // The view object is the View of the primary ViewContentMassDataContextItem.
            if (SourceForm?.Context != null && SourceForm.Context.TryGetPrimary(out ViewContentMassDataContextItem viewContentMassDataContextItem))
            {
                coreViewObject = viewContentMassDataContextItem?.View;
            }

            return coreViewObject != null;
        }

        private bool TryGetContextItem<TSourceObject>(out TSourceObject contextItem)
            where TSourceObject : class
        {
            contextItem = null;
            if (SourceForm?.Context != null && SourceForm.Context.TryGetPrimary(out IContextItem genericContextItem))
            {
                contextItem = genericContextItem as TSourceObject;
            }

            return contextItem != null;
        }

        private bool TryGetCompleteCoreDataObjectAccessor(out ICompleteCoreDataObjectAccessor accessor)
        {
            accessor = null;

            // Unlike TryGetCoreDataObject, this succeeds as soon as a primary item is found, even
            // if its DataObject is null, because the accessor is handed the item rather than its
            // data object.
            if (SourceForm?.Context != null && SourceForm.Context.TryGetPrimary(out IContextItemWithDataObject contextItemWithDataObject))
            {
                accessor = new CompleteCoreDataObjectFromContextItemAccessor(contextItemWithDataObject);
            }

            return accessor != null;
        }

    }

}
