using System;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Appselection
{
    /// <summary>
    /// Works out the tile sizes and the number of columns for the app selector.
    /// </summary>
    public interface IAppSelectorSizeProvider
    {
        /// <summary>
        /// min. available space between the tiles (horizontal)
        /// </summary>
        double MinimumSpacing { get; }

        /// <summary>
        /// the size of one tile (width/height)
        /// </summary>
        double MinimumInAppSize { get; }

        /// <summary>
        /// The tile size that is aimed for; it is not smaller than MinimumInAppSize.
        /// </summary>
        double DesiredInAppSize { get; }

        /// <summary>
        /// desired available space between the tiles (horizontal)
        /// </summary>
        double DesiredSpacing { get; }

        /// <summary>
        /// inner padding from label to icon
        /// </summary>
        double DesiredIconMargin { get;  }
        /// <summary>
        /// The number of columns set by the last call to CalculateSizes.
        /// </summary>
        int NumberOfColumns { get; }

        /// <summary>
        /// Call this whenever the width of the container changes; SizesChanged is then raised.
        /// </summary>
        void CalculateSizes(double containerWidth);

        event EventHandler SizesChanged;
    }
}
