namespace DorvaLin.Core.DSL.Model.Data
{
    /// <summary>
    /// A command offered in the context menu of a record, at a position among the others.
    /// </summary>
    public class ContextMenuItemDefinition
    {
        public string Id { get; }

        public int Position { get; }

        public ContextMenuItemDefinition(string id, int position)
        {
            Id = id;
            Position = position;
        }
    }
}
