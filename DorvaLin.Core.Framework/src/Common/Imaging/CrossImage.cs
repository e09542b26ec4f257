/*
 * Describes an image as a list of source items, each with loader flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Storage;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging.Source;

namespace DorvaLin.Core.Framework.Common.Imaging
{
    public class CrossImage : ICrossImage
    {
        private static readonly Dictionary<string, ICrossImage> ResourceImageCache = new Dictionary<string, ICrossImage>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Resource images are cached per name, ignoring case, so "Icon" and "icon" return the same
        /// instance. CrossImage keeps reference equality, so that instance is also one bitmap-cache
        /// key, while FromFile makes a new instance on every call.
        /// </summary>
        public static ICrossImage FromResource(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                return Empty;

            if (!ResourceImageCache.TryGetValue(resourceName, out var crossImage))
            {
                crossImage = new CrossImage(new CrossImageItem(new CrossImageResourceSource(resourceName), CrossImageLoaderFlags.None));
                ResourceImageCache[resourceName] = crossImage;
            }

            return crossImage;
        }

        public static ICrossImage FromFile(ICrossPlatformFile file)
        {
            return new CrossImage(new CrossImageItem(new CrossImageFileSource(file), CrossImageLoaderFlags.None));
        }

        public static readonly ICrossImage Empty = new CrossImage(Array.Empty<CrossImageItem>());

        public IReadOnlyList<CrossImageItem> Items { get; }
        /// <summary>
        /// An item counts unless its source reports Valid as false, so Empty, with no items, is
        /// never valid.
        /// </summary>
        public bool Valid => Items != null && Items.Any(item => item.Source.Valid != false);
        public TimeSpan? Delay { get; set; }

        internal CrossImage(IReadOnlyList<CrossImageItem> items)
        {
            Items = items;
        }

        private CrossImage(CrossImageItem item) : this(new[] { item })
        {
        }
    }
}
