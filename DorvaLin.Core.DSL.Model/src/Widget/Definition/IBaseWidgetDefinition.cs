namespace DorvaLin.Core.DSL.Model.Widget.Definition
{
    /// <summary>
    /// Base class for widget definitions.
    /// </summary>
    /// <remarks>
    /// Can therefore be embedded basically everywhere.
    /// </remarks>
    public interface IBaseWidgetDefinition
    {
        /// <summary>
        /// The only member shared by every widget definition. All child-owner interfaces type their
        /// children as this interface.
        /// </summary>
        string Name { get; set; }
    }
}
