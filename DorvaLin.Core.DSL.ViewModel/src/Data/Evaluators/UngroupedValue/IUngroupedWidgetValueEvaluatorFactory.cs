/*
 * Declares a factory for value evaluators that yield ungrouped widget values.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Scripting;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.UngroupedValue
{
    public interface IUngroupedWidgetValueEvaluatorFactory
    {
        /// <summary>
        /// The custom unit property defaults to null and the refresh mode to RefreshMode.Static
        /// when omitted.
        /// </summary>
        IValueEvaluator<IUngroupedWidgetValue> CreateMetricEvaluator(
            IContext context,
            ScriptContextProvider scriptContextProvider,
            UngroupedValueProperty valueProperty,
            ScriptableProperty<string> customUnitProperty = null,
            RefreshMode refreshMode = RefreshMode.Static);
    }
}
