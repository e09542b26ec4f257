/*
 * View model that exposes a tag's properties for display, turns its icon into an image once at
 * construction through the image providers, and opens the tag's URL through the system services
 * when there is one.
 */
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Data.Tagging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Tags
{
    public class TagViewModel : BaseViewModel
    {
        private readonly ISystemServices _systemServices;
        private readonly ICoreTag _tag;
        public ICoreTag Tag => _tag;

        public string Title => _tag.Title;
        public CoreTagType Type => _tag.Type;
        public bool IsSmartTag => _tag.IsSmartTag;
        public string Source => _tag.Source;
        public string Category => _tag.Category;
        public string Description => _tag.Description;
        /// <summary>
        /// HasLink and OpenLink both check Url for null, so OpenLink does nothing whenever HasLink
        /// is false.
        /// </summary>
        public bool HasLink => _tag.Url != null;
        public string LinkTitle => "Link öffnen: " + Source;
        public ICrossImage Icon { get; }

        public TagViewModel(
            ISystemServices systemServices,
            IImageProviders imageProviders,
            ICoreTag tag)
        {
            _systemServices = systemServices;
            _tag = tag;
            // A tag without an icon leaves Icon null, and the image providers are not called.
            Icon = tag.Icon != null
                ? imageProviders.GetIconImage(tag.Icon, IconImageOptions.Default)
                : null;
        }

        public void OpenLink()
        {
            if (_tag.Url != null)
            {
                _systemServices.OpenUri(_tag.Url);
            }
        }
    }
}
