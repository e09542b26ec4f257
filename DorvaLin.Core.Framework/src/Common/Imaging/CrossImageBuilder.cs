/*
 * Collects image sources in the order added and builds a CrossImage from them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Framework.Common.Imaging.Source;

namespace DorvaLin.Core.Framework.Common.Imaging
{
    public class CrossImageBuilder
    {
        private CrossImageItem _singleItem;
        private List<CrossImageItem> _itemList;

        public CrossImageBuilder AddImageResource(string resourceName, CrossImageLoaderFlags loaderFlags = CrossImageLoaderFlags.None)
        {
            AddSource(new CrossImageResourceSource(resourceName), loaderFlags);
            return this;
        }

        public CrossImageBuilder AddImageFile(ICrossPlatformFile file, CrossImageLoaderFlags loaderFlags = CrossImageLoaderFlags.None)
        {
            AddSource(new CrossImageFileSource(file), loaderFlags);
            return this;
        }

        public CrossImageBuilder AddImageFileTask(Func<Task<ICrossPlatformFile>> fileTask, CrossImageLoaderFlags loaderFlags = CrossImageLoaderFlags.None)
        {
            AddSource(new CrossImageFileTaskSource(fileTask), loaderFlags);
            return this;
        }

        /// <summary>
        /// Avoids allocating a list for a single source: the first add fills _singleItem, and the
        /// second moves both items into _itemList in order and clears _singleItem. Later adds
        /// append to the list.
        /// </summary>
        private void AddSource(ICrossImageSource source, CrossImageLoaderFlags loaderFlags)
        {
            var item = new CrossImageItem(source, loaderFlags);

            if (_itemList != null)
            {
                _itemList.Add(item);
            }
            else if (_singleItem == null)
            {
                _singleItem = item;
            }
            else
            {
                _itemList = new List<CrossImageItem> {_singleItem, item};
                _singleItem = null;
            }
        }

        /// <summary>
        /// One add gives a one-item array, two or more give the list, and none gives an empty image
        /// whose Valid is false.
        /// </summary>
        public ICrossImage Build()
        {
            if (_itemList != null)
            {
                return new CrossImage(_itemList);
            }

            if (_singleItem != null)
            {
                return new CrossImage(new[] { _singleItem });
            }

            return new CrossImage(Array.Empty<CrossImageItem>());
        }
    }
}
