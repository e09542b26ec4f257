/*
 * Integer field that also exposes a background color derived from its value: the app background
 * when empty, otherwise the percent-to-color converter's result. ColorValue is computed from
 * Value, so every value change raises it again.
 */
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class PercentFieldViewModel : IntegerFieldViewModel
    {
        public Color ColorValue
        {
            get
            {
                return Value == null ? Colors.AppBackground : PercentToCrossColorConverter.Convert(Value.Value);
            }
        }

        public PercentFieldViewModel(IDeviceInfoProvider deviceInfoProvider, IMainThreadDispatcher mainThreadDispatcher, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageProviders imageProviders, IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base(deviceInfoProvider, mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            OnPropertyChanged("ColorValue");
        }
    }
}
