using System;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Scripting.Data;

namespace DorvaLin.Core.Framework.Scripting
{
    /// <summary>
    /// Evaluates a script property lazily, creating the script on first use and listening to its
    /// input fields.
    /// </summary>
    public class ScriptPropertyEvaluator<TReturnValueType>
    {
        private readonly IScriptFactory _scriptFactory;
        private readonly Func<IScriptContext> _scriptContextFunc;
        private readonly IScriptProperty _scriptProperty;
        private IScriptInstance _scriptInstance;
        private InputFieldsListener _inputFieldsListener;
        private readonly bool _cachedMode;
        private bool _hasCachedValue;
        private TReturnValueType _cachedValue;

        private IScriptContext ScriptContext => _scriptContextFunc?.Invoke();

        public TReturnValueType Value => GetValue();

        public event EventHandler ValueChanged;

        public ScriptPropertyEvaluator(IScriptFactory scriptFactory, Func<IScriptContext> scriptContextFunc,
            IScriptProperty scriptProperty, bool cachedMode = true)
        {
            _scriptFactory = scriptFactory;
            _scriptContextFunc = scriptContextFunc;
            _scriptProperty = scriptProperty;
            _cachedMode = cachedMode;
        }

        /// <summary>
        /// In cached mode the script runs once until an input field changes; otherwise it runs on
        /// every read.
        /// </summary>
        public TReturnValueType GetValue()
        {
            if (_cachedMode)
            {
                if (!_hasCachedValue)
                {
                    _cachedValue = CalculateValue();
                    _hasCachedValue = true;
                }
                return _cachedValue;
            }
            return CalculateValue();
        }

        private TReturnValueType CalculateValue()
        {
            if (_scriptInstance == null)
            {
                // Without a script property no instance is created, so every read recomputes the
                // default.
                if (_scriptProperty == null)
                    return default(TReturnValueType);
                // The context function is read at first evaluation, not at construction, so it may
                // still be unset when the evaluator is built.
                _scriptInstance = _scriptFactory.CreateScriptInstance(_scriptProperty.Source, ScriptContext);
                RegisterToFieldChanges();
            }

            try
            {
                return _scriptInstance.Evaluate<TReturnValueType>();
            }
            catch (ScriptException)
            {
                return default(TReturnValueType);
            }
        }

        private void OnInputFieldsChanged(object sender, EventArgs e)
        {
            // Invalidated before notifying so listeners reading Value get a fresh result.
            _hasCachedValue = false;
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RegisterToFieldChanges()
        {
            if (_scriptProperty.Inputs != null)
            {
                _inputFieldsListener = new InputFieldsListener(ScriptContext, _scriptProperty.Inputs);
                _inputFieldsListener.InputFieldsChanged += OnInputFieldsChanged;
            }
        }

        private void UnregisterFromFieldChanges()
        {
            if (_inputFieldsListener != null)
            {
                _inputFieldsListener.InputFieldsChanged -= OnInputFieldsChanged;
            }
        }

        /// <summary>
        /// Safe to call before any evaluation; the listener only exists once the script was
        /// created.
        /// </summary>
        public void OnUnload()
        {
            UnregisterFromFieldChanges();
            _inputFieldsListener?.OnUnload();
        }
    }
}
