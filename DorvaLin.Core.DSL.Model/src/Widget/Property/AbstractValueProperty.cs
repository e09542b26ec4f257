namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// A property that carries one typed value.
    /// </summary>
    public abstract class AbstractValueProperty<T> : AbstractProperty
    {
        public T Value { get; }

        protected AbstractValueProperty(T value) : base(value)
        {
            Value = value;
        }
    }
}
