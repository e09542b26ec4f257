/*
 * Kind of app network item, where App is the zero value and so the default.
 */
namespace DorvaLin.Core.DSL.Model.InApp.Network
{
    public enum AppNetworkItemType
    {
        App, Group, View, Record
    }
}
