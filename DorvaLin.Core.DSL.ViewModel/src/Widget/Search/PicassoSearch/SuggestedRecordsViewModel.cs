/*
 * Builds a container of embedded record lists, one per block definition, each fed by its own
 * mass-data context item. Initialize creates the items, gathers them into a private context under
 * names derived from each module id, and then adds a list child per entry that is bound to that
 * context by name. ApplyContext swaps in this private context for the caller's, so Initialize must
 * run before it. Visibility depends only on ForceHidden, through a condition that the constructor
 * registers with the visibility aggregator.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.PicassoSearch
{
	using System.Threading.Tasks;
	using Framework.Common.Binding;
	using Framework.Condition;
	using Framework.Context;
	using Framework.Context.Item;
	using Framework.Data;
	using Framework.Form;
	using Framework.Widget;
	using Framework.Widget.Container;
	using Framework.Widget.Container.Layouter;
	using Model.Context.Item;
	using Model.Form;
	using Model.Widget.Definition.List;
	using Model.Widget.Definition.PicassoSearch;
	using Model.Widget.Property;
	using System.Collections.Generic;
	using Base.Resource;
	using Base.Resource.Strings;
	using Context.Item;
	using SmartSearch;
	using LorleRix.Backend;
	using LorleRix.DomainEntity;
	using Widget.List;

	public class SuggestedRecordsViewModel
		: LayoutableContainerViewModel<ISuggestedRecordsDefinition>
	{
		/// <summary>
		/// Module id of the first block. Unlike the other three, it is not taken from
		/// ObjectTypeNames.
		/// </summary>
		private const string TIPS_MODULEID = "zaldetor_tip";

		public override ILayouter Layouter { get; } = new SuggestedRecordsLayouter();

		private readonly IContextFactory _contextFactory;
		private readonly IWidgetViewModelFactory _widgetViewModelFactory;
		private readonly IBackend _backend;
		private readonly ICoreDataObjectFactory _coreDataObjectFactory;
		private readonly IDataObjectRepository _dataObjectRepository;
		/// <summary>
		/// Assigned in SetupSuggestedRecordBlocks and null until Initialize has run.
		/// </summary>
		private IContext _suggestedRecordsContext;
		/// <summary>
		/// Holds this widget's visibility condition; calling Reevaluate on it applies a change to
		/// ForceHidden.
		/// </summary>
		private readonly IConditionToken _visibilityToken;
		private bool _forceHidden;

		/// <summary>
		/// One block is created per entry, in this order; the module id also names the context
		/// entry.
		/// </summary>
		private readonly SuggestedRecordBlockDefinition[] _blockDefinitions
			= {
				new SuggestedRecordBlockDefinition(
					TIPS_MODULEID,
					Strings.PicassoSuggestedRecordsTips),
				new SuggestedRecordBlockDefinition(
					ObjectTypeNames.Appointment,
					Strings.PicassoSuggestedRecordsImportantAppointments),
				new SuggestedRecordBlockDefinition(
					ObjectTypeNames.Address,
					Strings.PicassoSuggestedRecordsImportantContacts),
				new SuggestedRecordBlockDefinition(
					ObjectTypeNames.Document,
					Strings.PicassoSuggestedRecordsCurrentDocuments),
			};

		public SuggestedRecordsViewModel(
			IContextFactory contextFactory,
			IWidgetViewModelFactory widgetViewModelFactory,
			IBackend backend,
			ICoreDataObjectFactory coreDataObjectFactory,
			IDataObjectRepository dataObjectRepository)
		{
			_contextFactory = contextFactory;
			_widgetViewModelFactory = widgetViewModelFactory;
			_backend = backend;
			_coreDataObjectFactory = coreDataObjectFactory;
			_dataObjectRepository = dataObjectRepository;
			// Registers IsVisible with the aggregator. The returned token is what the ForceHidden
			// setter uses to trigger a re-check.
			_visibilityToken = VisibilityAggregator.AddConditionFunc(IsVisible);
		}

		/// <summary>
		/// Forces the widget to stay hidden.
		/// </summary>
		public bool ForceHidden
		{
			get { return _forceHidden; }
			set
			{
				_forceHidden = value;
				// Runs on every assignment, including one that leaves the value unchanged.
				_visibilityToken.Reevaluate();
			}
		}

		private bool IsVisible()
		{
			return !ForceHidden;
		}

		public override void Initialize()
		{
			base.Initialize();
			// The context items and list widgets read OwnerForm, so this runs after
			// base.Initialize. With no owner form, the items get a null progress tracker.
			SetupSuggestedRecordBlocks();
		}

		/// <summary>
		/// The passed context is ignored. The child lists always bind to the context built in
		/// SetupSuggestedRecordBlocks, which Initialize must have run first.
		/// </summary>
		public override Task ApplyContext(IContext context)
		{
			return base.ApplyContext(_suggestedRecordsContext);
		}

		private void SetupSuggestedRecordBlocks()
		{
			List<ContextEntry> contextEntries = new List<ContextEntry>();
			foreach (SuggestedRecordBlockDefinition blockDefinition in _blockDefinitions)
			{
				MassDataContextItem contextItem = CreateContextItem(blockDefinition);
				// For example, the appointment block's entry is "suggestedRecordMD_" followed by
				// ObjectTypeNames.Appointment. The list widget later uses the same name as its
				// data source.
				var contextEntryName = "suggestedRecordMD_" + blockDefinition.ModuleId;
				contextEntries.Add(new ContextEntry(contextEntryName, contextItem));
			}
			// The context has to exist before the blocks are created, because each block is bound
			// to it by entry name.
			_suggestedRecordsContext = _contextFactory.CreateContext(contextEntries);

			foreach (var contextEntry in contextEntries)
			{
				// The caption is read back from the item set in CreateContextItem. An item that is
				// not an IMassDataContextItem yields a null caption.
				var blockViewModel = CreateSuggestedRecordBlock(contextEntry.Name, (contextEntry.Item as IMassDataContextItem)?.Caption);
				AddChild(blockViewModel);
			}
		}

		private MassDataContextItem CreateContextItem(SuggestedRecordBlockDefinition blockDefinition)
		{
			var contextItemDefinition = new MassDataContextItemDefinition();

			SuggestedRecordsMassDataContextItem massDataContextItem = new SuggestedRecordsMassDataContextItem(_backend,
				_coreDataObjectFactory, _dataObjectRepository, OwnerForm?.ProgressTracker);
			// The item is initialized with a fresh, empty definition before its caption and module
			// id are assigned.
			massDataContextItem.Initialize(contextItemDefinition);

			massDataContextItem.Caption = blockDefinition.Caption;
			massDataContextItem.SetModuleId(blockDefinition.ModuleId);
			return massDataContextItem;
		}

		private WidgetViewModel CreateSuggestedRecordBlock(string contextItemName, string caption)
		{
			// Each list shows at most five entries and hides itself when its context item yields
			// no records.
			var embeddedListDefinition = new EmbeddedListDefinition
			{
				DataSource = new MassDataContextItemProperty(contextItemName),
				Caption = caption,
				MaxItemsShown = 5,
				ExtendedListEntryMode = ExtendedListEntryMode.Auto,
				HideWhenEmpty = true
			};

			// The child is bound to the private suggested-records context, not the one passed to
			// ApplyContext, and no custom widget factory is passed.
			return _widgetViewModelFactory.CreateWidgetViewModel(embeddedListDefinition, OwnerForm,
				_suggestedRecordsContext, null, (ICustomWidgetFactory) null);
		}

		/// <summary>
		/// Pairs a module id with its block caption. Both properties are get-only and set only in
		/// the constructor.
		/// </summary>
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
