/*
 * Immutable page item holding an image id, a name, a target page id and a color; it implements
 * both the image and navigation interfaces, so code can handle it through either one.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Watch.Content.Focus;

namespace DorvaLin.Core.Watch.Content.PageItem
{
    public class AppWatchPageItem : IWatchPageItemWithNavigation, IWatchPageItemWithImage
    {
        public string ImageId { get; }

        public string Name { get; }

        public string TargetPageId { get; }

        public Base.Resource.Color Color { get; }

        public AppWatchPageItem(string image, string name, string target, Base.Resource.Color color)
        {
            this.ImageId = image;
            this.Name = name;
            this.TargetPageId = target;
            this.Color = color;
        }
    }
}
