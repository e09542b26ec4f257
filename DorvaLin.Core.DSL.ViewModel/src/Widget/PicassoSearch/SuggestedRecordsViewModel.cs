/*
 * Builds the suggested-records section: four embedded list blocks, each bound to its own mass-data
 * context item. Initialize creates a private empty context. For each block definition it adds a
 * context item under a derived name and an embedded list whose data source refers to that name.
 * ApplyContext ignores the context it is given and applies the private one, so the lists always
 * resolve against these items. OwnerForm must be set before Initialize, because creating the items
 * reads its InAppId.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Definition.PicassoSearch;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Widget.PicassoSearch
{
    public class SuggestedRecordsViewModel : LayoutableContainerViewModel<ISuggestedRecordsDefinition>
    {
        private const string TIPS_MODULEID = "zaldetor_tip";

        private readonly IContextFactory _contextFactory;
        private readonly IWidgetViewModelFactory _widgetViewModelFactory;
        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;

        private IContext _suggestedRecordsContext;

        /// <summary>
        /// Each instance gets its own SuggestedRecordsLayouter. The outer layouter finds it through
        /// this property to force single-column mode.
        /// </summary>
        public override Framework.Widget.Container.Layouter.ILayouter Layouter { get; } = new SuggestedRecordsLayouter();
        
        /// <summary>
        /// The order of this array sets the order in which the blocks are added as children.
        /// </summary>
        private readonly SuggestedRecordBlockDefinition[] _blockDefinitions = new []
        {
            new SuggestedRecordBlockDefinition(TIPS_MODULEID, Strings.PicassoSuggestedRecordsTips),
            new SuggestedRecordBlockDefinition(ObjectTypeNames.Appointment, Strings.PicassoSuggestedRecordsImportantAppointments),
            new SuggestedRecordBlockDefinition(ObjectTypeNames.Address, Strings.PicassoSuggestedRecordsImportantContacts),
            new SuggestedRecordBlockDefinition(ObjectTypeNames.Document, Strings.PicassoSuggestedRecordsCurrentDocuments)
        };
        
        public SuggestedRecordsViewModel(IContextFactory contextFactory, IWidgetViewModelFactory widgetViewModelFactory, IBackend backend, ICoreDataObjectFactory coreDataObjectFactory)
        {
            _contextFactory = contextFactory;
            _widgetViewModelFactory = widgetViewModelFactory;
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
        }

        #region Initialize

        public override void Initialize()
        {
            base.Initialize();

            // The context must exist before the loop, because every block registers its item in
            // it.
            _suggestedRecordsContext = _contextFactory.CreateEmptyContext();

            foreach (var blockDefinition in _blockDefinitions)
            {
                AddSuggestedRecordBlock(blockDefinition);
            }
        }
        #endregion

        #region ApplyContext

        public override Task ApplyContext(IContext context)
        {
            // The incoming context is replaced by the private one.
            return base.ApplyContext(_suggestedRecordsContext);
        }
        #endregion

        private void AddSuggestedRecordBlock(SuggestedRecordBlockDefinition blockDefinition)
        {
            // Example: module "zaldetor_tip" gives the item name "suggestedRecordMD_zaldetor_tip". The
            // list's data source refers to the item by this name.
            var contextItemName = "suggestedRecordMD_" + blockDefinition.ModuleId;
            var contextItem = CreateContextItem(contextItemName, blockDefinition.ModuleId);
            _suggestedRecordsContext.AddContextItem(contextItemName, contextItem, false);

            var viewModel = CreateSuggestedRecordBlock(contextItemName, blockDefinition.Caption);
            AddChild(viewModel);
        }

        private MassDataContextItem CreateContextItem(string contextItemName, string moduleId)
        {
            var massDataContextItemDefinition = new MassDataContextItemDefinition(contextItemName);
            var suggestedRecordsMassDataContextItem =
               new SuggestedRecordsMassDataContextItem(_backend, _coreDataObjectFactory, null);

            // The item is initialized against the private context and the module id, which ties
            // each block to its own data.
            suggestedRecordsMassDataContextItem.Initialize(OwnerForm.InAppId, _suggestedRecordsContext,
                                                           massDataContextItemDefinition,
                                                           moduleId);

            return suggestedRecordsMassDataContextItem;
        }

        private WidgetViewModel CreateSuggestedRecordBlock(string contextItemName, string caption)
        {
            var embeddedListDefinition = new EmbeddedListDefinition
            {
                DataSource = new MassDataProperty(contextItemName),
                Caption = (TranslationProperty) caption,
                MaxItemsShown = 5,
                ExtendedListEntryMode = ExtendedListEntryMode.Always,
                ExtendedListEntryCaption = (TranslationProperty) Strings.EmbeddedListExtendedListButtonDefaultCaption,
                HideWhenEmpty = true
            };

            // The list is created against the private context, so its MassDataProperty resolves to
            // the item added just before.
            return _widgetViewModelFactory.CreateWidgetViewModel(embeddedListDefinition, OwnerForm, _suggestedRecordsContext);
        }

        private struct SuggestedRecordBlockDefinition
        {
            public string ModuleId { get; }
            public string Caption { get; }

            public SuggestedRecordBlockDefinition(string moduleId, string caption)
            {
                ModuleId = moduleId;
                Caption = caption;
            }
        }
    }
}
