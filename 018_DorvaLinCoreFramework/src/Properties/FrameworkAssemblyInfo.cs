using System.Collections.Generic;
using DorvaLin.Core.Base.Service;

namespace DorvaLin.Core.Framework.Properties
{
    /// <summary>
    /// The services of this assembly that the app registers besides the ones it names itself,
    /// among them the internal implementations only this assembly can name.
    /// </summary>
    public static class FrameworkAssemblyInfo
    {
        public static IEnumerable<IServiceDeclaration> ServiceDeclarations { get; } = new IServiceDeclaration[]
        {
            new ServiceImplementation<DorvaLin.Core.Framework.Layout.IWindowManager, DorvaLin.Core.Framework.Layout.WindowManager>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Layout.History.IHistoryManipulatorFactory, DorvaLin.Core.Framework.Layout.History.HistoryManipulatorFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Layout.Popup.IPopupViewModelFactory, DorvaLin.Core.Framework.Layout.Popup.PopupViewModelFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Layout.Popup.Custom.ICustomPopupFactory, DorvaLin.Core.Framework.Layout.Popup.Custom.CustomPopupFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Form.IFormViewModelFactory, DorvaLin.Core.Framework.Form.FormViewModelFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Form.Custom.ICustomFormNavigationFactory, DorvaLin.Core.Framework.Form.Custom.CustomFormNavigationFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Form.Custom.ICustomFormNavigationTargetRegistry, DorvaLin.Core.Framework.Form.Custom.CustomFormNavigationTargetRegistry>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Context.IContextFactory, DorvaLin.Core.Framework.Context.ContextFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Widget.IWidgetViewModelFactory, DorvaLin.Core.Framework.Widget.WidgetViewModelFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Scripting.IScriptContextRepository, DorvaLin.Core.Framework.Scripting.ScriptContextRepository>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Scripting.Evaluators.IScriptEvaluatorFactory, DorvaLin.Core.Framework.Scripting.Evaluators.ScriptEvaluatorFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Scripting.Modules.IScriptModuleRepository, DorvaLin.Core.Framework.Scripting.Modules.ScriptModuleRepository>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Scripting.Library.IGlobalScriptLibraryRepository, DorvaLin.Core.Framework.Scripting.Library.GlobalScriptLibraryRepository>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Scripting.Permission.IScriptPermissionOwnerFactory, DorvaLin.Core.Framework.Scripting.Permission.ScriptPermissionOwnerFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.ICoreDataObjectFactory, DorvaLin.Core.Framework.Data.CoreDataObjectFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.ICoreDataObjectPartFactory, DorvaLin.Core.Framework.Data.CoreDataObjectPartFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.ICoreViewObjectFactory, DorvaLin.Core.Framework.Data.CoreViewObjectFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.ICoreDataChangeCoordinator, DorvaLin.Core.Framework.Data.CoreDataChangeCoordinator>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Handler.ICoreDataHandlerCollectionFactory, DorvaLin.Core.Framework.Data.Handler.CoreDataHandlerCollectionFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.DependentObjects.ICoreDependentObjectSorterRepository, DorvaLin.Core.Framework.Data.DependentObjects.CoreDependentObjectSorterRepository>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Hierarchy.Definition.ICoreHierarchyDefinitionRepository, DorvaLin.Core.Framework.Data.Hierarchy.Definition.CoreHierarchyDefinitionRepository>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Linking.ICoreLinkDefinitionRepository, DorvaLin.Core.Framework.Data.Linking.CoreLinkDefinitionRepository>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Permission.Level.ICorePermissionLevelRepository, DorvaLin.Core.Framework.Data.Permission.Level.CorePermissionLevelRepository>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Permission.Role.ICorePermissionRoleRepository, DorvaLin.Core.Framework.Data.Permission.Role.CorePermissionRoleRepository>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Tagging.ICoreTagRepository, DorvaLin.Core.Framework.Data.Tagging.CoreTagRepository>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Formatting.Duration.IDurationConverter, DorvaLin.Core.Framework.Data.Formatting.Duration.DurationConverter>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Formatting.Number.INumberFormatter, DorvaLin.Core.Framework.Data.Formatting.Number.NumberFormatter>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Formatting.IFieldUnitResolver, DorvaLin.Core.Framework.Data.Formatting.FieldUnitResolver>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Summaries.ISummaryValuesFactory, DorvaLin.Core.Framework.Data.Summaries.SummaryValuesFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Text.Content.ITextFieldContentConverter, DorvaLin.Core.Framework.Data.Text.Content.TextFieldContentConverter>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Text.Content.ITextFieldContentReader, DorvaLin.Core.Framework.Data.Text.Content.TextFieldContentReader>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Text.Content.ITextFieldContentWriter, DorvaLin.Core.Framework.Data.Text.Content.TextFieldContentWriter>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Data.Text.ITextValueAccessorFactory, DorvaLin.Core.Framework.Data.Text.TextValueAccessorFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.InApp.Settings.IInAppSettingsRepository, DorvaLin.Core.Framework.InApp.Settings.InAppSettingsRepository>(),
            new ServiceImplementation<DorvaLin.Core.Framework.WebApp.IWebAppFactory, DorvaLin.Core.Framework.WebApp.WebAppFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.WebApp.Navigation.IWebAppNavigationFactory, DorvaLin.Core.Framework.WebApp.Navigation.WebAppNavigationFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.WebApp.Content.IWebAppContentRepository, DorvaLin.Core.Framework.WebApp.Content.WebAppContentRepository>(),
            new ServiceImplementation<DorvaLin.Core.Framework.WebApp.Context.IWebAppContextFactory, DorvaLin.Core.Framework.WebApp.Context.WebAppContextFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.WebApp.State.IWebAppStateFactory, DorvaLin.Core.Framework.WebApp.State.WebAppStateFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.WebApp.Data.IWebAppDataFactory, DorvaLin.Core.Framework.WebApp.Data.WebAppDataFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.WebApp.Data.IWebAppFieldValueFormatter, DorvaLin.Core.Framework.WebApp.Data.WebAppFieldValueFormatter>(),
            new ServiceImplementation<DorvaLin.Core.Framework.WebApp.Interop.Events.IWebAppInteropEventFactory, DorvaLin.Core.Framework.WebApp.Interop.Events.WebAppInteropEventFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Common.Web.Hosting.IWebHostingSessionFactory, DorvaLin.Core.Framework.Common.Web.Hosting.WebHostingSessionFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Common.Web.Hosting.Server.IWebServerFactory, DorvaLin.Core.Framework.Common.Web.Hosting.Server.WebServerFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing.IWebServerRouterFactory, DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing.WebServerRouterFactory>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Common.Web.Hosting.Request.IWebRequestParser, DorvaLin.Core.Framework.Common.Web.Hosting.Request.WebRequestParser>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Common.Web.Hosting.Response.IWebResponseWriter, DorvaLin.Core.Framework.Common.Web.Hosting.Response.WebResponseWriter>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Common.Web.Security.IWebClientSecurityProvider, DorvaLin.Core.Framework.Common.Web.Security.WebClientSecurityProvider>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Common.Web.Security.IWebViewSecurityProvider, DorvaLin.Core.Framework.Common.Web.Security.WebViewSecurityProvider>(),
            new ServiceImplementation<DorvaLin.Core.Framework.Common.Web.Interop.IWebViewChannelBuilderFactory, DorvaLin.Core.Framework.Common.Web.Interop.WebViewChannelBuilderFactory>(),
        };
    }
}
