namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// Base of every widget definition property. Keeps the raw value the property was built from,
    /// as read from the definition JSON.
    /// </summary>
    public abstract class AbstractProperty
    {
        public object RawValue { get; }

        protected AbstractProperty(object rawValue)
        {
            RawValue = rawValue;
        }
    }
}
