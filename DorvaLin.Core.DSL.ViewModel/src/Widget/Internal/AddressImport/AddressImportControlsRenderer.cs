/*
 * Draws the address-book import controls and handles taps on them. The controls are a group
 * selector with an underline and dropdown icon, two checkbox options, a select-contacts button and
 * a centered sub-label. CreateBindings links the group, the sub-label and four commands to
 * AddressImportControlsViewModel. Measure lays out every element from top to bottom and caches
 * each rectangle and point in fields; Draw and OnTapped only read those cached positions, so
 * Measure has to run before either of them. Text changes call InvalidateSize to force a new
 * layout, while checkbox toggles call InvalidateDrawing and pass the new value to the bound
 * command.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.AddressImport
{
    public class AddressImportControlsRenderer : ViewRendererBase, ITapInteractiveRenderer, IBindableRenderer
    {
        private Features.AddressBookImport.IAddressBookGroup _currentGroup;
        private bool _uploadContactImagesEnabled;
        private bool _ignoreDuplicatesEnabled;
        private string _contactsNumberToImportSubLabel;

        public ICommand SelectGroupCommand { get; set; }
        public ICommand ImportContactImagesSettingChangedCommand { get; set; }
        public ICommand IgnoreDuplicatesSettingChangedCommand { get; set; }
        public ICommand SelectContactsInGroupCommand { get; set; }

        /// <summary>
        /// Each icon is loaded from resources once per renderer instance and reused on every draw.
        /// </summary>
        private ICrossImage SelectorIcon { get; } = CrossImage.FromResource("icon_dropdown_blue");
        private ICrossImage CheckBoxCheckedIcon { get; } = CrossImage.FromResource("control_checkbox_checked");
        private ICrossImage CheckboxIcon { get; } = CrossImage.FromResource("control_checkbox_unchecked");

        private string UploadContactImagesOptionLabel { get; }  = Strings.ContactImportUploadContactImagesOptionLabel;
        private string IgnoreDuplicatesOptionLabel { get; }  = Strings.ContactImportIgnoreDuplicatesOptionLabel;
        private string SelectContactsButtonLabel { get; } = Strings.ContactImportSelectContactsButtonLabel;

        private const double SELECTOR_FONT_SIZE = 18;
        private const double SPACING_SELECTOR_LINE = 2;
        private const double SELECTOR_LINE_HEIGHT = 1;
        private const double SUBLABEL_FONT_SIZE = 14;

        private const double ICON_SIZE = 24;
        private const double CHECKBOX_ICON_SIZE = 32;

        private const double CHECKBOX_TEXT_FONT_SIZE = 18;

        private const double SPACING_CHECKBOX_TEXT = 4;

        private const double ICON_PADDING_RIGHT = 4;

        private const double SPACING_SELECTOR_CHECKBOX = 16;

        private const double SPACING_BETWEEN_OPTIONS = 32;

        private const double SPACING_BETWEEN_CHECKBOXES_AND_SELECT_CONTACTS_BUTTON = 32;

        private const double SELECT_CONTACTS_BUTTON_LABEL_FONT_SIZE = 18;

        private const double SPACING_BETWEEN_SELECT_CONTACTS_BUTTON_AND_SUBLABEL = 8;
        
        /// <summary>
        /// These hold the layout computed by the last Measure call; Draw paints at these positions
        /// and OnTapped hit-tests against them.
        /// </summary>
        private CrossRect _groupSelectorContainerRect;
        private CrossRect _groupsRect;
        private CrossRect _subLabelRect;

        private CrossPoint _selectorIconPosition;
        private CrossPoint _selectorLineFrom;
        private CrossPoint _selectorLineTo;

        private CrossRect _uploadContactImagesOptionCheckboxRect;
        private CrossRect _uploadContactImagesOptionLabelRect;
        private CrossRect _ignoreDuplicatesOptionCheckboxRect;
        private CrossRect _ignoreDuplicatesOptionLabelRect;

        private CrossRect _selectContactsButtonRect;

        public Features.AddressBookImport.IAddressBookGroup CurrentGroup
        {
            get => _currentGroup;
            set
            {
                // Groups are compared by Name only, so assigning a different group with the same
                // name (or null over null) is ignored and the old instance stays stored. Only a
                // name change triggers a new layout, because the selector text's measured height
                // depends on the name.
                if (_currentGroup?.Name == value?.Name)
                {
                    return;
                }

                _currentGroup = value;
                InvalidateSize();
            }
        }

        public bool UploadContactImagesEnabled
        {
            get => _uploadContactImagesEnabled;
            set
            {
                // The setter notifies on every assignment, even when the value is unchanged, and
                // the command receives the new boolean. Only the drawing is invalidated, because
                // the checked and unchecked icons occupy the same rectangle.
                _uploadContactImagesEnabled = value;
                InvalidateDrawing();
                ImportContactImagesSettingChangedCommand?.Execute(_uploadContactImagesEnabled);
            }
        }

        public bool IgnoreDuplicatesEnabled
        {
            get => _ignoreDuplicatesEnabled;
            set
            {
                // Works the same way as UploadContactImagesEnabled: it redraws, then reports the
                // new value through IgnoreDuplicatesSettingChangedCommand.
                _ignoreDuplicatesEnabled = value;
                InvalidateDrawing();
                IgnoreDuplicatesSettingChangedCommand?.Execute(_ignoreDuplicatesEnabled);
            }
        }

        public string ContactsNumberToImportSubLabel
        {
            get => _contactsNumberToImportSubLabel;
            set
            {
                // The sub-label's measured height is part of the total height returned by Measure,
                // so new text needs a relayout rather than just a redraw.
                _contactsNumberToImportSubLabel = value;
                InvalidateSize();
            }
        }

        /// <summary>
        /// The icon is chosen from the flag at draw time, so Draw needs no separate checkbox state.
        /// </summary>
        private ICrossImage UploadContactImageCheckBoxIcon => UploadContactImagesEnabled
            ? CheckBoxCheckedIcon
            : CheckboxIcon;

        private ICrossImage IgnoreDuplicatesCheckBoxIcon => IgnoreDuplicatesEnabled
            ? CheckBoxCheckedIcon
            : CheckboxIcon;

        public override Color BackgroundColor { get; } = Colors.RecordSummaryBackgroundColor;

        public AddressImportControlsRenderer()
        {
            // Both options start enabled. The commands are still null at this point, so the
            // null-conditional calls do nothing and the constructor does not tell the view model
            // about these defaults.
            UploadContactImagesEnabled = true;
            IgnoreDuplicatesEnabled = true;
        }

        public void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            var bindingSet = bindingFactory.CreateBindingSet<AddressImportControlsRenderer, AddressImportControlsViewModel>();
            bindingSet.Bind(renderer => renderer.CurrentGroup, viewModel => viewModel.CurrentGroup);
            bindingSet.Bind(renderer => renderer.ContactsNumberToImportSubLabel, viewModel => viewModel.ContactsNumberToImportSubLabel);
            bindingSet.Bind(renderer => renderer.SelectGroupCommand, viewModel => viewModel.SelectGroupCommand);
            // On the view-model side, the upload option's command is named
            // UploadContactImageSettingChangedCommand.
            bindingSet.Bind(renderer => renderer.ImportContactImagesSettingChangedCommand, viewModel => viewModel.UploadContactImageSettingChangedCommand);
            bindingSet.Bind(renderer => renderer.IgnoreDuplicatesSettingChangedCommand, viewModel => viewModel.IgnoreDuplicatesSettingChangedCommand);
            bindingSet.Bind(renderer => renderer.SelectContactsInGroupCommand, viewModel => viewModel.SelectContactsInGroupCommand);
            bindingSet.Apply();
        }
        
        /// <summary>
        /// Uses nextPosition as the running Y offset. Every element spans the full available width
        /// from sizeSpec or is measured against it, and the returned height is the final offset.
        /// </summary>
        public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            double nextPosition = 0d;

            // A null group is measured and drawn as an empty string at the selector font size.
            _groupsRect = new CrossRect(new CrossPoint(0, nextPosition),
                measuringCanvas.MeasureText(CurrentGroup?.Name ?? "",
                    CrossFont.Create(SELECTOR_FONT_SIZE), sizeSpec.WidthSpec.Dimension));

            nextPosition += _groupsRect.Height;

            // The underline sits 2 units below the text, plus its own 1-unit height. For example,
            // a 24-high name puts the line at Y 27.
            nextPosition += SPACING_SELECTOR_LINE;
            nextPosition += SELECTOR_LINE_HEIGHT;
 
            _selectorLineFrom = new CrossPoint(_groupsRect.Left, nextPosition);
            _selectorLineTo = new CrossPoint(sizeSpec.WidthSpec.Dimension, nextPosition);

            // The whole area from the top down to the underline is the tap target that runs
            // SelectGroupCommand.
            _groupSelectorContainerRect = new CrossRect(
                0,
                0,
                sizeSpec.WidthSpec.Dimension,
                nextPosition);

            // The dropdown icon is right-aligned with a 4-unit gap, and its bottom sits 2 units
            // above the underline. With width 320 and the line at Y 27, the icon's top-left lands
            // at (292, 1).
            _selectorIconPosition = new CrossPoint(
                _selectorLineTo.X - ICON_SIZE - ICON_PADDING_RIGHT,
                _selectorLineTo.Y - ICON_SIZE - SPACING_SELECTOR_LINE);

            nextPosition += SPACING_SELECTOR_CHECKBOX; 

            _uploadContactImagesOptionCheckboxRect = MeasureCheckBoxRect(nextPosition);

            _uploadContactImagesOptionLabelRect = MeasureCheckBoxLabel(
                measuringCanvas, sizeSpec, _uploadContactImagesOptionCheckboxRect, UploadContactImagesOptionLabel,
                nextPosition);

            // The second option's top is placed 32 below the first option's top, not below the
            // first option's label.
            nextPosition += SPACING_BETWEEN_OPTIONS;

            _ignoreDuplicatesOptionCheckboxRect = MeasureCheckBoxRect(nextPosition);

            _ignoreDuplicatesOptionLabelRect = MeasureCheckBoxLabel(
                measuringCanvas, sizeSpec, _ignoreDuplicatesOptionCheckboxRect, IgnoreDuplicatesOptionLabel,
                nextPosition);

            nextPosition += _uploadContactImagesOptionLabelRect.Height;

            nextPosition += SPACING_BETWEEN_CHECKBOXES_AND_SELECT_CONTACTS_BUTTON;

            // The button spans the full width at a fixed height of 48.
            _selectContactsButtonRect = new CrossRect(
                0,
                nextPosition,
                sizeSpec.WidthSpec.Dimension,
                48);

            nextPosition += _selectContactsButtonRect.Height;

            nextPosition += SPACING_BETWEEN_SELECT_CONTACTS_BUTTON_AND_SUBLABEL;

            // Only the text height is kept. The rectangle takes the full width so that Draw can
            // center the sub-label horizontally.
            var subLabelTextDimension = measuringCanvas.MeasureText(ContactsNumberToImportSubLabel,
                CrossFont.Create(SUBLABEL_FONT_SIZE), sizeSpec.WidthSpec.Dimension);

            _subLabelRect = new CrossRect(new CrossPoint(0, nextPosition),
                new CrossSize(sizeSpec.WidthSpec.Dimension, subLabelTextDimension.Height));

            nextPosition += _subLabelRect.Height;

            return new CrossSize(sizeSpec.WidthSpec.Dimension, nextPosition);
        }

        /// <summary>
        /// Paints only at the positions cached by Measure, in top-to-bottom order. The button's
        /// border and label share one color, and the label is centered inside the button rectangle.
        /// </summary>
        public override void Draw(ICrossCanvas canvas)
        {
            canvas.DrawText(CurrentGroup?.Name ?? "", _groupsRect, CrossFont.Create(SELECTOR_FONT_SIZE),
                Colors.RecordSummaryCaptionColor,
                options: CrossTextOptions.None);

            canvas.DrawHairline(_selectorLineFrom, _selectorLineTo, Colors.FieldWidgetInputLine);

            canvas.DrawImage(SelectorIcon, new CrossRect(_selectorIconPosition.X, _selectorIconPosition.Y,
                ICON_SIZE, ICON_SIZE));

            canvas.DrawImage(UploadContactImageCheckBoxIcon,
                _uploadContactImagesOptionCheckboxRect);

            canvas.DrawText(UploadContactImagesOptionLabel, _uploadContactImagesOptionLabelRect, CrossFont.Create(CHECKBOX_TEXT_FONT_SIZE), Colors.RecordSummaryCaptionColor,
                verticalAlignment: CrossTextVerticalAlignment.Middle,
                options: CrossTextOptions.None);

            canvas.DrawImage(IgnoreDuplicatesCheckBoxIcon,
                _ignoreDuplicatesOptionCheckboxRect);

            canvas.DrawText(IgnoreDuplicatesOptionLabel, _ignoreDuplicatesOptionLabelRect, CrossFont.Create(CHECKBOX_TEXT_FONT_SIZE), Colors.RecordSummaryCaptionColor,
                verticalAlignment: CrossTextVerticalAlignment.Middle,
                options: CrossTextOptions.None);

            canvas.DrawRectangle(_selectContactsButtonRect,
                CrossPen.Create(Colors.SettingsButtonColor),
                CrossBrush.CreateSolid(Colors.SettingsButtonBackgroundColor));

            canvas.DrawText(SelectContactsButtonLabel, _selectContactsButtonRect,
                CrossFont.Create(SELECT_CONTACTS_BUTTON_LABEL_FONT_SIZE), Colors.SettingsButtonColor,
                horizontalAlignment: CrossTextHorizontalAlignment.Center,
                verticalAlignment: CrossTextVerticalAlignment.Middle);
            
            canvas.DrawText(ContactsNumberToImportSubLabel, _subLabelRect, CrossFont.Create(SUBLABEL_FONT_SIZE),
                Colors.RecordSummaryCaptionColor,
                horizontalAlignment: CrossTextHorizontalAlignment.Center,
                options: CrossTextOptions.None);
        }

        /// <summary>
        /// Each region is tested independently with no early return, so a point inside several
        /// regions triggers each of their actions. Both the checkbox rectangle and the label
        /// rectangle toggle an option, which makes the whole row tappable. The toggle goes through
        /// the property setters, so the redraw and the command call happen there.
        /// </summary>
        public void OnTapped(CrossPoint location)
        {
            if (_groupSelectorContainerRect.Contains(location))
            {
                SelectGroupCommand?.Execute(null);
            }

            if (_uploadContactImagesOptionCheckboxRect.Contains(location)
                || _uploadContactImagesOptionLabelRect.Contains(location))
            {
                UploadContactImagesEnabled = !UploadContactImagesEnabled;
            }

            if (_ignoreDuplicatesOptionCheckboxRect.Contains(location)
                || _ignoreDuplicatesOptionLabelRect.Contains(location))
            {
                IgnoreDuplicatesEnabled = !IgnoreDuplicatesEnabled;
            }

            if (_selectContactsButtonRect.Contains(location))
            {
                SelectContactsInGroupCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Builds the 32x32 checkbox box at the given top and widens it on the right by the
        /// checkbox-to-text spacing, so the label placed at its Right edge keeps that gap.
        /// </summary>
        private CrossRect MeasureCheckBoxRect(double topPosition)
        {
            var checkBoxRect = new CrossRect(new CrossPoint(0, topPosition),
                new CrossSize(CHECKBOX_ICON_SIZE, CHECKBOX_ICON_SIZE));

            return checkBoxRect.Expand(right: SPACING_CHECKBOX_TEXT);
        }

        /// <summary>
        /// The label starts at the checkbox's right edge and takes the measured text width. Its
        /// height is the larger of the checkbox height and the text height: for example, a 22-high
        /// text beside a 32-high checkbox gives 32, which lets Draw middle-align the text against
        /// the icon.
        /// </summary>
        private CrossRect MeasureCheckBoxLabel(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec,
            CrossRect checkBoxRect, string labelText, double topPosition)
        {
            var textRect = measuringCanvas.MeasureText(labelText,
                CrossFont.Create(CHECKBOX_TEXT_FONT_SIZE), sizeSpec.WidthSpec.Dimension);

            var rectHeight = Math.Max(checkBoxRect.Height, textRect.Height);

            return new CrossRect(new CrossPoint(checkBoxRect.Right, topPosition),
                new CrossSize(textRect.Width, rectHeight));
        }
    }
}
