namespace DorvaLin.Core.DSL.Model.Command
{
    /// <summary>
    /// What commands and intents share: an id by which they are looked up.
    /// </summary>
    public abstract class BaseCommandDefinition
    {
        public string Id { get; }

        protected BaseCommandDefinition(string id)
        {
            Id = id;
        }
    }
}
