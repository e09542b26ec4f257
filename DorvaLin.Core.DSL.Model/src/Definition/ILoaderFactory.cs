/*
 * Contract that returns seven loaders in one call through out parameters: in-app, object type,
 * command, network, scripting, configuration and customization.
 */
namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface ILoaderFactory
    {
        #region Public Methods

        void CreateLoaders(out IInAppLoader inAppLoader, out IObjectTypeLoader objectTypeLoader,
            out ICommandLoader commandLoader,
            out IAppNetworkLoader appNetworkLoader, out IScriptingLoader scriptingLoader,
            out IConfigurationLoader configurationLoader, out ICustomizationLoader customizationLoader);

        #endregion
    }
}
