/*
 * Creates value evaluators for script and scriptable properties. Every method takes a
 * ScriptContextProvider delegate instead of a context. options defaults to Default, and the
 * progress tracker may be left null.
 */
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.Framework.Scripting.Evaluators
{
    public interface IScriptEvaluatorFactory
    {

        /// <summary>
        /// For a plain script property, the caller chooses TValue freely; it is not tied to a
        /// property type.
        /// </summary>
        IValueEvaluator<TValue> CreateForScriptProperty<TValue>(
            ScriptContextProvider scriptContextProvider,
            ScriptProperty scriptProperty,
            ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default,
            IProgressTracker progressTracker = null
        );


        /// <summary>
        /// TValue here equals the scriptable property's own type, so the evaluator yields values of
        /// that type.
        /// </summary>
        IValueEvaluator<TValue> CreateForScriptableProperty<TValue>(
            ScriptContextProvider scriptContextProvider,
            ScriptableProperty<TValue> scriptableProperty,
            ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default,
            IProgressTracker progressTracker = null
        );

        /// <summary>
        /// Always use this when you need an evaluator for a property that has not directly a value but is a container for a value, for example EnableProperty
        /// </summary>
        IValueEvaluator<TPropertyValue> CreateForScriptableProperty<TProperty, TPropertyValue>(
            ScriptContextProvider scriptContextProvider,
            ScriptableProperty<TProperty> scriptableProperty,
            ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default,
            IProgressTracker progressTracker = null
        ) where TProperty : AbstractValueProperty<TPropertyValue>;


        /// <summary>
        /// The nullable variant for value types. For a ScriptableProperty&lt;int&gt;, the
        /// evaluator's type is int?, which adds a null state to the values.
        /// </summary>
        IValueEvaluator<TValue?> CreateNullableForScriptableProperty<TValue>(
            ScriptContextProvider scriptContextProvider,
            ScriptableProperty<TValue> scriptableProperty,
            ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default,
            IProgressTracker progressTracker = null
        ) where TValue : struct;
        
        
        /// <summary>
        /// The container variant with a nullable result. TProperty must derive from
        /// AbstractValueProperty&lt;TPropertyValue&gt;, and TPropertyValue must be a struct; for
        /// example, bool gives an evaluator of bool?.
        /// </summary>
        IValueEvaluator<TPropertyValue?> CreateNullableForScriptableProperty<TProperty, TPropertyValue>(
            ScriptContextProvider scriptContextProvider,
            ScriptableProperty<TProperty> scriptableProperty,
            ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default,
            IProgressTracker progressTracker = null
        ) where TProperty : AbstractValueProperty<TPropertyValue> where TPropertyValue : struct;


        /// <summary>
        /// No constraint links the two type parameters, so TEvaluatedValue may differ from
        /// TScriptablePropertyValue.
        /// </summary>
        IValueEvaluator<TEvaluatedValue> CreateForScriptablePropertyWithEvaluatedType<TEvaluatedValue, TScriptablePropertyValue>(
            ScriptContextProvider scriptContextProvider,
            ScriptableProperty<TScriptablePropertyValue> scriptableProperty,
            ScriptEvaluatorOptions options = ScriptEvaluatorOptions.Default,
            IProgressTracker progressTracker = null
        );

    }
}
