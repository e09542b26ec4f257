namespace DorvaLin.Core.DSL.Model.Resources
{
    /// <summary>
    /// InApp is the zero value, so default(CrossCraftyIconType) is InApp.
    /// </summary>
    public enum CrossCraftyIconType
    {
        InApp,
        Record,
        View,
        LinkWith,
        File,
        Command,
        Field
    }
}
