/*
 * Lays out and draws the top summary block of the business card preview: the front card image, an
 * optional back image below it, a checkbox for keeping the photo as an archive document and a
 * button for scanning the back side. Measure computes and caches every rectangle. It first places
 * the controls to the right of the front image, and if the label or the button would pass the
 * right padding it stacks them below the images instead. Draw and OnTapped reuse those cached
 * rectangles, so they reflect the state seen at the last Measure. Taps become command executions
 * on the bound view model.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Overview
{
    public class BusinessCardOverviewSummaryRenderer : ViewRendererBase, ITapInteractiveRenderer, IBindableRenderer
    {
        private const double PADDING_TOP = 24;
        private const double PADDING_LEFT = 24;
        private const double PADDING_BOTTOM = 24;
        private const double PADDING_RIGHT = 24;
        private const double BUSINESS_CARD_IMAGE_WIDTH = 200;
        private const double BUSINESS_CARD_IMAGE_HEIGHT = 126;
        private const double OFFSET_TOP_OF_IMAGE = 8;
        private const double SPACING_CHECKBOX_BUTTON = 16;
        private const double SPACING_BETWEEN_IMAGE_AND_CONTROLS = 32;
        private const double CHECKBOX_ICON_SIZE = 32;
        private const double CHECKBOX_TEXT_FONT_SIZE = 18;
        private const double SPACING_CHECKBOX_TEXT = 4;
        private const double SCAN_BACKSIDE_BUTTON_LABEL_FONT_SIZE = 18;
        private const double BUTTON_PADDING_WIDTH = 32;
        private const double SPACING_BETWEEN_FRONT_BACK_IMAGE = 8;

        /// <summary>
        /// Layout results written by Measure and read by Draw and OnTapped; hidden controls get an
        /// empty rect at the origin.
        /// </summary>
        private CrossRect _frontImageRect;
        private CrossRect _backImageRect;
        private CrossRect _saveAsArchiveDocumentLabelRect;
        private CrossRect _saveAsArchiveDocumentCheckboxRect;
        private CrossRect _scanBacksideButtonRect;

        public override Color BackgroundColor { get; } = Colors.BlockContentStyleBackground;

        public ICrossImage FrontImage { get; set; }
        public ICrossImage BackImage { get; set; }
        public ICommand ScanBackSideCommand { get; set; }
        public ICommand SaveAsArchiveDocumentCheckboxClickedCommand { get; set; }

        /// <summary>
        /// The setters of the three flags below invalidate drawing, so the block is repainted after
        /// a bound value changes.
        /// </summary>
        private bool _scanBackImageButtonVisible;
        public bool ScanBackImageButtonVisible
        {
            get { return _scanBackImageButtonVisible; }
            set
            {
                _scanBackImageButtonVisible = value;
                InvalidateDrawing();
            }
        }

        private bool _saveImageAsArchiveDocumentCheckboxVisible;
        public bool SaveImageAsArchiveDocumentCheckboxVisible
        {
            get { return _saveImageAsArchiveDocumentCheckboxVisible; }
            set
            {
                _saveImageAsArchiveDocumentCheckboxVisible = value;
                InvalidateDrawing();
            }
        }

        private bool _saveImageAsArchiveDocument;
        public bool SaveImageAsArchiveDocument
        {
            get { return _saveImageAsArchiveDocument; }
            set
            {
                _saveImageAsArchiveDocument = value;
                InvalidateDrawing();
            }
        }


        /// <summary>
        /// Picks the checked or unchecked icon from the current flag each time the block is drawn.
        /// </summary>
        private ICrossImage SaveImageAsArchiveDocumentCheckBoxIcon
        {
            get { return SaveImageAsArchiveDocument ? CheckBoxCheckedIcon : CheckboxIcon; }
        }

        private ICrossImage CheckBoxCheckedIcon { get; } = CrossImage.FromResource("control_checkbox_checked");
        private ICrossImage CheckboxIcon { get; } = CrossImage.FromResource("control_checkbox_unchecked");

        /// <summary>
        /// Connects every public renderer property to the summary view model; the two availability
        /// flags drive visibility, and the checkbox command toggles the view model's archive flag.
        /// </summary>
        public void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            var set =
                bindingFactory
                        .CreateBindingSet<BusinessCardOverviewSummaryRenderer, BusinessCardOverviewSummaryViewModel>
                                ();
            set.Bind(renderer => renderer.FrontImage, viewModel => viewModel.FrontImage);
            set.Bind(renderer => renderer.BackImage, viewModel => viewModel.BackImage);
            set.Bind(renderer => renderer.ScanBackSideCommand, viewModel => viewModel.ScanBackSideCommand);
            set.Bind(renderer => renderer.ScanBackImageButtonVisible,
                viewModel => viewModel.ScanBackImageAvailable);
            set.Bind(renderer => renderer.SaveImageAsArchiveDocumentCheckboxVisible,
                viewModel => viewModel.ImageArchivingAvailable);
            set.Bind(renderer => renderer.SaveImageAsArchiveDocument,
                viewModel => viewModel.SaveImageAsArchiveDocument);
            set.Bind(renderer => renderer.SaveAsArchiveDocumentCheckboxClickedCommand,
                viewModel => viewModel.SaveAsArchiveDocumentCheckboxClickedCommand);
            set.Apply();
        }

        public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            // The front image always sits at (24, 24) with a fixed 200 by 126 size, so its bottom
            // is 150 and its right edge is 224.
            _frontImageRect = new CrossRect(new CrossPoint(PADDING_LEFT, PADDING_TOP),
                    new CrossSize(BUSINESS_CARD_IMAGE_WIDTH, BUSINESS_CARD_IMAGE_HEIGHT));
            // In the side-by-side layout the controls start 8 below the image top (y = 32) and 32
            // to the right of the image (x = 256).
            var controlsTopPosition = _frontImageRect.Top + OFFSET_TOP_OF_IMAGE;
            var controlsLeftPosition = _frontImageRect.Right + SPACING_BETWEEN_IMAGE_AND_CONTROLS;
            _saveAsArchiveDocumentCheckboxRect = MeasureCheckBoxRect(controlsLeftPosition, controlsTopPosition);
            _saveAsArchiveDocumentLabelRect = MeasureCheckBoxLabel(measuringCanvas, sizeSpec,
                    _saveAsArchiveDocumentCheckboxRect,
                    Strings.BusinessCardScannerSavePhotoCheckboxLabel, controlsTopPosition);
            // With the checkbox shown, the button goes 16 below the 32-unit icon, at y = 32 + 32 +
            // 16 = 80; otherwise it takes the checkbox's place at y = 32.
            var controlsBottomPosition = SaveImageAsArchiveDocumentCheckboxVisible
                    ? _saveAsArchiveDocumentCheckboxRect.Bottom + SPACING_CHECKBOX_BUTTON
                    : _frontImageRect.Top + OFFSET_TOP_OF_IMAGE;
            _scanBacksideButtonRect = MeasureScanBacksideButton(measuringCanvas,
                    sizeSpec, controlsLeftPosition, controlsBottomPosition);
            double totalHeight;
            // When present, the back image is stacked 8 below the front one (top 158, bottom 284).
            // The block's height then covers whichever of image and button reaches lower, plus 24
            // bottom padding, e.g. 284 + 24 = 308, or 150 + 24 = 174 without a back image.
            if (HasBackImage())
            {
                var backImagePositionTop = _frontImageRect.Bottom + OFFSET_TOP_OF_IMAGE;
                _backImageRect = new CrossRect(new CrossPoint(PADDING_LEFT, backImagePositionTop),
                        new CrossSize(BUSINESS_CARD_IMAGE_WIDTH, BUSINESS_CARD_IMAGE_HEIGHT));
                totalHeight = Math.Max(_backImageRect.Bottom, _scanBacksideButtonRect.Bottom)
                                  + PADDING_BOTTOM;
            }
            else
            {
                totalHeight = Math.Max(_frontImageRect.Bottom, _scanBacksideButtonRect.Bottom)
                                  + PADDING_BOTTOM;
            }

            // The side-by-side layout is kept only if both the label and the button end at least
            // 24 inside the given width.
            if (_saveAsArchiveDocumentLabelRect.Right + PADDING_RIGHT <= sizeSpec.WidthSpec.Dimension
                && _scanBacksideButtonRect.Right + PADDING_RIGHT <= sizeSpec.WidthSpec.Dimension)
            {
                return new CrossSize(sizeSpec.WidthSpec.Dimension, totalHeight);
            }

            // In the stacked fallback the controls move to the left padding and start 32 below the
            // lowest bottom from the first pass, e.g. 174 - 24 + 32 = 182 without a back image.
            controlsTopPosition = totalHeight - PADDING_BOTTOM + SPACING_BETWEEN_IMAGE_AND_CONTROLS;
            controlsLeftPosition = PADDING_LEFT;
            _saveAsArchiveDocumentCheckboxRect = MeasureCheckBoxRect(controlsLeftPosition, controlsTopPosition);
            _saveAsArchiveDocumentLabelRect = MeasureCheckBoxLabel(measuringCanvas, sizeSpec,
                    _saveAsArchiveDocumentCheckboxRect,
                    Strings.BusinessCardScannerSavePhotoCheckboxLabel, controlsTopPosition);
            // The button then follows 16 below the label, whose height is at least the icon's 32;
            // with no checkbox it sits 8 below the lowest image.
            var controlsBottomPosition2 = SaveImageAsArchiveDocumentCheckboxVisible
                    ? _saveAsArchiveDocumentLabelRect.Bottom + SPACING_CHECKBOX_BUTTON
                    : HasBackImage()
                            ? _backImageRect.Bottom + OFFSET_TOP_OF_IMAGE
                            : _frontImageRect.Bottom + OFFSET_TOP_OF_IMAGE;
            _scanBacksideButtonRect = MeasureScanBacksideButton(measuringCanvas,
                    sizeSpec, controlsLeftPosition, controlsBottomPosition2);

            // In the stacked layout the height covers the lowest of images, label and button;
            // hidden controls have empty rects at the origin and do not add to it.
            var expectedHeight = Math.Max(Math.Max(_scanBacksideButtonRect.Bottom, _saveAsArchiveDocumentLabelRect.Bottom),
                    HasBackImage() ? _backImageRect.Bottom : _frontImageRect.Bottom) + PADDING_BOTTOM;
            return new CrossSize(sizeSpec.WidthSpec.Dimension, expectedHeight);
        }

        public override void Draw(ICrossCanvas canvas)
        {
            // Images scale uniformly (aspect fit) into their fixed 200 by 126 slot.
            canvas.DrawImage(FrontImage, _frontImageRect, CrossImageScaling.AspectFit);
            if (HasBackImage())
            {
                canvas.DrawImage(BackImage, _backImageRect, CrossImageScaling.AspectFit);
            }

            if (SaveImageAsArchiveDocumentCheckboxVisible)
            {
                canvas.DrawText(Strings.BusinessCardScannerSavePhotoCheckboxLabel,
                    _saveAsArchiveDocumentLabelRect,
                    CrossFont.Create(CHECKBOX_TEXT_FONT_SIZE),
                    Colors.ControlCheckboxCaptionColor, CrossTextHorizontalAlignment.Left,
                    CrossTextVerticalAlignment.Middle, CrossTextOptions.None);
                // The icon is fitted, keeping its shape, into its 32-unit box.
                canvas.DrawImage(SaveImageAsArchiveDocumentCheckBoxIcon, _saveAsArchiveDocumentCheckboxRect,
                    CrossImageScaling.AspectFit);
            }

            if (ScanBackImageButtonVisible)
            {
                DrawScanBacksideButton(canvas);
            }
        }

        private void DrawScanBacksideButton(ICrossCanvas canvas)
        {
            // When a back image already exists, the button is drawn in the disabled colour and
            // OnTapped ignores it.
            var color = HasBackImage()
                    ? Colors.ControlButtonDisabledColor
                    : Colors.ControlButtonColor;
            // The outline is 1 unit wide in the label colour over the button background fill; the
            // label is centred in the same rect.
            canvas.DrawRectangle(_scanBacksideButtonRect, CrossPen.Create(color, 1),
                CrossBrush.CreateSolid(Colors.ControlButtonBackgroundColor));
            canvas.DrawText(Strings.BusinessCardScannerScanBacksideButtonLabel, _scanBacksideButtonRect,
                CrossFont.Create(SCAN_BACKSIDE_BUTTON_LABEL_FONT_SIZE, CrossFontStyle.Regular), color,
                CrossTextHorizontalAlignment.Center,
                CrossTextVerticalAlignment.Middle, CrossTextOptions.None);
        }

        /// <summary>
        /// Both hit tests run independently against the rects cached by the last Measure.
        /// </summary>
        public void OnTapped(CrossPoint location)
        {
            if (_saveAsArchiveDocumentLabelRect.Contains(location) ||
                _saveAsArchiveDocumentCheckboxRect.Contains(location))
            {
                SaveAsArchiveDocumentCheckboxClicked();
            }

            // The scan command runs only while there is no back image, matching the disabled look
            // drawn for the button.
            if (!HasBackImage() && _scanBacksideButtonRect.Contains(location))
            {
                ScanBackSideCommand?.Execute(null);
            }
        }

        /// <summary>
        /// The x passed in becomes the left edge of the 32 by 32 icon box.
        /// </summary>
        private CrossRect MeasureCheckBoxRect(double rightPosition, double topPosition)
        {
            if (!SaveImageAsArchiveDocumentCheckboxVisible)
            {
                return new CrossRect(new CrossPoint(0, 0), CrossSize.Empty);
            }

            return new CrossRect(new CrossPoint(rightPosition, topPosition),
                    new CrossSize(CHECKBOX_ICON_SIZE, CHECKBOX_ICON_SIZE));
        }

        private CrossRect MeasureCheckBoxLabel(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec,
            CrossRect checkBoxRect, string labelText, double topPosition)
        {
            if (!SaveImageAsArchiveDocumentCheckboxVisible)
            {
                return new CrossRect(new CrossPoint(0, 0), CrossSize.Empty);
            }

            // Label width is limited to the space right of the icon and its 4-unit gap, e.g. a
            // width of 600 with the icon at x = 256 leaves 600 - 256 - 4 - 32 = 308.
            var labelWidthSpec = sizeSpec.WidthSpec.Dimension - checkBoxRect.Left - SPACING_CHECKBOX_TEXT -
                                 checkBoxRect.Width;
            bool truncated;
            var checkboxTextSize = measuringCanvas.MeasureText(labelText,
                CrossFont.Create(CHECKBOX_TEXT_FONT_SIZE), labelWidthSpec, 1, out truncated);
            // The label rect is at least as tall as the icon, so the middle-aligned text lines up
            // with it.
            var checkboxHeight = Math.Max(checkBoxRect.Height, checkboxTextSize.Height);
            return new CrossRect(new CrossPoint(checkBoxRect.Right + SPACING_CHECKBOX_TEXT, topPosition),
                new CrossSize(checkboxTextSize.Width, checkboxHeight));
        }

        private CrossRect MeasureScanBacksideButton(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec,
            double buttonLeft, double buttonTop)
        {
            if (!ScanBackImageButtonVisible)
            {
                return new CrossRect(new CrossPoint(0, 0), CrossSize.Empty);
            }

            // The label is measured against the full width; the rect adds 32 to the label's width
            // and uses a fixed height of 48.
            var buttonLabelSize =
                measuringCanvas.MeasureText(Strings.BusinessCardScannerScanBacksideButtonLabel,
                    CrossFont.Create(SCAN_BACKSIDE_BUTTON_LABEL_FONT_SIZE), sizeSpec.WidthSpec.Dimension);
            return new CrossRect(buttonLeft, buttonTop, buttonLabelSize.Width + BUTTON_PADDING_WIDTH, 48);
        }

        private void SaveAsArchiveDocumentCheckboxClicked()
        {
            SaveAsArchiveDocumentCheckboxClickedCommand?.Execute(null);
        }

        /// <summary>
        /// Whether the back side has been scanned; it decides the back image slot, the height and
        /// whether the button reacts.
        /// </summary>
        private bool HasBackImage()
        {
            return BackImage != null;
        }
    }
}
