/*
 * Wraps a data object that belongs to a parent data object and adds parent-related state on top of
 * the base CoreDataObject. Newness is tracked twice. One is a flag that the parent clears through
 * OnAddedToParent once the object is attached. The other is IsPersisted, which is fixed at
 * construction. Editability follows the parent, and dirty marking is passed on to the parent's
 * dependent-object collection for this object's type.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    internal class DependentCoreDataObject : CoreDataObject, IDependentCoreDataObject
    {
        /// <summary>
        /// Set from the constructor's isNew and cleared only by OnAddedToParent; IsNew combines it
        /// with the base class's own newness.
        /// </summary>
        private bool _isNewDependentDataObject;
        
        public ICoreDataObject Parent { get; }

        public override bool IsNew => base.IsNew || _isNewDependentDataObject;

        public bool IsPersisted { get; }

        public override bool Editable => Parent.Editable;

        // ReSharper disable once TooManyDependencies
        public DependentCoreDataObject(ISession session,
            IVirtualFieldHandlerRepository virtualFieldHandlerRepository,
            ISuggestionProviderRepository suggestionProviderRepository,
            IScriptContextRepository scriptContextRepository,
            IScriptEvaluatorFactory scriptEvaluatorFactory,
            ICoreDataObjectPartFactory coreDataObjectPartFactory,
            IDataObject dataObjectToWrap,
            bool isPartial,
            bool isNew,
            IObjectTypeDefinition objectTypeDefinition,
            ICoreDataObject parentDataObject,
            IEnumerable<ICoreDataObjectListener> coreDataObjectListeners) 
            : base(session,
                virtualFieldHandlerRepository,
                suggestionProviderRepository,
                scriptContextRepository,
                scriptEvaluatorFactory, 
                coreDataObjectPartFactory,
                dataObjectToWrap,
                isPartial, 
                objectTypeDefinition,
                coreDataObjectListeners)
        {
            _isNewDependentDataObject = isNew; 
            // Unlike the newness flag, this never changes after construction, so an object created
            // as new stays unpersisted even after OnAddedToParent runs.
            IsPersisted = !isNew;
            Parent = parentDataObject;
            // Listeners hear OnParentSet only when a parent was supplied; an object built without
            // a parent raises no notification.
            if (Parent != null)
            {
                NotifyListenersOnParentSet();
            }
        }

        private void NotifyListenersOnParentSet()
        {
            foreach (var listener in Listeners)
            {
                listener.OnParentSet(this);
            }
        }

        public void MarkAsDirty()
        {
            // Does nothing when there is no parent, or when the parent holds no dependent-object
            // collection for this object's type.
            if (Parent != null && Parent.DependentObjects.TryGetDependentObjectCollection(ObjectType, out var dependentCoreObjects))
            {
                dependentCoreObjects.MarkDirtyObject(this);
            }
        }

        public void OnAddedToParent()
        {
            _isNewDependentDataObject = false;
        }
    }
}
