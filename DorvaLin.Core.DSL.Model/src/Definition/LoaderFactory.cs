/*
 * Creates a new set of the seven DSL loaders on every CreateLoaders call, so no loader instance is
 * reused between calls. Only the in-app loader receives the feature set and session held by the
 * factory; the other six are built without arguments.
 */
using DorvaLin.Core.Base.Feature;
using LorleRix.Backend.Interface;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public class LoaderFactory : ILoaderFactory
    {
        private readonly IFeatureSet _featureSet;
        private readonly ISession _session;

        public LoaderFactory(IFeatureSet featureSet, ISession session)
        {
            _featureSet = featureSet;
            _session = session;
        }

        public void CreateLoaders(out IInAppLoader inAppLoader, out IObjectTypeLoader objectTypeLoader, out ICommandLoader commandLoader,
            out IAppNetworkLoader appNetworkLoader, out IScriptingLoader scriptingLoader, out IConfigurationLoader configurationLoader,
            out ICustomizationLoader customizationLoader)
        {
            // The feature set and session come from the factory's constructor and are shared by
            // every in-app loader it creates.
            inAppLoader = new InAppLoader(_featureSet, _session);
            objectTypeLoader = new ObjectTypeLoader();
            commandLoader = new CommandLoader();
            appNetworkLoader = new AppNetworkLoader();
            scriptingLoader = new ScriptingLoader();
            configurationLoader = new ConfigurationLoader();
            customizationLoader = new CustomizationLoader();
        }
    }
}
