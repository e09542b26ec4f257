/*
 * Builds a fresh set of definition loaders on each call, passing the injected query and widget
 * loaders only to the in-app loader and creating the rest without dependencies.
 */
namespace DorvaLin.Core.DSL.Model.Definition
{
    internal class DefinitionLoaderFactory : IDefinitionLoaderFactory
    {
        private readonly IQueryLoader _queryLoader;
        private readonly IWidgetLoader _widgetLoader;

        public DefinitionLoaderFactory(
            IQueryLoader queryLoader, IWidgetLoader widgetLoader)
        {
            _queryLoader = queryLoader;
            _widgetLoader = widgetLoader;
        }

        public DefinitionLoaders CreateLoaders()
        {
            // Each argument has a distinct type, so arguments in the wrong order fail to compile.
            return new DefinitionLoaders(
                new InAppLoader(_queryLoader, _widgetLoader),
                new ObjectTypeLoader(),
                new CommandLoader(),
                new IntentLoader(),
                new AppNetworkLoader(),
                new GlobalScriptingLoader(),
                new CustomWidgetLoader(),
                new ConfigurationLoader(),
                new CustomizationLoader(),
                new WebApiLoader());
        }
    }
}
