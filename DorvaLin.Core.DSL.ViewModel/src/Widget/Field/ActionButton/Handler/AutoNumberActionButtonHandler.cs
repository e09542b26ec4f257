/*
 * Offers a generate button next to a string field that its object type names as the auto-number
 * field, provided the feature set reports auto-number generation as available. Pressing the button
 * asks the backend for a new number and writes it into that field of the context's primary data
 * object. Backend failures are passed to the general exception handler instead of escaping the
 * command.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.GeneralExceptionHandling;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton.Handler
{
	public class AutoNumberActionButtonHandler : FieldActionButtonHandlerBase, IFieldDefinitionBasedActionButtonHandler
	{
		#region Fields

		private readonly IFeatureSet _featureSet;
		private readonly IBackend _backend;
		private readonly IGeneralExceptionHandler _exceptionHandler;

		#endregion

		#region Constructor

		public AutoNumberActionButtonHandler(IFeatureSet featureSet, IBackend backend, IGeneralExceptionHandler exceptionHandler)
		{
			_featureSet = featureSet;
			_backend = backend;
			_exceptionHandler = exceptionHandler;
		}

		#endregion

		#region IFieldActionButtonHandler

		/// <summary>
		/// All four conditions must hold; the empty check rejects object types with no auto-number
		/// field before the name comparison, and the feature flag is checked last.
		/// </summary>
		public bool CanHandleField(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition)
		{
			return fieldDefinition.FieldType == FieldType.String
				   && !string.IsNullOrEmpty(objectTypeDefinition.AutoNumberField)
				   && fieldDefinition.FieldName.Equals(objectTypeDefinition.AutoNumberField)
				   && _featureSet.AutoNumberGeneration.IsAvailable;
		}

		public override FieldActionButtonViewModel CreateActionButton(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition, IFieldViewModel fieldViewModel, IContext context)
		{

			// The command captures the definitions and context; no backend call happens until the
			// button is pressed.
			var asyncCommand = new AsyncCommand(async () =>
			{
				await GenerateAutoNumberAsync(objectTypeDefinition.ObjectType.Name, fieldDefinition.FieldName, context);
			});

			return new FieldActionButtonViewModel("fieldaction_generate_autonumber", asyncCommand, ActionButtonType.NextToTheLine);
		}

		#endregion

		#region Methods

		private async Task GenerateAutoNumberAsync(LorleRix.DomainEntity.ObjectTypeName objectTypeName, LorleRix.DomainEntity.FieldName fieldName, IContext context)
		{
			var coreDataObject = GetPrimaryCoreDataObject(context);
			// Without a primary data object there is nowhere to write the number, so the backend
			// is not called.
			if (coreDataObject == null)
			{
				return;
			}

			try
			{
				var autoNumber = await _backend.GenerateAutoNumber(objectTypeName, fieldName);
				// A null result leaves the field's current value untouched.
				if (autoNumber != null)
				{
					coreDataObject[fieldName].SetValue(autoNumber.Value);
				}
			}
			catch (BackendException e)
			{
				// Only BackendException is handled here; any other exception propagates out of the
				// command.
				_exceptionHandler.HandleOnAction(e);
			}
		}

		#endregion
	}
}
