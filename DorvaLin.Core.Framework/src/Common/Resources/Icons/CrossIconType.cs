/*
 * The kinds CrossIcon tells apart when it builds its URL and picks a download.
 */
namespace DorvaLin.Core.Framework.Common.Resources.Icons {
    public enum CrossIconType {
        DataObject,
        ObjectType,
        File,
        View,
        Field,
    }
}
