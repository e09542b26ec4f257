/*
 * Builds the per-object parts a core data object is assembled from: fields, a change coordinator,
 * a validator, its handler collection and its summary values. It holds only the shared services
 * and forwards each call to a constructor or to the handler and summary factories. It keeps no
 * per-object state, so one instance can serve many objects.
 */
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Handler;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using DorvaLin.Core.Framework.Data.Validation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data {
	internal class CoreDataObjectPartFactory : ICoreDataObjectPartFactory {
		private readonly IValueFormatterService _valueFormatterService;
		private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
		private readonly ICoreDataHandlerCollectionFactory _coreDataHandlerCollectionFactory;
		private readonly ISummaryValuesFactory _summaryValuesFactory;

		public CoreDataObjectPartFactory([NotNull] IValueFormatterService valueFormatterService, [NotNull] IScriptEvaluatorFactory scriptEvaluatorFactory, [NotNull] ICoreDataHandlerCollectionFactory coreDataHandlerCollectionFactory,
				[NotNull] ISummaryValuesFactory summaryValuesFactory) {
			_valueFormatterService = valueFormatterService;
			_scriptEvaluatorFactory = scriptEvaluatorFactory;
			_coreDataHandlerCollectionFactory = coreDataHandlerCollectionFactory;
			_summaryValuesFactory = summaryValuesFactory;
		}

		/// <summary>
		/// Each field gets the shared value formatter plus the object's own field handler,
		/// suggestion provider, change coordinator and validator, all supplied by the caller.
		/// </summary>
		public IInitializingCoreField CreateField(ICoreDataObject coreDataObject, FieldName fieldName, IFieldDefinition fieldDefinition, FieldHandler.IFieldHandler fieldHandler, ISuggestionProvider suggestionProvider, ICoreDataChangeCoordinator coreDataChangeCoordinator, ICoreDataValidator coreDataValidator) {
			return new CoreField(_valueFormatterService, coreDataObject, fieldName, fieldDefinition, fieldHandler, suggestionProvider, coreDataChangeCoordinator, coreDataValidator);
		}

		/// <summary>
		/// A fresh coordinator is returned on every call; nothing is cached or shared between
		/// objects.
		/// </summary>
		public ICoreDataChangeCoordinator CreateChangeCoordinator() {
			return new CoreDataChangeCoordinator();
		}

		/// <summary>
		/// The validator binds the given object and script context provider to the shared script
		/// evaluator factory.
		/// </summary>
		public ICoreDataValidator CreateValidator(ICoreDataObject coreDataObject, ScriptContextProvider scriptContextProvider) {
			return new CoreDataValidator(_scriptEvaluatorFactory, coreDataObject, scriptContextProvider);
		}

		/// <summary>
		/// Handler collection creation is delegated unchanged to the injected handler collection
		/// factory.
		/// </summary>
		public ICoreDataHandlerCollection CreateHandlers(ICoreDataObject coreDataObject) {
			return _coreDataHandlerCollectionFactory.Create(coreDataObject);
		}

		public SummaryValues CreateSummary(ICoreDataObject coreDataObject, CoreDataObjectSummaryParameters summaryParameters) {
			return _summaryValuesFactory.Create(coreDataObject, summaryParameters);
		}
	}
}
