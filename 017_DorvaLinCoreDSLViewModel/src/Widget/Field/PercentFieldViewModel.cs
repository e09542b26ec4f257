using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class PercentFieldViewModel : IntegerFieldViewModel
    {
        public Color ColorValue
        {
            get
            {
                // An empty field shows the app background instead of a gradient colour.
                return Value == null ? Colors.AppBackground : PercentToCrossColorConverter.Convert(Value.Value);
            }
        }

        public PercentFieldViewModel(IFeatureSet featureSet) : base(featureSet)
        {
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            // The colour depends on the value, so it must be refreshed on every change.
            OnPropertyChanged("ColorValue");
        }
    }
}
