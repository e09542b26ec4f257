/*
 * Builds the watch content for an app selector widget. It lists the standalone apps, leaving out
 * the app the current form belongs to. Three specific apps come first and the rest follow by name.
 * For each app whose target form resolves, it adds an icon image, a page item that links to that
 * form's page, and a navigation entry. If no app produces an item, a single message naming the
 * product takes its place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Widget.Definition.Appselection;
using DorvaLin.Core.Watch.Content.PageItem;
using DorvaLin.Core.Watch.Rendering.Context;
using DorvaLin.Core.Watch.Rendering.Navigation;
using DorvaLin.Core.Watch.Rendering.Renderer.Result;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    [WatchWidgetRendererFor(typeof(AppSelectorDefinition))]
    public class AppSelectorWatchWidgetRenderer : WatchWidgetRenderer<AppSelectorDefinition>
    {
        private readonly IWatchInAppDefinitionRepository _appDefinitionRepository;
        private readonly IWatchTargetFormResolver _targetFormResolver;
        private readonly IAppSpecificStrings _appSpecificStrings;

        public AppSelectorWatchWidgetRenderer(IWatchInAppDefinitionRepository appDefinitionRepository, IWatchTargetFormResolver targetFormResolver, IAppSpecificStrings appSpecificStrings)
        {
            _appDefinitionRepository = appDefinitionRepository;
            _targetFormResolver = targetFormResolver;
            _appSpecificStrings = appSpecificStrings;
        }

        public override Task<IWatchWidgetRenderingResult> RenderAsync(IWatchRenderingContext context)
        {
            var result = new WatchWidgetRenderingResult();

            // The query runs lazily at this point, so `context.CurrentForm` has to be set before
            // enumeration starts.
            foreach (var app in GetStandaloneApps(context))
            {
                RenderApp(result, app);
            }

            // This is checked after the loop because apps whose form does not resolve add nothing.
            // An empty repository or a list where every app is skipped therefore still shows the
            // message.
            if (!result.PageItems.Any())
            {
                result.AddPageItem(CreateNoContentMessage());
            }

            // Nothing here is awaited, so the finished result is wrapped in an already completed
            // task.
            return Task.FromResult<IWatchWidgetRenderingResult>(result);
        }

        private void RenderApp(WatchWidgetRenderingResult result, InAppDefinition app)
        {
            // When an app has no initial intent, a null intent id is passed to the resolver.
            var targetForm = _targetFormResolver.Resolve(app.Id, app.InitialIntent?.Id);

            // Returning before anything is added keeps the three outputs in step: each app
            // contributes an image, a page item and a navigation entry together, or none of them.
            if (targetForm == null)
            {
                return;
            }

            var targetPageId = WatchPageIdResolver.Resolve(targetForm);

            var iconImageId = WatchImageIdResolver.ResolveForApp(app.Id);

            result.AddImage(new AppIconWatchImageReference(iconImageId, app.Id));

            // An app with no color is drawn as transparent.
            result.AddPageItem(new AppWatchPageItem(iconImageId, app.Name, targetPageId, app.Color ?? Color.Transparent));

            result.AddNavigation(new WatchNavigation(targetForm));
        }

        private IEnumerable<InAppDefinition> GetStandaloneApps(IWatchRenderingContext context)
        {
            // When sorting by a bool in descending order, `true` comes first. So the matching app
            // moves to the front at each step, and ties fall through to the next key. For example,
            // Zeta, Calendar and Alpha come out as Calendar, Alpha, Zeta.
            return _appDefinitionRepository.InAppDefinitions
                        .Where(app => app.Standalone && app.Id != context.CurrentForm.InAppId) // Do not show the app we are in right now.
                        .OrderByDescending(app => app.Id == DefaultWatchDefinitionIds.Apps.ImportantAppointments)
                        .ThenByDescending(app => app.Id == DefaultWatchDefinitionIds.Apps.InterestingContacts)
                        .ThenByDescending(app => app.Id == DefaultWatchDefinitionIds.Apps.Calendar)
                        .ThenBy(app => app.Name.Value)
                        ;
        }

        private ListMessageWatchPageItem CreateNoContentMessage()
        {
            return new ListMessageWatchPageItem(string.Format(Strings.WatchNoContentMessage, _appSpecificStrings.ProductName));
        }
    }
}
