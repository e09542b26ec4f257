using System;
using System.Reflection;

namespace DorvaLin.Core.Framework.Rendering.Binding
{
    /// <summary>
    /// Copies one view model property onto one renderer property via reflection.
    /// </summary>
    internal class RendererBinding
    {
        private readonly PropertyInfo _targetProperty;
        private readonly PropertyInfo _sourceProperty;

        public RendererBinding(PropertyInfo targetProperty, PropertyInfo sourceProperty)
        {
            _targetProperty = targetProperty;
            _sourceProperty = sourceProperty;
        }

        public void CopyValue(object target, object source)
        {
            // Any failure (wrong target type, missing setter, exception in a getter) is swallowed,
            // so a bad mapping leaves the renderer value unchanged instead of throwing.
            try
            {
                object value = _sourceProperty.GetValue(source);
                _targetProperty.SetValue(target, value);
            }
            catch (Exception)
            {
                // take care that we don't crash the app because of faulty mapping, especially when compiled without DEBUG
            }
        }
    }
}
