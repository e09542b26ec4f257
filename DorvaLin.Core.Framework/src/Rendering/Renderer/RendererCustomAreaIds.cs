/*
 * Holds the string id of a custom renderer area.
 */
namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    public static class RendererCustomAreaIds
    {
        public static string ListRadialMenu = "LIST_RADIAL_MENU";
    }
}
