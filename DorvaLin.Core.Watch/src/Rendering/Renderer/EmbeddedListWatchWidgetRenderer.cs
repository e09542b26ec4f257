/*
 * Renders an embedded list widget as watch page rows: it reads the mass data named by the
 * definition's data source from the rendering context and turns each record into a row with an
 * object type icon, a caption, a description and a navigation to a target form. Records whose
 * entry action resolves to no target form are skipped. Summary settings from the current form's
 * mass data context item are passed as an override to each object type's summary configuration.
 * When no rows result, an optional empty-list message is added unless hiding is configured.
 */
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Watch.Content.PageItem;
using DorvaLin.Core.Watch.Content.PageValue;
using DorvaLin.Core.Watch.Rendering.Context;
using DorvaLin.Core.Watch.Rendering.Navigation;
using DorvaLin.Core.Watch.Rendering.Renderer.Result;
using System.Linq;
using System.Threading.Tasks;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    [WatchWidgetRendererFor(typeof (EmbeddedListDefinition))]
    public class EmbeddedListWatchWidgetRenderer : WatchWidgetRenderer<EmbeddedListDefinition>
    {
        private readonly IWatchTargetFormResolver _targetFormResolver;
        private readonly IWatchPageValueFactory _watchPageValueFactory;

        public EmbeddedListWatchWidgetRenderer(IWatchTargetFormResolver targetFormResolver, IWatchPageValueFactory watchPageValueFactory)
        {
            _targetFormResolver = targetFormResolver;
            _watchPageValueFactory = watchPageValueFactory;
        }

        public override Task<IWatchWidgetRenderingResult> RenderAsync(IWatchRenderingContext context)
        {
            return Task.FromResult<IWatchWidgetRenderingResult>(RenderEmbeddedList(context));
        }

        private IWatchWidgetRenderingResult RenderEmbeddedList(IWatchRenderingContext context)
        {
            // A missing definition, data source or context item name yields an empty result rather
            // than an exception.
            if (string.IsNullOrEmpty(Definition?.DataSource?.ContextItemName))
            {
                return WatchWidgetRenderingResult.Empty;
            }

            // If the context has no mass data under that name, nothing is rendered, not even the
            // empty-list message.
            if (!context.TryGetMassData(Definition.DataSource.ContextItemName, out var massData))
            {
                return WatchWidgetRenderingResult.Empty;
            }

            return RenderRecordListItems(context, massData);
        }

        private WatchWidgetRenderingResult RenderRecordListItems(IWatchRenderingContext context, ICoreMassData massData)
        {
            WatchWidgetRenderingResult result = new WatchWidgetRenderingResult();
            // Looked up once before the loop because it depends only on the current form and the
            // data source name; it is null when the form has no matching mass data context item.
            SummaryDefinition summaryFromContextDefinition = GetSummaryFromContextDefinition(context.CurrentForm);

            foreach (ICoreDataObject dataObject in massData.Objects)
            {
                WatchNavigation? navigation = GetNavigation(context.CurrentForm.InAppId, dataObject);
                // A record that cannot be navigated from is left out entirely (no image, row or
                // navigation), so every row that is added has a target page.
                if (!navigation.HasValue)
                {
                    continue;
                }

                // The context item's summary, possibly null, is passed as the override for this
                // record's object type configuration.
                SummaryConfiguration summaryConfiguration = SummaryConfiguration.CreateWithOverride(dataObject.ObjectTypeDefinition, summaryFromContextDefinition);
                SummaryValues summaryValues = dataObject.GenerateSummary(summaryConfiguration);
                // Caption and description each go through GetSummaryValue, which may replace the
                // preformatted summary text with a value built from the field.
                WatchPageValue captionValue = GetSummaryValue(dataObject, summaryConfiguration.Caption, summaryValues.Caption);
                WatchPageValue descriptionValue = GetSummaryValue(dataObject, summaryConfiguration.Description, summaryValues.Description);
                
                // The row's page id is derived from the same target form whose navigation is
                // registered below, linking the row to that navigation.
                string pageId = WatchPageIdResolver.Resolve(navigation.Value.TargetForm, dataObject);
                // The image id depends only on the object type, so records of the same type get
                // the same id.
                string recordImageId = WatchImageIdResolver.ResolveForObjectType(dataObject.ObjectType);
                result.AddImage(new ObjectTypeIconWatchImageReference(recordImageId, dataObject.ObjectType));
                result.AddPageItem(new RecordListWatchPageItem(recordImageId, captionValue, descriptionValue, pageId));
                result.AddNavigation(navigation.Value);
            }

            // Checked after the loop, so the message also appears when records existed but every
            // one was skipped for lacking a target form.
            if (ShowEmptyListMessage(result))
            {
                result.AddPageItem(new ListMessageWatchPageItem(Definition.EmptyListMessage));
            }

            return result;
        }

        private WatchPageValue GetSummaryValue(ICoreDataObject dataObject, SummaryItemConfiguration summaryItemConfiguration, string preformattedSummaryValue)
        {
            // Only non-scripted summary items name a field; a currency field gets a page value
            // built by the factory from the field itself, while every other case, scripted items
            // included, falls back to the preformatted summary text.
            if (!summaryItemConfiguration.Scripted)
            {
                ICoreField field = dataObject[summaryItemConfiguration.FieldName];
                if (field.Definition?.FieldType == FieldType.Currency)
                {
                    return _watchPageValueFactory.CreatePageValue(field);
                }
            }

            return new FormattedWatchPageValue(preformattedSummaryValue);
        }

        private WatchNavigation? GetNavigation(string appId, ICoreDataObject dataObject)
        {
            // Any entry action that is not an IntentProperty, null included, falls back to the
            // open-record intent.
            var intent = Definition.EntryAction as DSL.Model.Widget.Property.IntentProperty;
            if (intent == null)
            {
                intent = new DSL.Model.Widget.Property.IntentProperty(DefaultWatchDefinitionIds.Intents.OpenRecordIntent);
            }

            // A null target form makes this return null, which causes the caller to skip the
            // record.
            var targetFormDefinition = _targetFormResolver.Resolve(appId, intent.Id, dataObject);
            if (targetFormDefinition == null)
            {
                return null;
            }

            return new WatchNavigation(targetFormDefinition, dataObject);
        }

        private SummaryDefinition GetSummaryFromContextDefinition(DSL.Model.Form.FormDefinition currentForm)
        {
            // The null-conditional chain turns a missing form or form context into a null summary
            // instead of an exception.
            var massDataContextItemDefinition = currentForm?.Context?.GetItemWithName<DSL.Model.Context.Item.MassDataContextItemDefinition>(Definition.DataSource.ContextItemName);
            if (massDataContextItemDefinition == null)
            {
                return null;
            }

            return massDataContextItemDefinition.Summary;
        }

        private bool ShowEmptyListMessage(WatchWidgetRenderingResult result)
        {
            if (result.PageItems == null || !result.PageItems.Any())
            {
                if (!string.IsNullOrEmpty(Definition.EmptyListMessage))
                {
                    // The message shows only when there are no page items, the message is
                    // non-empty, HideWhenEmpty is false and AutoHide is not ENABLED; for example,
                    // zero rows with AutoHide ENABLED shows nothing.
                    return !Definition.HideWhenEmpty && Definition.AutoHide != DSL.Model.Widget.Definition.Abstract.AutoHideMode.ENABLED;
                }
            }

            return false;
        }
    }
}
