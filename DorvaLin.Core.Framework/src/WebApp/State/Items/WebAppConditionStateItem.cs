/*
 * Exposes a condition aggregator's value as a serializable state item. The aggregator's
 * ValueChanged event is relayed as Changed, subscribed only while Changed has handlers, and
 * Serialize wraps the current value as a JSON value.
 */
namespace DorvaLin.Core.Framework.WebApp.State.Items
{
	using Condition;
	using Newtonsoft.Json.Linq;

	public sealed class WebAppConditionStateItem : WebAppDynamicStateItemBase, IWebAppSerializableStateItem
	{
		readonly IConditionAggregator _conditionAggregator;

		public WebAppConditionStateItem(IConditionAggregator conditionAggregator)
		{
			_conditionAggregator = conditionAggregator;
		}

		protected override void RegisterListener()
		{
			_conditionAggregator.ValueChanged += OnAggregatorValueChanged;
		}

		protected override void UnregisterListener()
		{
			_conditionAggregator.ValueChanged -= OnAggregatorValueChanged;
		}

		void OnAggregatorValueChanged(object sender, ConditionValueChangedArgs eventArgs)
		{
			NotifyChange();
		}
		
		public JToken Serialize() => new JValue(_conditionAggregator.Value);
	}
}
