namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// One named entry of a web widget's state.
    /// </summary>
    public abstract class WebAppStateItemProperty
    {
        public string Name { get; }

        protected WebAppStateItemProperty(string name)
        {
            Name = name;
        }
    }
}
