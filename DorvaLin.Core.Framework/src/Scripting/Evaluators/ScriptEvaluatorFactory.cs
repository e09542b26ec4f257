/*
 * Builds an IValueEvaluator for a widget property by choosing among three evaluators. A null
 * property gets a DefaultValueEvaluator. A property that holds a script gets a
 * ScriptPropertyEvaluator, which receives the context provider, options and progress tracker.
 * Otherwise the property's static value is wrapped in a StaticValueEvaluator. The overloads differ
 * only in how that static value is unwrapped: it is taken as is, read from an
 * AbstractValueProperty's Value, lifted to a nullable type, or converted with
 * ScriptValueConverter.
 */
namespace DorvaLin.Core.Framework.Scripting.Evaluators
{
    using DSL.Model.Widget.Property;

    using Common.Evaluators;
    using Common.Progress;

    using Interop;

    internal class ScriptEvaluatorFactory : IScriptEvaluatorFactory
    {
        /// <summary>
        /// A ScriptProperty is always a script here, so the only other outcome is the default
        /// evaluator for a null property.
        /// </summary>
        public IValueEvaluator<TValue> CreateForScriptProperty<TValue>(ScriptContextProvider scriptContextProvider, ScriptProperty scriptProperty, ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default, IProgressTracker progressTracker = null)
        {
            if (scriptProperty == null)
            {
                return new DefaultValueEvaluator<TValue>();
            }

            return new ScriptPropertyEvaluator<TValue>(scriptContextProvider, scriptProperty, options, progressTracker);
        }

        public IValueEvaluator<TValue> CreateForScriptableProperty<TValue>(ScriptContextProvider scriptContextProvider, ScriptableProperty<TValue> scriptableProperty, ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default, IProgressTracker progressTracker = null)
        {
            if (scriptableProperty == null)
            {
                return new DefaultValueEvaluator<TValue>();
            }

            // ContainsScript is checked before StaticValue, so a script wins and any static value
            // is ignored.
            if (scriptableProperty.ContainsScript)
            {
                return new ScriptPropertyEvaluator<TValue>(scriptContextProvider, scriptableProperty.Script, options, progressTracker);
            }

            return new StaticValueEvaluator<TValue>(scriptableProperty.StaticValue);
        }
        
        /// <summary>
        /// TPropertyValue appears only in the constraint, so C# cannot infer it from the arguments
        /// and callers must name both type arguments.
        /// </summary>
        public IValueEvaluator<TPropertyValue> CreateForScriptableProperty<TProperty, TPropertyValue>(ScriptContextProvider scriptContextProvider, ScriptableProperty<TProperty> scriptableProperty, ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default, IProgressTracker progressTracker = null)
            where TProperty : AbstractValueProperty<TPropertyValue>
        {
            if (scriptableProperty == null)
            {
                return new DefaultValueEvaluator<TPropertyValue>();
            }

            if (scriptableProperty.ContainsScript)
            {
                return new ScriptPropertyEvaluator<TPropertyValue>(scriptContextProvider, scriptableProperty.Script, options, progressTracker);
            }

            // A null wrapper is sent to the default evaluator, because reading .Value on it below
            // would throw a NullReferenceException.
            if (scriptableProperty.StaticValue == null)
            {
                return new DefaultValueEvaluator<TPropertyValue>();
            }

            return new StaticValueEvaluator<TPropertyValue>(scriptableProperty.StaticValue.Value);
        }

        /// <summary>
        /// The static TValue is lifted implicitly to TValue?, so the static branch always holds a
        /// value, while a script may still evaluate to null.
        /// </summary>
        public IValueEvaluator<TValue?> CreateNullableForScriptableProperty<TValue>(ScriptContextProvider scriptContextProvider, ScriptableProperty<TValue> scriptableProperty, ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default, IProgressTracker progressTracker = null)
            where TValue : struct
        {
            if (scriptableProperty == null)
            {
                return new DefaultValueEvaluator<TValue?>();
            }

            if (scriptableProperty.ContainsScript)
            {
                return new ScriptPropertyEvaluator<TValue?>(scriptContextProvider, scriptableProperty.Script, options, progressTracker);
            }

            return new StaticValueEvaluator<TValue?>(scriptableProperty.StaticValue);
        }

        public IValueEvaluator<TPropertyValue?> CreateNullableForScriptableProperty<TProperty, TPropertyValue>(ScriptContextProvider scriptContextProvider, ScriptableProperty<TProperty> scriptableProperty, ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default, IProgressTracker progressTracker = null)
            where TProperty : AbstractValueProperty<TPropertyValue>
            where TPropertyValue : struct
        {
            if (scriptableProperty == null)
            {
                return new DefaultValueEvaluator<TPropertyValue?>();
            }

            if (scriptableProperty.ContainsScript)
            {
                return new ScriptPropertyEvaluator<TPropertyValue?>(scriptContextProvider, scriptableProperty.Script, options, progressTracker);
            }

            // This guard works as in the non-nullable overload above; a missing wrapper means the
            // default evaluator, not a null static value.
            if (scriptableProperty.StaticValue == null)
            {
                return new DefaultValueEvaluator<TPropertyValue?>();
            }

            return new StaticValueEvaluator<TPropertyValue?>(scriptableProperty.StaticValue.Value);
        }

        public IValueEvaluator<TEvaluatedValue> CreateForScriptablePropertyWithEvaluatedType<TEvaluatedValue, TScriptablePropertyValue>(ScriptContextProvider scriptContextProvider, ScriptableProperty<TScriptablePropertyValue> scriptableProperty, ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default, IProgressTracker progressTracker = null)
        {
            if (scriptableProperty == null)
            {
                return new DefaultValueEvaluator<TEvaluatedValue>();
            }

            if (scriptableProperty.ContainsScript)
            {
                return new ScriptPropertyEvaluator<TEvaluatedValue>(scriptContextProvider, scriptableProperty.Script, options, progressTracker);
            }

            // The static value is converted once, when the evaluator is created, rather than on
            // each evaluation, and the result is then cast to TEvaluatedValue.
            return new StaticValueEvaluator<TEvaluatedValue>((TEvaluatedValue)ScriptValueConverter.ConvertValue(scriptableProperty.StaticValue, typeof(TEvaluatedValue)));
        }

    }
}
