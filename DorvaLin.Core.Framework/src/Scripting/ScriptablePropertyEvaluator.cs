using System;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.Framework.Scripting
{
    /// <summary>
    /// Exposes a property that is either a fixed value or a script result behind one Value and
    /// ValueChanged.
    /// </summary>
    public class ScriptablePropertyEvaluator<TValue>
    {
        private ScriptPropertyEvaluator<TValue> _scriptPropertyEvaluator;
        private readonly TValue _staticValue;

        public TValue Value => GetPropertyValue();
        
        /// <summary>
        /// Raised only for script-backed properties; a static value never changes.
        /// </summary>
        public event EventHandler ValueChanged;

        private ScriptablePropertyEvaluator(IScriptFactory scriptFactory, Func<IScriptContext> scriptContextFunc, ScriptProperty scriptProperty)
        {
            _scriptPropertyEvaluator = new ScriptPropertyEvaluator<TValue>(scriptFactory, scriptContextFunc, scriptProperty);
            _scriptPropertyEvaluator.ValueChanged += OnScriptPropertyChanged;
        }

        private ScriptablePropertyEvaluator(TValue staticValue)
        {
            _staticValue = staticValue;
        }
        
        public static ScriptablePropertyEvaluator<TValue> Create(IScriptFactory scriptFactory, Func<IScriptContext> scriptContextFunc, ScriptableProperty<TValue> scriptableProperty)
        {
            // A missing property yields the type's default, e.g. null for CreateNullable.
            if (scriptableProperty == null)
            {
                return new ScriptablePropertyEvaluator<TValue>(default(TValue));
            }

            if (scriptableProperty.ContainsScript)
            {
                return new ScriptablePropertyEvaluator<TValue>(scriptFactory, scriptContextFunc, scriptableProperty.Script);
            }
            
            return new ScriptablePropertyEvaluator<TValue>(scriptableProperty.StaticValue);
        }
        
        /// <summary>
        /// Wraps a non-nullable property as nullable so a missing property can be told apart from
        /// the default value of the struct.
        /// </summary>
        public static ScriptablePropertyEvaluator<TProperty?> CreateNullable<TProperty>(IScriptFactory scriptFactory, Func<IScriptContext> scriptContextFunc, ScriptableProperty<TProperty> scriptableProperty) where TProperty : struct
        {
            if (scriptableProperty == null)
            {
                return new ScriptablePropertyEvaluator<TProperty?>(default(TProperty?));
            }
            
            if (scriptableProperty.ContainsScript)
            {
                return new ScriptablePropertyEvaluator<TProperty?>(scriptFactory, scriptContextFunc, scriptableProperty.Script);
            }
            
            return new ScriptablePropertyEvaluator<TProperty?>(scriptableProperty.StaticValue);
        }

        private TValue GetPropertyValue()
        {
            if (_scriptPropertyEvaluator != null)
            {
                return _scriptPropertyEvaluator.Value;
            }

            return _staticValue;
        }

        private void OnScriptPropertyChanged(object sender, EventArgs eventArgs)
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// After unloading, Value falls back to the static value, which is default for
        /// script-backed instances.
        /// </summary>
        public void OnUnload()
        {
            if (_scriptPropertyEvaluator != null)
            {
                _scriptPropertyEvaluator.ValueChanged -= OnScriptPropertyChanged;
                _scriptPropertyEvaluator.OnUnload();
                _scriptPropertyEvaluator = null;
            }
        }
    }
}
