/*
 * Integer version of the numeric field view model. It plugs an integer value editor and an integer
 * range validator into the shared numeric field logic.
 */
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data.Validation.RangeValidators;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
	public class IntegerFieldViewModel : NumericFieldViewModel<int>
	{
		private readonly IDeviceInfoProvider _deviceInfoProvider;

		public IntegerFieldViewModel(IDeviceInfoProvider deviceInfoProvider, IMainThreadDispatcher mainThreadDispatcher, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageProviders imageProviders, IScriptEvaluatorFactory scriptEvaluatorFactory) : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
		{
			_deviceInfoProvider = deviceInfoProvider;
		}

		protected override IFieldValueEditor<int?> CreateValueEditor()
		{
			// The lambdas read Value and FieldDefinition each time they are called, so the editor
			// sees current values rather than those present at creation.
			return new IntegerFieldValueEditor(_deviceInfoProvider, () => Value, () => FieldDefinition);
		}

		protected override NumericRangeValidatorBase<int> CreateRangeValidator()
		{
			// Range limits come from the field definition.
			return new IntegerRangeValidator(FieldDefinition);
		}
	}
}
