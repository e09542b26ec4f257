namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// A condition decided by the condition handler registered under Id. A constant becomes the
    /// id "true" or "false".
    /// </summary>
    public class ConditionIdProperty : ConditionProperty
    {
        public string Id { get; }

        public ConditionIdProperty(string id) : base(id)
        {
            Id = id;
        }

        public ConditionIdProperty(bool constant) : this(constant ? "true" : "false")
        {
        }
    }
}
