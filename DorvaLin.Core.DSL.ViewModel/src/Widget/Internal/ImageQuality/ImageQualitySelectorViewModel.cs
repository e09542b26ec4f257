/*
 * Lists the three image qualities inside the popup, writes the picked one back to the owning field
 * and then dismisses the popup. It keeps no selection of its own: SelectedItem reads the field's
 * Value, so it always shows what the field reports.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ImageQuality
{
    public sealed class ImageQualitySelectorViewModel : WidgetViewModel
    {
        private readonly ImageQualityFieldViewModel _fieldViewModel;

        public List<ImageQualityValue> Items { get; private set; }

        public System.Windows.Input.ICommand OnItemSelectedCommand => new SimpleCommand<ImageQualityValue>(OnItemSelected);

        public ImageQualityValue SelectedItem => _fieldViewModel?.Value;

        public ImageQualitySelectorViewModel(ImageQualityFieldViewModel fieldViewModel)
        {
            _fieldViewModel = fieldViewModel;
            FillItems();
        }

        private void FillItems()
        {
            // The list order sets the display order; SelectedItem matches an entry through
            // ImageQualityValue equality by type, not by reference.
            Items = new List<ImageQualityValue>
                    {
                        ImageQualityValue.Original,
                        ImageQualityValue.Medium,
                        ImageQualityValue.Small
                    };
        }

        private void OnItemSelected(ImageQualityValue selectedItem)
        {
            _fieldViewModel.Value = selectedItem;
            OnPropertyChanged(nameof(SelectedItem));
            // Not awaited; the field's Value setter has already cleared its open-popup flag by
            // this point.
            OwnerForm.DismissAsync();
        }
    }
}
