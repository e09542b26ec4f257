/*
 * Collects the field action button handlers and answers which buttons a given field should show.
 * InitializeData sorts each handler from CreateHandlers into one of two stores in Data.
 * Definition-based handlers go into a list and are tested one by one with a predicate. Name-based
 * handlers are keyed by object type name and field name. GetActionButtons lazily yields buttons
 * from matching definition-based handlers first, then from name-based handlers registered under
 * the exact type and field name.
 */
using System.Collections.Generic;
using VelreRa.Collection;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.GeneralExceptionHandling;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton.Handler;
using DorvaLin.Core.Framework.Common.Pluggable.Registry;
using DorvaLin.Core.Framework.Context;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton
{
	internal class FieldActionButtonRepository : RegistryBase<FieldActionButtonRepository.RepositoryData>, IFieldActionButtonRepository
	{
		public class RepositoryData
		{
			internal TwoLevelKeyedSet<ObjectTypeName, FieldName, IFieldNameBasedActionButtonHandler> FieldNameBasedHandlers { get; } = new TwoLevelKeyedSet<ObjectTypeName, FieldName, IFieldNameBasedActionButtonHandler>();

            internal IList<IFieldDefinitionBasedActionButtonHandler> FieldDefinitionBasedHandlers { get; } = new List<IFieldDefinitionBasedActionButtonHandler>();
        }

		protected override void InitializeData()
		{
			foreach (var handler in CreateHandlers())
			{
				// The continue means a handler implementing both interfaces is stored only as
				// definition-based; a handler implementing neither is dropped without notice.
				if (handler is IFieldDefinitionBasedActionButtonHandler fieldDefinitionBasedActionButtonHandler)
				{
                    Data.FieldDefinitionBasedHandlers.Add(fieldDefinitionBasedActionButtonHandler);
					continue;
				}

				if (handler is IFieldNameBasedActionButtonHandler fieldNameBasedActionButtonHandler)
				{
                    // The handler supplies its own keys, so it is only ever offered for that exact
                    // object type and field name pair.
                    Data.FieldNameBasedHandlers.Add(fieldNameBasedActionButtonHandler.ObjectTypeName, fieldNameBasedActionButtonHandler.FieldName, fieldNameBasedActionButtonHandler);
				}
			}
		}

		/// <summary>
		/// Virtual so a subclass can change the handler set; yield order fixes the order in which
		/// definition-based buttons appear.
		/// </summary>
		protected virtual IEnumerable<IFieldActionButtonHandler> CreateHandlers()
		{
			// Automatic number generation
			yield return IOC.Construct<AutoNumberActionButtonHandler>();

            // Record time recording
            yield return IOC.Construct<TimeRecordCopyToChargeDurationActionButtonHandler>();

            // Document management
            yield return IOC.Construct<DocumentUploadFileActionButtonHandler>();
			yield return IOC.Construct<DocumentTakePhotoActionButtonHandler>();
			yield return IOC.Construct<DocumentBusinessCardPhotoActionButtonHandler>();
		}

		/// <summary>
		/// Lazy iterator: nothing runs until it is enumerated, and each enumeration calls
		/// CreateActionButton again, creating new button view models. Example: if the auto-number
		/// handler accepts the field and one name-based handler is registered for that type and
		/// field, two buttons result, the auto-number one first.
		/// </summary>
		public IEnumerable<FieldActionButtonViewModel> GetActionButtons(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition,
											                            IFieldViewModel fieldViewModel, IContext context)
		{
			foreach (IFieldDefinitionBasedActionButtonHandler fieldDefinitionBasedActionButtonHandler in Data.FieldDefinitionBasedHandlers)
			{
				if (fieldDefinitionBasedActionButtonHandler.CanHandleField(objectTypeDefinition, fieldDefinition))
				{
					yield return fieldDefinitionBasedActionButtonHandler.CreateActionButton(objectTypeDefinition, fieldDefinition,
					                                                                        fieldViewModel, context);
				}
			}

			var objectTypeName = objectTypeDefinition.ObjectType.Name;
			// When no handler is registered for this type and field pair, only definition-based
			// buttons are produced.
			if (Data.FieldNameBasedHandlers.TryGet(objectTypeName, fieldDefinition.FieldName, out var handlers))
			{
				foreach (IFieldNameBasedActionButtonHandler fieldNameBasedActionButtonHandler in handlers)
				{
					yield return fieldNameBasedActionButtonHandler.CreateActionButton(objectTypeDefinition, fieldDefinition, fieldViewModel, context);
				}
			}
		}
	}
}
