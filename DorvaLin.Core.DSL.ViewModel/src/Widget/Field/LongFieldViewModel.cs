/*
 * Supports a field that holds 64-bit integers, supplying the two hooks the numeric base needs. The
 * first is a value editor built from the device info provider plus delegates that return the
 * current value and field definition. The second is a range validator built from the field
 * definition, which the base uses to check minimum and maximum limits.
 */
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data.Validation.RangeValidators;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class LongFieldViewModel : NumericFieldViewModel<long>
    {
        #region members
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        #endregion


        #region constructors

        public LongFieldViewModel(
            IDeviceInfoProvider deviceInfoProvider,
            IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _deviceInfoProvider = deviceInfoProvider;
        }

        #endregion


        #region interface
        protected override IFieldValueEditor<long?> CreateValueEditor()
        {
            // Lambdas rather than plain values are passed, so the editor reads Value and
            // FieldDefinition whenever it calls them, not as they stood when the editor was
            // created.
            return new LongFieldValueEditor(_deviceInfoProvider, () => Value, () => FieldDefinition);
        }

        protected override NumericRangeValidatorBase<long> CreateRangeValidator()
        {
            // The base calls this only once, on the first validation that finds a non-null
            // FieldDefinition, so the validator is built from the definition present at that
            // moment.
            return new LongRangeValidator(FieldDefinition);
        }
        #endregion

    }
}
