/*
 * Core data object built from partial data that carried a link-source object. Field names whose
 * type part passes IsSourceType are answered by the link-source object under the bare field name,
 * and every other name by the base CoreDataObject. The indexer and GetField share this routing
 * through TryGetSourceFieldName, so both lookups give the same answer.
 */
using JetBrains.Annotations;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using LorleRix.DomainEntity;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Data {
	internal class CoreDataObjectWithLinkSource : CoreDataObject {
		internal ICoreDataObject LinkSourceCoreDataObject { get; }

		/// <summary>
		/// Source-typed names are answered by the link source's indexer, not by this object's own
		/// fields.
		/// </summary>
		public override ICoreField this[FieldName fieldName] {
			get {
				FieldName sourceFieldName;
				if (TryGetSourceFieldName(fieldName, out sourceFieldName)) {
					return LinkSourceCoreDataObject[sourceFieldName];
				}
				return base[fieldName];
			}
		}

		public CoreDataObjectWithLinkSource(ISession session,
				[NotNull] IVirtualFieldHandlerRepository virtualFieldHandlerRepository, [NotNull] ISuggestionProviderRepository suggestionProviderRepository, IScriptContextRepository scriptContextRepository,
				[NotNull] IScriptEvaluatorFactory scriptEvaluatorFactory, [NotNull] ICoreDataObjectPartFactory coreDataObjectPartFactory,
				[NotNull] IDataObject dataObjectToWrap, bool isPartial, [NotNull] IObjectTypeDefinition objectTypeDefinition, [NotNull] ICoreDataObject linkSourceCoreDataObject,
				IEnumerable<ICoreDataObjectListener> coreDataObjectListeners = null)
				: base(session, virtualFieldHandlerRepository, suggestionProviderRepository, scriptContextRepository, scriptEvaluatorFactory, coreDataObjectPartFactory, dataObjectToWrap,
					isPartial, objectTypeDefinition, coreDataObjectListeners) {
			LinkSourceCoreDataObject = linkSourceCoreDataObject;
		}

		/// <summary>
		/// Mirrors the indexer: source-typed names also go to the link source's indexer here, not
		/// to its GetField.
		/// </summary>
		public override ICoreField GetField(FieldName fieldName) {
			FieldName sourceFieldName;
			if (TryGetSourceFieldName(fieldName, out sourceFieldName)) {
				return LinkSourceCoreDataObject[sourceFieldName];
			}
			return base.GetField(fieldName);
		}

		/// <summary>
		/// Splits the name into type and field parts; the result is true only when the type part
		/// passes IsSourceType, and sourceFieldName stays null otherwise.
		/// </summary>
		private bool TryGetSourceFieldName(FieldName fieldName, out FieldName sourceFieldName) {
			ObjectTypeName dataObjectTypeName;
			FieldName actualFieldName;
			fieldName.ExtractObjectTypeNameAndFieldName(out dataObjectTypeName, out actualFieldName);
			sourceFieldName = null;
			if (dataObjectTypeName.IsSourceType()) {
				sourceFieldName = actualFieldName;
			}

			return sourceFieldName != null;
		}
	}
}
