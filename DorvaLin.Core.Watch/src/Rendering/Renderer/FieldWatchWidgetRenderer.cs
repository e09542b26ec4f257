/*
 * Renders one field of the context's current data object as a single captioned page item. The
 * result is empty when the context has no data object, the definition has no field reference name,
 * or the field's display value is empty. The value is built by the page value factory; the caption
 * follows the definition's ShowCaption unless a ShowFieldCaptions rendering option, such as one
 * set by an enclosing field group, overrides it, and falls back to the field's display name.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Watch.Content.PageItem;
using DorvaLin.Core.Watch.Content.PageValue;
using DorvaLin.Core.Watch.Rendering.Context;
using DorvaLin.Core.Watch.Rendering.Renderer.Result;
using System.Threading.Tasks;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    [WatchWidgetRendererFor(typeof (FieldWidgetDefinition))]
    public class FieldWatchWidgetRenderer : WatchWidgetRenderer<FieldWidgetDefinition>
    {
        private readonly IWatchPageValueFactory _watchPageValueFactory;

        public FieldWatchWidgetRenderer(IWatchPageValueFactory watchPageValueFactory)
        {
            _watchPageValueFactory = watchPageValueFactory;
        }

        public override Task<IWatchWidgetRenderingResult> RenderAsync(IWatchRenderingContext context)
        {
            return Task.FromResult<IWatchWidgetRenderingResult>(RenderField(context));
        }

        private IWatchWidgetRenderingResult RenderField(IWatchRenderingContext context)
        {
            if (!context.TryGetDataObject(out ICoreDataObject dataObject))
            {
                return WatchWidgetRenderingResult.Empty;
            }

            // Checked before GetDisplayValue, which indexes the data object by this name.
            if (string.IsNullOrEmpty(Definition.Ref?.Name))
            {
                return WatchWidgetRenderingResult.Empty;
            }

            WatchPageValue displayValue = GetDisplayValue(dataObject);
            // A null here means an empty display value, so the field is dropped entirely rather
            // than shown as a caption-only row.
            if (displayValue == null)
            {
                return WatchWidgetRenderingResult.Empty;
            }

            WatchWidgetRenderingResult renderResult = new WatchWidgetRenderingResult();
            renderResult.AddPageItem(new FieldWatchPageItem(GetCaption(context, dataObject), displayValue));

            return renderResult;
        }

        private WatchPageValue GetDisplayValue(ICoreDataObject dataObject)
        {
            // Null and "" are both treated as empty; only then is the factory skipped.
            if (string.IsNullOrEmpty(dataObject[Definition.Ref.Name].DisplayValue))
            {
                return null;
            }

            return _watchPageValueFactory.CreatePageValue(dataObject[Definition.Ref.Name]);
        }

        private string GetCaption(IWatchRenderingContext context, ICoreDataObject dataObject)
        {
            var showCaption = Definition.ShowCaption;
            // When the option is present it wins whether true or false: ShowCaption true with a
            // group option of false gives a null caption.
            if (context.TryGetOption(WatchRenderingOptions.ShowFieldCaptions, out bool renderingOption))
            {
                showCaption = renderingOption;
            }
            
            if (!showCaption)
            {
                return null;
            }
            
            // An explicit definition caption takes precedence over the field's display name from
            // the object type definition.
            if (!string.IsNullOrEmpty(Definition.Caption))
            {
                return Definition.Caption;
            }
            
            return dataObject.ObjectTypeDefinition.Fields[Definition.Ref.Name].DisplayName;
        }
    }
}
