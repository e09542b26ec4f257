/*
 * Turns a script property into a serializable state item. The factory builds an evaluator for the
 * script against the owner form's script context. Its ValueChanged event is relayed as Changed
 * while anyone listens. Serialize converts the latest script value into the state value and wraps
 * it as JSON. The one-parameter variant keeps the script value unchanged.
 */
namespace DorvaLin.Core.Framework.WebApp.State.Items
{
	using System;
	using Common.Evaluators;
	using DSL.Model.Widget.Property;
	using Form;
	using Newtonsoft.Json.Linq;
	using Scripting;
	using Scripting.Evaluators;

	public class WebAppScriptedStateItem<TScriptValue> : WebAppScriptedStateItem<TScriptValue, TScriptValue>
	{
		// Pass the identity function to the base state item so it knows how to convert the value
		public WebAppScriptedStateItem(IScriptEvaluatorFactory scriptEvaluatorFactory, IFormViewModel ownerForm,
			ScriptProperty scriptProperty) : base(
			scriptEvaluatorFactory, ownerForm, scriptProperty, scriptValue => scriptValue)
		{
		}
	}

	public class WebAppScriptedStateItem<TScriptValue, TStateValue> : WebAppDynamicStateItemBase, IWebAppSerializableStateItem
	{
		readonly Func<TScriptValue, TStateValue> _valueConverter;

		readonly IValueEvaluator<TScriptValue> _evaluator;

		public WebAppScriptedStateItem(IScriptEvaluatorFactory scriptEvaluatorFactory, IFormViewModel ownerForm,
			ScriptProperty scriptProperty, Func<TScriptValue, TStateValue> valueConverter)
		{
			_valueConverter = valueConverter;

			_evaluator = scriptEvaluatorFactory.CreateForScriptProperty<TScriptValue>(
				new ScriptContextProvider(() => ownerForm.ScriptContext), scriptProperty,
				ScriptEvaluatorOptions.Default);
		}
		
		protected override void RegisterListener() => _evaluator.ValueChanged += OnScriptValueChanged;

		protected override void UnregisterListener() => _evaluator.ValueChanged -= OnScriptValueChanged;

		void OnScriptValueChanged(IValueEvaluator valueEvaluator) => NotifyChange();

		/// <summary>
		/// The value is read from the evaluator only when serializing, so a Changed notification
		/// carries no value, and consumers call Serialize to obtain it.
		/// </summary>
		public JToken Serialize() => new JValue(_valueConverter.Invoke(_evaluator.GetValue()));
	}
}
