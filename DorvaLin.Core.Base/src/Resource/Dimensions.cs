/*
 * Central table of fixed layout measurements, font sizes, spacings and animation durations,
 * grouped by UI area. Each value is a get-only static property, set once when the class is first
 * initialized. Many entries are derived from others, mainly MainMargin, MinimumTouchAreaSize,
 * FormHeaderItemVerticalMargin, NavigationBarHeight and the block paddings, so changing a base
 * value moves every value built on it. Four-sided spacings are CrossThickness values, durations
 * are TimeSpan, and a few sizes are int. Static initializers run in the order they are written, so
 * each derived entry must sit below every entry it reads, or it would read 0.
 */
using System;

namespace DorvaLin.Core.Base.Resource
{
    /// <summary>
    /// Holds no mutable state: every member is a get-only auto-property, so a value can be read
    /// anywhere but never reassigned after the type initializer has run.
    /// </summary>
    public static class Dimensions
    {
        /// <summary>
        /// Font size scale from smallest to largest: 12, 14, 18, 22, 24. Only ChartValueFontSize
        /// and ChartLegendFontSize read from it. Other font sizes below, such as
        /// CalendarWeekdayFontSize 12 and TagSuggestionItemTitleFontSize 18, are their own literals
        /// and do not follow changes made here.
        /// </summary>
        public static double FontSizeTiny { get; } = 12.0;
        public static double FontSizeSmall { get; } = 14.0;
        public static double FontSizeNormal { get; } = 18.0;
        public static double FontSizeBig { get; } = 22.0;
        public static double FontSizeHuge { get; } = 24.0;

        // App constants.
        public static double AppLogoMaxWidth { get; } = 270.0;
        public static double AppLogoMaxHeight { get; } = 60.0;
        /// <summary>
        /// FromMilliseconds(300) gives 0.3 s. The TimeSpan entries here and in the login and app
        /// control groups are durations, not sizes, so they cannot be mixed into the double
        /// arithmetic used elsewhere.
        /// </summary>
        public static TimeSpan AppProgressFadeTransitionDuration { get; } = TimeSpan.FromMilliseconds (300);
        public static double AppProgressAnimationTopMargin { get; } = 24.0;
        /// <summary>
        /// AppProgressAnimationSize 29 equals two cubes plus one gap (13 + 3 + 13). The three are
        /// separate literals, so that equality holds only while they are changed together.
        /// </summary>
        public static double AppProgressAnimationSize { get; } = 29.0;
        public static double AppProgressAnimationCubeSize { get; } = 13.0;
        public static double AppProgressAnimationCubeSpacing { get; } = 3.0;
        public static double AppProgressAnimationInColorOpacity { get; } = 1.0;
        public static double AppProgressAnimationOutColorOpacity { get; } = 0.3;
        public static TimeSpan AppProgressAnimationDuration { get; } = TimeSpan.FromMilliseconds (1600);

        /// <summary>
        /// Root spacing value of 16. It is read directly by the app selector margins,
        /// BlockCaptionMargin, FieldGroupPaddingBottom, FieldBlockGroupCaptionMargin, the
        /// MessageBlock paddings and PopupDialogTitleHorizontalPadding (3 × 16 / 2.0 = 24). It is
        /// also read indirectly through FormMargin by PopupDialogPadding and MessageControlPadding.
        /// Raising it to 20 would move all of these, for example the title padding to 30.
        /// </summary>
        public static double MainMargin { get; } = 16.0;
        public static double AppSelectorSizePhone { get; } = 72.0;
        public static double AppSelectorSizeTablet { get; } = 96.0;
        public static double AppSelectorIconSizePhone { get; } = 48.0;
        public static double AppSelectorIconSizeTablet { get; } = 64.0;
        public static double AppSelectorMinimumSpacing { get; } = 16.0;
        public static double AppSelectorLabelHorizontalPadding { get; } = 4.0;
        /// <summary>
        /// Margin of 16 on left, top and right, with a bottom of 0: (16, 16, 16, 0).
        /// </summary>
        public static CrossThickness AppSelectorSearchBoxMargin { get; } = new CrossThickness (Dimensions.MainMargin, Dimensions.MainMargin, Dimensions.MainMargin, 0.0);
        /// <summary>
        /// Doubles the top margin: 2 × 16 gives (16, 32, 16, 0).
        /// </summary>
        public static CrossThickness AppSelectorMessageMargin { get; } = new CrossThickness (Dimensions.MainMargin, 2 * Dimensions.MainMargin, Dimensions.MainMargin, 0.0);
        public static TimeSpan MainWindowTransitionDuration { get; } = TimeSpan.FromMilliseconds (200);

        // Navigation constants.
        public static double NavigationBarHeight { get; } = 48;
        public static double NavigationBarHeightTablet { get; } = 56;
        public static double NavigationBarIconSize { get; } = 32;
        public static double NavigationBarIconCaptionPadding { get; } = 4;
        public static double NavigationBarButtonPadding { get; } = 8;
        public static double NavigationBarButtonSideMargin { get; } = 8;

        // Tab constants.
        public static double TabStripSideMargin { get; } = 8;
        public static double TabStripTopMargin { get; } = 8;
        /// <summary>
        /// Copies NavigationBarHeight (48), not the 56 tablet value above, so changing the tablet
        /// height leaves tab sizes unchanged. The copy works only because NavigationBarHeight is
        /// declared earlier.
        /// </summary>
        public static double TabStripAddTabButtonSize { get; } = NavigationBarHeight;
        public static double TabWidth { get; } = 200;
        /// <summary>
        /// Also 48 from NavigationBarHeight, so the tab height and the add-tab button size always
        /// move together.
        /// </summary>
        public static double TabHeight { get; } = NavigationBarHeight;
        public static double TabIconImageSize { get; } = 32;
        public static double TabIconImagePadding { get; } = 0;
        public static double TabIconSize { get; } = 32;
        public static double TabIconSideMargin { get; } = 8;
        public static double TabNameRightMargin { get; } = 8;
        public static double TabCloseButtonWidth { get; } = 32;
        public static double TabCloseButtonImageSize { get; } = 16;
        /// <summary>
        /// Splits the leftover width equally between the two sides: (32 − 16) / 2.0 = 8, and 8 + 16
        /// + 8 fills the 32 width. It depends on the two properties above being declared first. An
        /// image size of 20 would give 6.
        /// </summary>
        public static double TabCloseButtonSidePadding { get; } = (TabCloseButtonWidth - TabCloseButtonImageSize) / 2.0;
        public static double TabStripBaselineHeight { get; } = 8;

        // LoadingIndicator constants.
        public static double LoadingIndicatorHeight { get; } = TabStripBaselineHeight / 2.0;
        public static double LoadingIndicatorPhoneTopMargin { get; } = 1.0;

        // Common UI constants.
        public static double MinimumTouchAreaSize { get; } = 48;
        /// <summary>
        /// Width and height both copy MinimumTouchAreaSize, 48. That value also sets FieldIconSize
        /// (48 / 3.0 = 16), MessageBlockIconSize (48 / 2.0 = 24), and ListItemIconSize,
        /// PermissionActionItemSize, BannerMinHeight and SplitViewToggleButtonHeight (all 48).
        /// </summary>
        public static double MinimumTouchAreaSizeWidth { get; } = Dimensions.MinimumTouchAreaSize;
        public static double MinimumTouchAreaSizeHeight { get; } = Dimensions.MinimumTouchAreaSize;
        public static double FormSeparatorWidth { get; } = 16.0;

        // Form Header constants.
        public static double FormHeaderHeight { get; } = 56;
        /// <summary>
        /// (56 − 40) / 2.0 = 8. FormHeaderItemHorizontalPadding, FieldIconRightMargin,
        /// MessageBlockSpaceBetweenTitleAndMessage, ContentButtonPadding, BannerContentMargin and
        /// SearchBoxControlClearButtonWidth are built from this result. Raising FormHeaderHeight to
        /// 64, for example, makes it 12 and widens all of them.
        /// </summary>
        public static double FormHeaderItemVerticalMargin { get; } = (FormHeaderHeight - 40) / 2.0;
        public static double FormHeaderToolbarHorizontalOuterMargin { get; } = 8.0;
        public static double FormHeaderToolbarHorizontalInnerMargin { get; } = 16.0;
        /// <summary>
        /// Reuses the vertical margin, 8, as horizontal padding.
        /// </summary>
        public static double FormHeaderItemHorizontalPadding { get; } = FormHeaderItemVerticalMargin;

        // Form constants.
        public static double FormMargin { get; } = Dimensions.MainMargin;
        /// <summary>
        /// A separate 16.0 literal rather than MainMargin or FormMargin, so it keeps its value if
        /// the margins change.
        /// </summary>
        public static double FormStandardInsideSpace { get; } = 16.0;
        public static double FormHeaderTitleRightIconSize { get; } = 24;
        public static double FormHeaderTitleRightIconMargin { get; } = 4;

        // Detail Command constants.
        public static double CommandIconContainerSize { get; } = 32.0;
        public static double CommandIconSize { get; } = 24.0;
        public static double CommandListItemHeight { get; } = 48.0;

        // Even if items in header overlap, the width of title should not be lower than this, so the user won't e.g.
        // loose access to the title or avatar.
        public static double DefaultHeaderMinTitleWidth { get; } = 72.0;

        // Block styles
        public static CrossThickness BlockDefaultStylePadding { get; } = new CrossThickness (0.0);
        /// <summary>
        /// 24 on all four sides via the one-argument constructor. FieldGroupPaddingTop, Left and
        /// Right read its sides, so changing it reshapes the field group padding too.
        /// </summary>
        public static CrossThickness BlockContentStylePadding { get; } = new CrossThickness (24.0);
        /// <summary>
        /// Only the bottom is set: (0, 0, 0, 16). FieldGroupCaptionPaddingBottom reads that Bottom,
        /// 16.
        /// </summary>
        public static CrossThickness BlockCaptionMargin { get; } = new CrossThickness (0, 0, 0, Dimensions.MainMargin);
        public static double BlockCaptionDropdownSize { get; } = 24;

        // Field Group settings
        public static double TitleAndCorrespondingItemSpace { get; } = 8;
        public static double SpaceBetweenItems { get; } = 8;
        public static double FieldGroupCaptionPaddingBottom { get; } = Dimensions.BlockCaptionMargin.Bottom;
        public static double FieldGroupPaddingTop { get; } = Dimensions.BlockContentStylePadding.Top;
        public static double FieldGroupPaddingBottom { get; } = Dimensions.MainMargin;
        public static double FieldGroupPaddingLeft { get; } = Dimensions.BlockContentStylePadding.Left;
        public static double FieldGroupPaddingRight { get; } = Dimensions.BlockContentStylePadding.Right;
        /// <summary>
        /// Assembles (24, 24, 24, 16): left, top and right come from BlockContentStylePadding and
        /// the bottom from MainMargin. It matches the block content padding except for the smaller
        /// bottom.
        /// </summary>
        public static CrossThickness FieldGroupContentStylePadding { get; } = new CrossThickness (
            Dimensions.FieldGroupPaddingLeft,
            Dimensions.FieldGroupPaddingTop,
            Dimensions.FieldGroupPaddingRight,
            Dimensions.FieldGroupPaddingBottom
        );
        /// <summary>
        /// Top is half and bottom a quarter of MainMargin: (0, 8, 0, 4).
        /// </summary>
        public static CrossThickness FieldBlockGroupCaptionMargin { get; } = new CrossThickness (0, Dimensions.MainMargin / 2.0, 0, Dimensions.MainMargin / 4.0);

        // Field styles
        public static double PercentFieldWidgetColorizedValueWidth { get; } = 72;
        public static double FieldEditBottomMargin { get; } = 8;

        public static double FieldEditSubLabelHeight { get; } = 16;

        public static double FieldEditActionButtonWidth { get; } = 44;
        public static double FieldEditActionButtonHeight { get; } = 40;
        public static double FieldEditActionButtonIconSize { get; } = 24;

        public static double FieldEditActionBottomRightMargin { get; } = 4.0;

        public static double FieldDateTimeEditMinimumWidth { get; } = 300.0;
        public static double FieldDateTimeSeparatorWidth { get; } = 32.0;

        /// <summary>
        /// Vertical-only margin of FieldEditBottomMargin: (0, 8, 0, 8).
        /// </summary>
        public static CrossThickness TextFieldContentMargin { get; } = new CrossThickness (0, Dimensions.FieldEditBottomMargin, 0, Dimensions.FieldEditBottomMargin);
        /// <summary>
        /// Same top margin as TextFieldContentMargin but with the bottom set to 0: (0, 8, 0, 0).
        /// </summary>
        public static CrossThickness TextFieldContentClippedMargin { get; } = new CrossThickness (0, Dimensions.FieldEditBottomMargin, 0, 0);

        public static double SliderFieldSliderValueSpace { get; } = 16;
        public static double SliderFieldValueMinWidth { get; } = 48;
        public static double SliderFieldValueMaxWidth { get; } = 72;

        // Calendar constants.
        public static double CalendarWorkingHoursRowHeight { get; } = 64;
        public static double CalendarTimeColumnWidth { get; } = 48;
        public static double CalendarTodayIndicatorLineWidth { get; } = 2;
        public static double CalendarDateHeaderHeight { get; } = 26;
        public static double CalendarTextPadding { get; } = 2;
        public static double CalendarAllDayTextPadding { get; } = 4;

        /// <summary>
        /// Declared int, unlike the other sizes. In CalendarLineHeight it is promoted to double
        /// when multiplied by 1.191.
        /// </summary>
        public static int CalendarFontSize { get; } = 13;
        /// <summary>
        /// A separate 12 literal, not FontSizeTiny, so it does not follow the shared font scale.
        /// </summary>
        public static double CalendarWeekdayFontSize { get; } = 12;
        /// <summary>
        /// 1.191 × 13 = 15.483. The two minimum heights below add padding to this result.
        /// </summary>
        public static double CalendarLineHeight { get; } = 1.191 * Dimensions.CalendarFontSize;
        /// <summary>
        /// 15.483 + 2 × 2 = 19.483: one line height plus twice CalendarTextPadding.
        /// </summary>
        public static double CalendarAppointmentHeaderMinimumHeight { get; } = Dimensions.CalendarLineHeight + 2 * Dimensions.CalendarTextPadding;
        /// <summary>
        /// 15.483 + 3.0 × 4 = 27.483, using three times CalendarAllDayTextPadding rather than two.
        /// </summary>
        public static double CalendarAllDayAppointmentMinimumHeight { get; } = Dimensions.CalendarLineHeight + 3.0 * Dimensions.CalendarAllDayTextPadding;
        public static double CalendarAllDayAppointmentBottomPadding { get; } = 1;
        public static double CalendarToNextDayPadding { get; } = 6;
        public static double CalendarAppointmentRightPadding { get; } = 2;

        public static double CalendarIconSize { get; } = 12;
        public static double CalendarBorderWidth { get; } = 1;

        public static double CalendarTeamSelectorTeamColorWidth { get; } = 16;
        public static double CalendarTeamSelectorListItemMinHeight { get; } = 60;

        // SearchBox constants.
        public static double SearchBoxBottomResultMargin { get; } = 8;

        // PermissionSelector constants.
        public static double PermissionSelectorSearchPadding { get; } = 8;

        // List view constants.
        public static double ListIconSize { get; } = 32.0;
        public static double ListIconAddressImageSize { get; } = 64.0;
        public static double ExpandableListIconSize { get; } = 192;
        public static double ListDefaultCaptionPaddingBottom { get; } = 8;
        public static double ListItemOverlayIconSize { get; } = 16;
        public static double ToolbarSearchBoxWidth { get; } = 250;

        public static double SearchFieldTopMargin { get; } = 8;
        public static double SearchFieldHeight { get; } = 32;
        public static double SearchListSearchedTagsVerticalPadding { get; } = 8;

        // Table constants.
        public static double TableRowHeight { get; } = 48;
        public static double TableColumnIconWidth { get; } = 40;
        public static double TableColumnMinWidth { get; } = 40;
        public static double TableColumnMinAutoWidth { get; } = 160;
        public static double TableCellLeftPadding { get; } = 8;
        public static double TableCellRightPadding { get; } = 2;
        public static double TableArrowWidth { get; } = 32;
        public static double TableArrowRightPadding { get; } = 8;
        public static double TableServerColumnWidthMultiplier { get; } = 2.0;
        public static double TableSearchedTagsPadding { get; } = 8;

        /// <summary>
        /// 16 on every side from a literal, not from MainMargin.
        /// </summary>
        public static CrossThickness TableSearchBoxMargin { get; } = new CrossThickness (16);

        // Business card constants.
        public static double BusinessCardPictureMaxSize { get; } = 112;

        // Contact image constants.
        public static double ContactImageWidgetPictureMaxSize { get; } = 112;
        public static double ContactImageWidgetImageWidth { get; } = 88;
        /// <summary>
        /// Height copies ContactImageWidgetPictureMaxSize, 112, while the width above is a separate
        /// 88.
        /// </summary>
        public static double ContactImageWidgetImageHeight { get; } = Dimensions.ContactImageWidgetPictureMaxSize;

        // Image constants.
        public static double ImageWidgetCaptionAndImageSpacing { get; } = 8;
        public static double ImageWidgetImageAndControlsSpacing { get; } = 8;
        public static double ImageWidgetButtonSize { get; } = 48;
        public static CrossThickness ImageWidgetButtonIconPadding { get; } = new CrossThickness (8);

        // Dialog constants
        public static double PopupDialogPadding { get; } = Dimensions.FormMargin;

        // DialogWithTitle constants
        public static double PopupDialogTitleHorizontalPadding { get; } = 3 * Dimensions.MainMargin / 2.0;

        // Dynamic popup content
        public static double PopupContentHeightLimitForShrinking { get; } = 92.0;
        
        // Dossier constants.
        public static double DossierButtonHeight { get; } = 48.0;

        // Radial menu.
        public static int RadialMenuRadius { get; } = 140;
        /// <summary>
        /// Integer arithmetic: 140 × 2 = 280. Both values stay int, unlike the double sizes around
        /// them.
        /// </summary>
        public static int RadialMenuDiameter { get; } = Dimensions.RadialMenuRadius * 2;
        public static double RadialMenuIconSize { get; } = 32.0;

        // Address block constants.
        public static double AddressBlockPadding { get; } = 8.0;

        // Link List Grouped by Roles constants.
        public static double LinkListGroupedByRolesSectionHeaderHeight { get; } = 32.0;

        // Products
        public static double ProductLevelExtraLeftPadding { get; } = 8;
        /// <summary>
        /// ProductSpacingInEditMode below doubles this value, so it must stay declared before that
        /// entry.
        /// </summary>
        public static double ProductSpacing { get; } = 8;
        public static double ProductPositionsSumHeight { get; } = 58;
        public static double ProductPositionsSearchBoxHeight { get; } = 58;
        public static double ProductGroupHeaderHeight { get; } = 32.0;
        /// <summary>
        /// Twice ProductSpacing: 2.0 × 8 = 16.
        /// </summary>
        public static double ProductSpacingInEditMode { get; } = 2.0 * ProductSpacing;

        // Opportunity positions
        public static double OpportunityPositionIndentWidth { get; } = 8;
        public static double OpportunityPositionInlineEditFieldVerticalSpace { get; } = 8;
        public static double OpportunityPositionInnerItemSidePadding { get; } = 8.0;

        // Parent relation
        public static double ParentsIndentWidth { get; } = 16.0;

        // Quarter chart
        public static double ChartCanvasVerticalPadding { get; } = 8;
        public static double ChartCanvasHorizontalPadding { get; } = 5;
        public static double ChartPaddingBetweenDrawingAreaAndLegend { get; } = 16.0;
        /// <summary>
        /// 12 and 14, taken from FontSizeTiny and FontSizeSmall. This is why the font scale must
        /// stay above this group.
        /// </summary>
        public static double ChartValueFontSize { get; } = FontSizeTiny;
        public static double ChartLegendFontSize { get; } = FontSizeSmall;
        public static double ChartDefaultDrawingHeight { get; } = 290;
        public static double ChartLegendRowVerticalSpacing { get; } = 12.0;
        public static double ChartLegendSymbolTextHorizontalSpacing { get; } = 4.0;

        // Fields common
        public static double FieldIconSize { get; } = MinimumTouchAreaSize / 3.0;
        /// <summary>
        /// 8, copied from FormHeaderItemVerticalMargin. FieldIconSize above is 48 / 3.0 = 16, from
        /// MinimumTouchAreaSize.
        /// </summary>
        public static double FieldIconRightMargin { get; } = FormHeaderItemVerticalMargin;
        public static double FieldWidgetColoredBackgroundValueHorizontalPadding { get; } = 8;
        public static double FieldWidgetColoredBarWidth { get; } = 4;
        public static double FieldWidgetColoredBarSpacing { get; } = 8;
        public static double FieldWidgetInputLineInactiveHeight { get; } = 1;
        public static double FieldWidgetInputLineActiveHeight { get; } = 3;
        public static double FieldWidgetInputLineDisabledDashSize { get; } = 4;
        /// <summary>
        /// Gap equals the dash length, 4, so changing the dash size changes both.
        /// </summary>
        public static double FieldWidgetInputLineDisabledGapSize { get; } = FieldWidgetInputLineDisabledDashSize;
        /// <summary>
        /// Borrows TabIconSideMargin, 8, from the tab group.
        /// </summary>
        public static double ParentsQuickEditIconMargin { get; } = TabIconSideMargin;
        public static double FieldWidgetTagItemHeight { get; } = 32;
        public static double FieldWidgetTagItemHorizontalPadding { get; } = 8;
        public static double FieldWidgetTagMarginBetweenItems { get; } = 8;

        // MessageBlock constants
        public static double MessageBlockLeftPadding { get; } = Dimensions.MainMargin;
        /// <summary>
        /// The left padding above, these right, top and bottom paddings, and the icon-text space
        /// are each MainMargin, 16.
        /// </summary>
        public static double MessageBlockRightPadding { get; } = Dimensions.MainMargin;
        public static double MessageBlockTopPadding { get; } = Dimensions.MainMargin;
        public static double MessageBlockBottomPadding { get; } = Dimensions.MainMargin;
        public static double MessageBlockSpaceBetweenIconAndText { get; } = Dimensions.MainMargin;
        /// <summary>
        /// 8 from FormHeaderItemVerticalMargin. The icon size below is 48 / 2.0 = 24.
        /// </summary>
        public static double MessageBlockSpaceBetweenTitleAndMessage { get; } = FormHeaderItemVerticalMargin;
        public static double MessageBlockIconSize { get; } = MinimumTouchAreaSize / 2.0;

        // Map with contact list widget
        public static double MapWithContactListHeaderHeight { get; } = 56;
        public static double MapWithContactListFooterHeight { get; } = 32;
        public static double MapWithContactListMapMinimumWidth { get; } = 40;
        public static double MapWithContactListListMaximumWidth { get; } = 350;

        // Content button
        public static CrossThickness ContentButtonPadding { get; } = new CrossThickness(FormHeaderItemVerticalMargin);

        // Grouped values list
        public static double GroupedValuesListValueBoxWidth { get; } = 48.0;
        public static double GroupedValuesListValueBoxPadding { get; } = 4.0;
        public static double GroupedValuesListValueBoxArrowSpace { get; } = 8.0;

        // StringTreeSuggest field control
        public static double StringTreeSuggestPerLevelIndent { get; } = 16.0;
        public static double StringTreeSuggestItemMinHeight { get; } = 48.0;
        public static double StringTreeSuggestOpenCloseButtonWidth { get; } = 48.0;
        /// <summary>
        /// Copies the width, 48, so the open/close button has equal width and height.
        /// </summary>
        public static double StringTreeSuggestOpenCloseButtonHeight { get; } = StringTreeSuggestOpenCloseButtonWidth;
        public static double StringTreeSuggestItemSpacerBetweenTextAndSelectionButton { get; } = 8.0;

        // Action button on a document.
        public static double DocumentActionButtonHorizontalPadding { get; } = 24.00;

        // List item
        public static double ListItemIconSize { get; } = MinimumTouchAreaSize;
        public static double ListItemVerticalPadding { get; } = 4;

        // Permissions
        public static double PermissionActionItemSize { get; } = MinimumTouchAreaSize;
        public static double PermissionOpenedVerticalPadding { get; } = 12.0;
        public static double PermissionOpenedImageSize { get; } = 96.0;
        public static double PermissionConflictListHorizontalPadding { get; } = 12.0;
        public static double InternalPermissionChildrenSpacing { get; } = 8.0;
        /// <summary>
        /// Horizontal padding only: 12 left and right, 0 top and bottom.
        /// </summary>
        public static CrossThickness InternalPermissionInvitationButtonPadding { get; } = new CrossThickness(12.0, 0.0, 12.0, 0.0);
        public static double InternalPermissionInvitationButtonIconLabelSpacing { get; } = 6.0;
        public static double InternalPermissionInvitationButtonIconSize { get; } = 32.0;
        public static double ExternalPermissionListSectionItemHeight { get; } = 32.0;
        public static double ExternalPermissionListSectionItemIconSize { get; } = 32.0;
        public static double ExternalPermissionListSectionItemHorizontalPadding { get; } = 8.0;
        public static double ExternalPermissionListSectionItemSpacing { get; } = 8.0;
        public static double ExternalPermissionListSectionItemRemoveButtonWidth { get; } = 32.0;
        public static double ExternalPermissionListSectionItemRemoveButtonIconSize { get; } = 10.0;

        // Products catalog - image sizes.
        public static double ProductCatalogImageMaxSize { get; } = 200;
        /// <summary>
        /// Both max width and max height copy ProductCatalogImageMaxSize, 200.
        /// </summary>
        public static double ProductCatalogImageMaxWidth { get; } = Dimensions.ProductCatalogImageMaxSize;
        public static double ProductCatalogImageMaxHeight { get; } = Dimensions.ProductCatalogImageMaxSize;

        // Control for "Add product from catalog" dialog.
        public static double ProductCatalogControlHeight { get; } = 40.0;
        public static double ProductCatalogControlQuantityButtonWidth { get; } = 40.0;
        public static double ProductCatalogControlQuantityEditMinWidth { get; } = 64.0;
        public static double ProductCatalogControlQuantityEditMaxWidth { get; } = 100.0;
        public static double ProductCatalogControlUnitMinWidth { get; } = 50.0;

        // Record summary
        public static double RecordSummaryPadding { get; } = 24;
        public static double RecordSummaryProgressSize { get; } = 64;
        public static double RecordSummaryIconSize { get; } = 32;
        public static double RecordSummaryTitleBadgeHorizontalSpacing { get; } = 16;
        public static double RecordSummaryTitleBadgeVerticalSpacing { get; } = 8;
        public static double RecordSummaryBadgeHorizontalPadding { get; } = 4;
        public static double RecordSummaryBadgeHeight { get; } = 24;
        public static double RecordSummaryBadgeSpacing { get; } = 4;
        public static double RecordSummaryHeadlineTitleSpacing { get; } = 4;
        public static double RecordSummaryHeadlineChildrenSpacing { get; } = 8;
        public static double RecordSummaryChildrenSpacing { get; } = 8;

        // Part selector
        public static double PartSelectorHeight { get; } = 50;
        public static double PartSelectorIndicatorHeight { get; } = 2;
        public static double PartSelectorScrollIndicatorWidth { get; } = 32;
        public static double PartSelectorItemPadding { get; } = 12;
        public static double PartSelectorItemMaxWidth { get; } = 300;

        // Tag & tags (Phone version)
        public static double TagHeight { get; } = 32;
        public static double TagBorder { get; } = 1;
        /// <summary>
        /// Tag height minus a border on each side: 32 − 2 × 1 = 30.
        /// </summary>
        public static double TagIconSize { get; } = Dimensions.TagHeight - 2 * Dimensions.TagBorder;
        public static double TagHorizontalPadding { get; } = 8;
        public static double TagSpacing { get; } = 8;
        public static double TagGroupSpacing { get; } = 16;
        public static double TagRemoveButtonWidth { get; } = 32;
        public static double TagRemoveButtonIconSize { get; } = 10;
        public static double TagContentLimitedHeight { get; } = 300;
        public static double TagContentLimitGradientHeight { get; } = 48.0;
        public static double TagContentInputLineSpacing { get; } = 6;
        public static double TagDetailsItemSpacing { get; } = 8;
        public static double TagDetailsCategoryIconSize { get; } = 16;
        public static double TagDetailsCategoryIconTextSpacing { get; } = 4;
        public static double TagGroupPopupContentPadding { get; } = 24;

        // Tag suggestion list
        public static double TagSuggestionItemHeight { get; } = 48;
        public static double TagSuggestionItemTypeIndicatorWidth { get; } = 4;
        public static double TagSuggestionItemHorizontalPadding { get; } = 6;
        public static double TagSuggestionItemTitleFontSize { get; } = 18;
        public static double TagSuggestionItemCategoryIconSize { get; } = 12;
        public static double TagSuggestionItemCategoryIconTextSpacing { get; } = 2;
        public static double TagSuggestionItemCategoryFontSize { get; } = 12;

        // Selector list item.
        public static double SelectorListItemHeight { get; } = 44;

        // Banner (SplitControls)
        public static double BannerMinHeight { get; } = MinimumTouchAreaSize;
        /// <summary>
        /// 16 left and right, and FormHeaderItemVerticalMargin (8) top and bottom: (16, 8, 16, 8).
        /// </summary>
        public static CrossThickness BannerContentMargin { get; } = new CrossThickness (16.0, FormHeaderItemVerticalMargin, 16.0, FormHeaderItemVerticalMargin);

        // SplitView toggle button.
        public static double SplitViewToggleButtonWidth { get; } = FormSeparatorWidth * 2.0;
        /// <summary>
        /// Height is MinimumTouchAreaSize, 48. The width above is FormSeparatorWidth × 2.0 = 32.
        /// </summary>
        public static double SplitViewToggleButtonHeight { get; } = MinimumTouchAreaSize;

        // Header
        public static double HeaderControlHeight { get; } = 56;
        public static double HeaderControlSectionHeight { get; } = 40;
        public static double HeaderControlHorizontalPadding { get; } = 16;
        public static double HeaderControlHorizontalItemSpacing { get; } = 12;

        // Highlighted IAction buttons should be a bit wider than regular header controls (by 16 / 2 per side).
        public static double HeaderControlHighlightedIActionItemHorizontalPadding { get; } = 16;

        // ControlContainer
        public static double ControlContainerItemSpacing { get; } = 8;

        // Toolbar
        public static double ToolbarControlItemHeight { get; } = 40;
        public static double ToolbarControlItemSpacing { get; } = 0;
        public static double ToolbarControlToggleItemCornerRadius { get; } = 5;
        /// <summary>
        /// (2, 0, 2, 0): horizontal padding only.
        /// </summary>
        public static CrossThickness ToolbarControlPadding { get; } = new CrossThickness(2, 0, 2, 0);

        // Message
        public static CrossThickness MessageControlPadding { get; } = new CrossThickness(Dimensions.FormMargin);

        // SearchBox
        public static double SearchBoxControlHeight { get; } = 40;
        public static double SearchBoxControlIconSize { get; } = 24;
        /// <summary>
        /// Icon size plus FormHeaderItemVerticalMargin: 24 + 8 = 32.
        /// </summary>
        public static double SearchBoxControlClearButtonWidth { get; } = SearchBoxControlIconSize + FormHeaderItemVerticalMargin;
        /// <summary>
        /// Asymmetric horizontal margin: 8 left and 6 right, 0 top and bottom.
        /// </summary>
        public static CrossThickness SearchBoxControlIconMargin { get; } = new CrossThickness(8, 0, 6, 0);
        public static double SearchBoxControlTextHeight { get; } = 32;
        /// <summary>
        /// (2, 4, 2, 4): 2 left and right, 4 top and bottom.
        /// </summary>
        public static CrossThickness SearchBoxControlTextPadding { get; } = new CrossThickness(2, 4, 2, 4);
        public static double SearchBoxSuggestionDefaultMaxHeight { get; } = 300.0;

        // Login fragment constants.
        public static double LoginFragmentMaxWidth { get; } = 360.0;
        /// <summary>
        /// 270, the same number as AppLogoMaxWidth but a separate literal, so the two do not change
        /// together.
        /// </summary>
        public static double LoginLogoMaxWidth { get; } = 270.0;
        public static CrossThickness LoginFragmentMargin { get; } = new CrossThickness (24.0);
        public static double LoginButtonMinHeight { get; } = 45.0;
        public static double LoginLinkMinHeight { get; } = 45.0;
        public static double LoginInputFieldHeight { get; } = 24.0;
        public static double LoginInputTopPlaceholderHeight { get; } = 18.0;
        public static double LoginInputFieldAndLineSpacing { get; } = 5.0;
        public static double LoginInputClearButtonSize { get; } = 32.0;
        /// <summary>
        /// 16 left and right, 12 top and bottom.
        /// </summary>
        public static CrossThickness LoginMessagePadding { get; } = new CrossThickness (16, 12, 16, 12);
        public static double LoginFragmentTransitionSlideTranslation { get; } = 200;
        /// <summary>
        /// 0.3 s slide transition. The two progress fades below last 0.2 s each.
        /// </summary>
        public static TimeSpan LoginFragmentTransitionDuration { get; } = TimeSpan.FromMilliseconds (300);
        public static double LoginProgressBarHeight { get; } = 4.0;
        public static TimeSpan LoginProgressFadeDuration { get; } = TimeSpan.FromMilliseconds (200);
        public static TimeSpan LoginProgressCancelButtonFadeDuration { get; } = TimeSpan.FromMilliseconds (200);

        // AppControlPages.
        public static double AppControlPageContentMaxWidth { get; } = 360.0;
        /// <summary>
        /// 24 on every side. The 360 max width above matches LoginFragmentMaxWidth only by literal
        /// value, not by reference.
        /// </summary>
        public static CrossThickness AppControlPageContentMargin { get; } = new CrossThickness (24.0);
        public static double AppControlPageProductLogoHeight { get; } = 50.0;
        public static double AppControlButtonMinHeight { get; } = 45.0;
        public static double AppControlPinInputCircleSize { get; } = 24.0;
        public static double AppControlPinInputCircleSpacing { get; } = 12.0;
        public static double AppControlPinInputBorderThickness { get; } = 1.0;
        /// <summary>
        /// 100 ms, given as a double argument to TimeSpan.FromMilliseconds.
        /// </summary>
        public static TimeSpan AppControlPinInputCircleFadeDuration { get; } = TimeSpan.FromMilliseconds (100.0);
        public static double AppControlPasswordInputTextFieldHeight { get; } = 32.0;
        public static double AppControlPasswordInputCheckboxSpacing { get; } = 8.0;
        /// <summary>
        /// Last entry. A new derived value appended below it can safely read any property declared
        /// above.
        /// </summary>
        public static double AppControlTitleWithIconSpacing { get; } = 12.0;
    }
}
