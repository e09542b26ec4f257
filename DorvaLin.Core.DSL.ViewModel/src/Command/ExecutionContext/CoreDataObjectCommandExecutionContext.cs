/*
 * Command execution context built around a single core data object and an optional widget, never a
 * form. TryGetSourceObject answers requests by type: ICoreDataObject returns the object itself,
 * ICompleteCoreDataObjectAccessor returns an accessor chosen by whether the object is partial, and
 * any type the widget's runtime type can be assigned to returns the widget. Anything else, or a
 * null data object with no matching widget, gives null and false.
 */
using System.Reflection;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext
{
    public class CoreDataObjectCommandExecutionContext : ICommandExecutionContext
    {
        private readonly ICoreDataObject _coreDataObject;

        /// <summary>
        /// Always null, so ExecuteWithProgressAsync on this context awaits the action directly.
        /// </summary>
        public IFormViewModel SourceForm => null;
        public WidgetViewModel SourceWidget { get; }

        /// <summary>
        /// Chains with a null widget, so only the two data object requests can succeed.
        /// </summary>
        public CoreDataObjectCommandExecutionContext(ICoreDataObject coreDataObject)
            : this(null, coreDataObject)
        {
        }

        public CoreDataObjectCommandExecutionContext(WidgetViewModel sourceWidget, ICoreDataObject coreDataObject)
        {
            SourceWidget = sourceWidget;
            _coreDataObject = coreDataObject;
        }

        public bool TryGetSourceObject<TSourceObject>(out TSourceObject sourceObject) where TSourceObject : class
        {
            sourceObject = GetSourceObject<TSourceObject>();

            return sourceObject != null;
        }

        private TSourceObject GetSourceObject<TSourceObject>()
            where TSourceObject : class
        {
            // Exact type equality, not assignability: a request for a subtype or supertype of
            // ICoreDataObject skips this branch and falls through to the widget check.
            if (_coreDataObject != null && typeof (TSourceObject) == typeof (ICoreDataObject))
            {
                return (TSourceObject) _coreDataObject;
            }

            if (_coreDataObject != null && typeof (TSourceObject) == typeof (ICompleteCoreDataObjectAccessor))
            {
                // For a partial object the accessor receives only its object type and GGUID, not
                // the object; otherwise the object is wrapped as is. The (object) cast is needed
                // because a concrete class cannot be cast straight to the type parameter.
                if (_coreDataObject.IsPartial)
                    return (TSourceObject) (object) new CompleteCoreDataObjectDownloaderAccessor(_coreDataObject.ObjectType, _coreDataObject.GGUID);
                return (TSourceObject) (object) new StaticCompleteCoreDataObjectAccessor(_coreDataObject);
            }

            // Tests against the widget's runtime type, so asking for any base class or interface
            // of that widget also returns it.
            if (SourceWidget != null && typeof(TSourceObject).GetTypeInfo().IsAssignableFrom(SourceWidget.GetType().GetTypeInfo()))
            {
                return (TSourceObject) (object) SourceWidget;
            }

            return null;
        }

        /// <summary>
        /// Accessor for an object that is already complete: GetAsync ignores the repository and
        /// returns the held object in an already completed task.
        /// </summary>
        private class StaticCompleteCoreDataObjectAccessor : ICompleteCoreDataObjectAccessor
        {
            private readonly ICoreDataObject _coreDataObject;

            public StaticCompleteCoreDataObjectAccessor(ICoreDataObject coreDataObject)
            {
                _coreDataObject = coreDataObject;
            }

            public System.Threading.Tasks.Task<ICoreDataObject> GetAsync(IDataObjectRepository dataObjectRepository)
            {
                return System.Threading.Tasks.Task.FromResult(_coreDataObject);
            }
        }
    }


}
