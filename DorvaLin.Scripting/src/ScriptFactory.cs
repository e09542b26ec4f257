/*
 * Builds script contexts for the framework: ScriptFactoryBase holds the session and repositories,
 * and each call to ConstructScriptContext combines them with the caller's data context, in-app id
 * and optional features into a new ScriptContext.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Caching;
using DorvaLin.Core.Framework.Scripting.Data.Context;
using DorvaLin.Core.Framework.Scripting.Library;
using DorvaLin.Core.Framework.Scripting.Modules;
using DorvaLin.Core.Framework.Scripting.Permission;
using DorvaLin.Core.Base.Resource.Countries;

namespace DorvaLin.Scripting
{
    public class ScriptFactory : ScriptFactoryBase
    {
        public ScriptFactory(ISession session, ICorePermissionOwnerRepository corePermissionOwnerRepository, IScriptPermissionOwnerFactory scriptPermissionOwnerFactory,
            IGlobalScriptLibraryRepository globalScriptLibraryRepository, IScriptModuleRepository scriptModuleRepository,
            IDefinitionRepository definitionRepository, ICountryRepository countryRepository)
            : base(session, corePermissionOwnerRepository, globalScriptLibraryRepository, scriptModuleRepository, scriptPermissionOwnerFactory, definitionRepository, countryRepository)
        {
        }

        protected override IScriptContext ConstructScriptContext(IScriptDataContext dataContext, string inAppId, ScriptOptionalFeatures optionalFeatures)
        {
            // The in-app repository comes from DefinitionRepository.InApps, and every context gets
            // its own new ScriptObjectInstanceCache, so wrapped objects are not shared between
            // contexts built here.
            return new ScriptContext(Session, CorePermissionOwnerRepository, ScriptPermissionOwnerFactory, GlobalScriptLibraryRepository, ScriptModuleRepository, DefinitionRepository.InApps,
                                     CountryRepository, inAppId, dataContext, new ScriptObjectInstanceCache(), optionalFeatures);
        }
    }
}
