/*
 * Shows the icon of the primary context record's type. The overridden Initialize registers a
 * visibility condition that holds only while Icon is set. It must run before ApplyContext, which
 * reads the record's summary, resolves its icon through the image providers and then re-evaluates
 * that condition.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data.Summaries;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.RecordIcon
{
    public class RecordIconViewModel : WidgetViewModel
    {
        private readonly IImageProviders _imageProviders;
        private IConditionToken _visibilityConditionToken;
        private ICrossImage _icon;

        public ICrossImage Icon
        {
            get
            {
                return _icon;
            }
            private set
            {
                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        public RecordIconViewModel(IImageProviders imageProviders)
        {
            _imageProviders = imageProviders;
        }

        public override void Initialize()
        {
            base.Initialize();

            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(() => Icon != null);
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // Without a primary item carrying a data object, Icon keeps its previous value and
            // visibility is not re-evaluated.
            if (context.TryGetPrimary(out IContextItemWithDataObject contextItem) && contextItem.DataObject != null)
            {
                SummaryValues dataObjectSummary = contextItem.DataObject.GenerateSummary();
                Icon = _imageProviders.GetIconImage(dataObjectSummary.Icon, IconImageOptions.NoSpecialImages);
                // The condition function reads Icon, so it is re-evaluated here for the aggregator
                // to see the new value.
                _visibilityConditionToken.Reevaluate();
            }
        }
    }
}
