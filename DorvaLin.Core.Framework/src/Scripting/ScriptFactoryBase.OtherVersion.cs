/*
 * Builds script contexts and instances for a concrete engine. Each CreateScriptContext overload
 * picks a data context: a new dynamic one, a form one, a partial or full data object one, or the
 * one of an existing context. It then passes that context, an app id and optional features to the
 * abstract ConstructScriptContext. CreateScriptInstance hands source and a typed context to
 * ConstructScriptInstance. The factory also builds the change listener for a script property from
 * its inputs and module imports.
 */
using System.Collections.Generic;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Scripting.Data;
using DorvaLin.Core.Framework.Scripting.Data.Context;
using DorvaLin.Core.Framework.Scripting.Evaluators.Listeners;
using DorvaLin.Core.Framework.Scripting.Library;
using DorvaLin.Core.Framework.Scripting.Modules;
using DorvaLin.Core.Framework.Scripting.Permission;

namespace DorvaLin.Core.Framework.Scripting
{
    public abstract class ScriptFactoryBase<TScriptValueType, TScriptSourceType> : IScriptFactory
    {
        #region Fields

        protected readonly ISession Session;
        protected readonly ICorePermissionOwnerRepository CorePermissionOwnerRepository;
        protected readonly IGlobalScriptLibraryRepository GlobalScriptLibraryRepository;
        protected readonly IScriptModuleRepository ScriptModuleRepository;
        protected readonly IScriptPermissionOwnerFactory ScriptPermissionOwnerFactory;
        protected readonly IDefinitionRepository DefinitionRepository;

        #endregion

        #region Constructor

        protected ScriptFactoryBase(ISession session, ICorePermissionOwnerRepository corePermissionOwnerRepository,
            IGlobalScriptLibraryRepository globalScriptLibraryRepository, IScriptModuleRepository scriptModuleRepository, 
            IScriptPermissionOwnerFactory scriptPermissionOwnerFactory, IDefinitionRepository definitionRepository)
        {
            Session = session;
            CorePermissionOwnerRepository = corePermissionOwnerRepository;
            GlobalScriptLibraryRepository = globalScriptLibraryRepository;
            ScriptModuleRepository = scriptModuleRepository;
            ScriptPermissionOwnerFactory = scriptPermissionOwnerFactory;
            DefinitionRepository = definitionRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each call returns a new, empty dynamic data context, so every context made by the
        /// two-argument overload gets its own.
        /// </summary>
        public IScriptDynamicDataContext CreateDynamicDataContext()
        {
            return new ScriptDynamicDataContext(ScriptPermissionOwnerFactory);
        }

        public IScriptContext CreateScriptContext(string inAppId, ScriptOptionalFeatures optionalFeatures = ScriptOptionalFeatures.None)
        {
            return CreateScriptContext(CreateDynamicDataContext(), inAppId, optionalFeatures);
        }

        public IScriptContext CreateScriptContext(IScriptDynamicDataContext dataContext, string inAppId,
            ScriptOptionalFeatures optionalFeatures = ScriptOptionalFeatures.None)
        {
            return ConstructScriptContext(dataContext, inAppId, optionalFeatures);
        }

        public IScriptContext CreateScriptContext(IContext formContext, string inAppId,
            ScriptOptionalFeatures optionalFeatures = ScriptOptionalFeatures.None)
        {
            var dataContext = new ScriptFormDataContext(ScriptPermissionOwnerFactory, DefinitionRepository, formContext);
            return ConstructScriptContext(dataContext, inAppId, optionalFeatures);
        }

        /// <summary>
        /// isPartialDataObject selects the partial data object context, and false selects the full
        /// one. The app id comes from the object's type definition and is null when the object has
        /// none.
        /// </summary>
        public IScriptContext CreateScriptContext(ICoreDataObject coreDataObject, bool isPartialDataObject,
            ScriptOptionalFeatures optionalFeatures = ScriptOptionalFeatures.None)
        {
            IScriptDataContext dataContext;
            if (isPartialDataObject)
                dataContext = new ScriptPartialDataObjectContext(ScriptPermissionOwnerFactory, coreDataObject);
            else
                dataContext = new ScriptCoreDataObjectContext(ScriptPermissionOwnerFactory, coreDataObject);

            return ConstructScriptContext(dataContext, coreDataObject.ObjectTypeDefinition?.AppId, optionalFeatures);
        }

        /// <summary>
        /// Builds a sibling that shares the source's data context and app id, as ScriptInstanceBase
        /// does when its context is busy. Optional features carry over only when the source is a
        /// ScriptContextBase with the same type arguments; otherwise they fall back to None.
        /// </summary>
        public IScriptContext CreateScriptContext(IScriptContext sourceScriptContext)
        {
            var typedScriptContext = sourceScriptContext as ScriptContextBase<TScriptValueType, TScriptSourceType>;
            return ConstructScriptContext(sourceScriptContext.DataContext, sourceScriptContext.InAppId,
                typedScriptContext?.OptionalFeatures ?? ScriptOptionalFeatures.None);
        }

        /// <summary>
        /// A context of another engine type casts to null and is passed on as null.
        /// </summary>
        public IScriptInstance CreateScriptInstance(string source, IScriptContext scriptContext)
        {
            var typedScriptContext = scriptContext as ScriptContextBase<TScriptValueType, TScriptSourceType>;
            return ConstructScriptInstance(source, typedScriptContext);
        }

        /// <summary>
        /// A null property ends in the shared null listener. Otherwise the collected listeners go
        /// to Combine with a CombiningScriptChangeListener factory, and a null result also falls
        /// back to the null listener.
        /// </summary>
        public IScriptChangeListener CreateScriptChangeListener(IScriptContext scriptContext,
            IScriptProperty scriptProperty)
        {
            // Listen for changes associated with this script change
            if (scriptProperty != null)
            {
                var listeners = CollectScriptChangeListeners(scriptContext, scriptProperty);
                return listeners.Combine(combinedListeners => new CombiningScriptChangeListener(combinedListeners)) ?? NullScriptChangeListener.Instance;
            }

            return NullScriptChangeListener.Instance;
        }

        /// <summary>
        /// Lazy iterator, so nothing is created until it is enumerated. Inputs add one listener,
        /// and each import adds one only when the module repository can create it.
        /// </summary>
        private IEnumerable<IScriptChangeListener> CollectScriptChangeListeners(IScriptContext scriptContext,
            IScriptProperty scriptProperty)
        {
            // Check if scripting inputs
            if (scriptProperty.Inputs != null)
            {
                yield return new ScriptInputsChangeListener(scriptContext, scriptProperty.Inputs);
            }

            // Check if scripting imports
            if (scriptProperty.Imports != null)
            {
                foreach (var import in scriptProperty.Imports)
                {
                    if (ScriptModuleRepository.TryCreateModuleChangeListener(import, out var changeListener))
                    {
                        yield return changeListener;
                    }
                }
            }
        }

        /// <summary>
        /// Every CreateScriptContext overload ends here, and subclasses create the engine-specific
        /// context.
        /// </summary>
        protected abstract IScriptContext<TScriptValueType, TScriptSourceType> ConstructScriptContext(
            IScriptDataContext dataContext, string inAppId, ScriptOptionalFeatures optionalFeatures);

        protected abstract IScriptInstance ConstructScriptInstance(string source,
            IScriptContext<TScriptValueType, TScriptSourceType> scriptContext);

        #endregion
    }
}
