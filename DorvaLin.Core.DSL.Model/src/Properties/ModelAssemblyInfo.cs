using System.Collections.Generic;
using DorvaLin.Core.Base.Service;
using DorvaLin.Core.DSL.Model.Definition;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Widget.Custom;

namespace DorvaLin.Core.DSL.Model.Properties
{
    /// <summary>
    /// The services of this assembly that the app registers besides the repositories it names
    /// itself.
    /// </summary>
    public static class ModelAssemblyInfo
    {
        public static IEnumerable<IServiceDeclaration> ServiceDeclarations { get; } = new IServiceDeclaration[]
        {
            new ServiceImplementation<IWidgetDefinitionFactory, WidgetDefinitionFactory>(),
            new ServiceImplementation<IInAppDefinitionRepository, InAppDefinitionRepository>(),
            new ServiceAlias<IWatchInAppDefinitionRepository, IInAppDefinitionRepository>(),
            new ServiceImplementation<ICustomWidgetDefinitionRepository, CustomWidgetDefinitionRepository>(),
            new ServiceImplementation<IDefinitionRepository, DefinitionRepository>(),
            new ServiceImplementation<IQueryLoader, QueryLoader>(),
        };
    }
}
