namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// A view object context definition. A view object is an interface-wide object stored centrally on the server.
    /// </summary>
    public class ViewObjectContextItemDefinition : ContextItemDefinition
    {
    }
}
