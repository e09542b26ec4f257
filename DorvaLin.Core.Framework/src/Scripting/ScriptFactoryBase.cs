/*
 * Base for script factories. It holds the services that subclasses need when building contexts.
 * Its two public creation paths differ only in the data context they pass to the abstract
 * ConstructScriptContext. The app-only path uses an empty data context. The form path uses a form
 * data context built from the form's context, the permission owner factory and the definition
 * repository.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Scripting.Data.Context;
using DorvaLin.Core.Framework.Scripting.Library;
using DorvaLin.Core.Framework.Scripting.Modules;
using DorvaLin.Core.Framework.Scripting.Permission;

namespace DorvaLin.Core.Framework.Scripting
{
    public abstract class ScriptFactoryBase : IScriptFactory
    {
        /// <summary>
        /// Protected so subclasses can use them in ConstructScriptContext; the base itself uses
        /// only ScriptPermissionOwnerFactory and DefinitionRepository.
        /// </summary>
        protected readonly ISession Session;
        protected readonly ICorePermissionOwnerRepository CorePermissionOwnerRepository;
        protected readonly IGlobalScriptLibraryRepository GlobalScriptLibraryRepository;
        protected readonly IScriptModuleRepository ScriptModuleRepository;
        protected readonly IScriptPermissionOwnerFactory ScriptPermissionOwnerFactory;
        protected readonly IDefinitionRepository DefinitionRepository;
        protected readonly DorvaLin.Core.Base.Resource.Countries.ICountryRepository CountryRepository;

        /// <summary>
        /// Each subclass builds the actual context from the given data context, app id and feature
        /// flags.
        /// </summary>
        protected abstract IScriptContext ConstructScriptContext(IScriptDataContext dataContext, string inAppId, ScriptOptionalFeatures optionalFeatures);

        protected ScriptFactoryBase(ISession session, ICorePermissionOwnerRepository corePermissionOwnerRepository, IGlobalScriptLibraryRepository globalScriptLibraryRepository, IScriptModuleRepository scriptModuleRepository, IScriptPermissionOwnerFactory scriptPermissionOwnerFactory, IDefinitionRepository definitionRepository, DorvaLin.Core.Base.Resource.Countries.ICountryRepository countryRepository)
        {
            Session = session;
            CorePermissionOwnerRepository = corePermissionOwnerRepository;
            GlobalScriptLibraryRepository = globalScriptLibraryRepository;
            ScriptModuleRepository = scriptModuleRepository;
            ScriptPermissionOwnerFactory = scriptPermissionOwnerFactory;
            DefinitionRepository = definitionRepository;
            CountryRepository = countryRepository;
        }

        /// <summary>
        /// The default features here are None, so the app-only path turns on nothing unless asked.
        /// </summary>
        public IScriptContext CreateScriptContext(string inAppId, ScriptOptionalFeatures optionalFeatures = ScriptOptionalFeatures.None)
        {
            var dataContext = new ScriptEmptyDataContext();
            return ConstructScriptContext(dataContext, inAppId, optionalFeatures);
        }

        /// <summary>
        /// Unlike the app-only overload, this one defaults to the DataContext feature;
        /// ScriptContextRepository passes its flags explicitly.
        /// </summary>
        public IScriptContext CreateScriptContext(IContext formContext, string inAppId, ScriptOptionalFeatures optionalFeatures = ScriptOptionalFeatures.DataContext)
        {
            var dataContext = new ScriptFormDataContext(ScriptPermissionOwnerFactory, DefinitionRepository, formContext);
            return ConstructScriptContext(dataContext, inAppId, optionalFeatures);
        }
    }
}
