/*
 * Lays out app tiles in a grid from the container width. It fits as many columns as the minimum
 * tile size and spacing allow, then shares the leftover width evenly among tiles and gaps. The
 * minimum tile size depends on whether the device is a phone or a tablet. Results are exposed as
 * bindable properties, and SizesChanged fires after a full calculation.
 */
using System;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Appselection
{
    public class AppSelectorSizeProviderViewModel : BaseViewModel, IAppSelectorSizeProvider
    {
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private double? _previousContainerWidth;

        public event EventHandler SizesChanged;

        private double _desiredInAppSize;
        private double _desiredSpacing;
        private int _numberOfColumns;

        public double MinimumSpacing => Dimensions.AppSelectorMinimumSpacing;
        public double MinimumInAppSize => GetMinimumAppSize();
        /// <summary>
        /// The icon margin is 7% of the tile size; the DesiredInAppSize setter also raises its
        /// change notification.
        /// </summary>
        public double DesiredIconMargin => DesiredInAppSize * 0.07;

        public double DesiredInAppSize
        {
            get => _desiredInAppSize;
            set
            {
                _desiredInAppSize = value;
                OnPropertyChanged(nameof(DesiredInAppSize));
                OnPropertyChanged(nameof(DesiredIconMargin));
            }
        }

        public double DesiredSpacing
        {
            get => _desiredSpacing;
            set
            {
                _desiredSpacing = value;
                OnPropertyChanged(nameof(DesiredSpacing));
            }
        }

        public int NumberOfColumns
        {
            get => _numberOfColumns;
            set
            {
                _numberOfColumns = value;
                OnPropertyChanged(nameof(NumberOfColumns));
            }
        }

        public AppSelectorSizeProviderViewModel(IDeviceInfoProvider deviceInfoProvider)
        {
            _deviceInfoProvider = deviceInfoProvider;
        }

        public void CalculateSizes(double containerWidth)
        {
            // Skips the work when the width differs by less than 0.05 from the last width handled,
            // so tiny layout changes do not recompute; the first call always runs.
            if (_previousContainerWidth.HasValue && Math.Abs(_previousContainerWidth.Value - containerWidth) < 0.05)
            {
                return;
            }

            _previousContainerWidth = containerWidth;

            var spaceForBox = MinimumInAppSize + MinimumSpacing;

            // Example with a minimum size of 80, spacing of 10 and a width of 400: each box needs
            // 90, and (400 - 10) / 90 = 4.33 floors to 4 columns.
            NumberOfColumns = (int)Math.Floor((containerWidth - MinimumSpacing) / spaceForBox);

            // When not even one tile fits, one column at minimum sizes is used and SizesChanged is
            // not raised on this path.
            if (NumberOfColumns < 1)
            {
                NumberOfColumns = 1;
                DesiredInAppSize = MinimumInAppSize;
                DesiredSpacing = MinimumSpacing;
                return;
            }

            var spacesCount = NumberOfColumns + 1;
            var usedSpace = NumberOfColumns * spaceForBox + MinimumSpacing;

            // Spaces include both outer edges. In the example, 400 - (4 * 90 + 10) = 30 is split
            // over 4 tiles plus 5 gaps, giving 3.33 each: tiles of 83.33 and gaps of 13.33, which
            // fill 400 exactly.
            var additionalSpacing = (containerWidth - usedSpace) / (NumberOfColumns + spacesCount);

            DesiredInAppSize = MinimumInAppSize + additionalSpacing;
            DesiredSpacing = MinimumSpacing + additionalSpacing;

            SizesChanged?.Invoke(this, EventArgs.Empty);
        }

        private double GetMinimumAppSize()
        {
            return _deviceInfoProvider.IsPhoneDevice ? Dimensions.AppSelectorSizePhone : Dimensions.AppSelectorSizeTablet;
        }
    }
}
