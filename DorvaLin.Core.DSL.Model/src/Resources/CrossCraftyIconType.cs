namespace DorvaLin.Core.DSL.Model.Resources
{
    /// <summary>
    /// InApp is the zero value, so default(CrossCraftyIconType) is InApp. App, DataObject and Link
    /// are the names the icon storage uses for InApp, Record and LinkWith.
    /// </summary>
    public enum CrossCraftyIconType
    {
        InApp,
        Record,
        View,
        LinkWith,
        File,
        Command,
        Field,
        Default,
        App = InApp,
        DataObject = Record,
        Link = LinkWith
    }
}
