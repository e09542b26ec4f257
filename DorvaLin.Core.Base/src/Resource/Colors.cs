using System;

namespace DorvaLin.Core.Base.Resource
{
    /// <summary>
    /// Central palette for the app. Most entries either hold a value captured once during type
    /// initialization ({ get; } = ...) or are expression-bodied (=&gt;), which evaluates its
    /// right-hand side again on every read. Auto-property initializers run in declaration order. An
    /// initializer that reads another auto-property declared further down would see that property's
    /// backing field before it is assigned. Keep every source above the entries that copy it.
    /// </summary>
    public static class Colors
    {
        /// <summary>
        /// This is a const, so its value is compiled into every calling assembly. Changing it only
        /// takes effect in callers after they are rebuilt. The value 0.4f is meant as a fraction,
        /// so it should stay between 0 and 1.
        /// </summary>
        public const float DisabledOpacity = 0.4f;

        // Start of reference colors.

        private static Color ReferenceZaldetorRed { get; } = new Color(226, 0, 26, 255);

        /// <summary>
        /// This is the most widely shared base shade. Many backgrounds, light text colours and icon
        /// tints copy it, so changing it changes all of them at once.
        /// </summary>
        private static Color ReferenceWhite { get; } = new Color(255, 255, 255, 255);

        /// <summary>
        /// This is the only reference entry whose four arguments are all 0. Every "unselected",
        /// list and button background that is meant to show what lies beneath copies this entry.
        /// </summary>
        private static Color ReferenceTransparent { get; } = new Color(0, 0, 0, 0);

        /// <summary>
        /// Normal dialog buttons, business-card borders, participant separators, the notification
        /// gray and the disabled add button share this value.
        /// </summary>
        private static Color ReferenceLightGray { get; } = new Color(204, 204, 204, 255);

        /// <summary>
        /// ReferenceText and ReferenceCaptionGray both resolve to this entry. Changing it recolours
        /// most body text, the rich text horizontal rule and the disabled highlighted-item
        /// background together.
        /// </summary>
        private static Color ReferenceDarkGray { get; } = new Color(17, 17, 17, 255);

        /// <summary>
        /// ReferenceHyperlink resolves to this entry. It therefore drives links and focus lines as
        /// well as the accent tints that copy it directly.
        /// </summary>
        private static Color ReferenceAccentBlue { get; } = new Color(20, 103, 186, 255);

        /// <summary>
        /// Captions, secondary list text, placeholders and labels all read this through
        /// expression-bodied members. A change here reaches them on their next read.
        /// </summary>
        private static Color ReferenceTextLight { get; } = new Color(118, 118, 118, 255);

        /// <summary>
        /// This is an alias, not a separate value. Text colours that go through ReferenceText
        /// always match ReferenceDarkGray.
        /// </summary>
        private static Color ReferenceText => ReferenceDarkGray;

        /// <summary>
        /// Form headers, block captions, record summary captions and settings selector captions
        /// share this value.
        /// </summary>
        private static Color ReferenceTextLarge { get; } = new Color(85, 85, 85, 255);

        /// <summary>
        /// This is a second alias in a chain: ReferenceCaptionGray resolves to ReferenceText, which
        /// resolves to ReferenceDarkGray. NotificationText copies the result once during
        /// initialization.
        /// </summary>
        private static Color ReferenceCaptionGray => ReferenceText;

        /// <summary>
        /// Field widget, signature pad, app control and login input lines all read this value, so
        /// they stay in step.
        /// </summary>
        private static Color ReferenceInputLine { get; } = new Color(149, 149, 149, 255); // Do not duplicate

        /// <summary>
        /// This is an alias of ReferenceAccentBlue. Every link and focused-state colour derived
        /// from it follows that shade.
        /// </summary>
        private static Color ReferenceHyperlink => ReferenceAccentBlue;

        // End of reference colors.

        // App colors

        /// <summary> Color: Background for the app (white). </summary>
        public static Color AppBackground => ReferenceWhite;

        /// <summary>
        /// This is expression-bodied, so each read creates a new Color instance. Two reads return
        /// equal values but, if Color is a reference type, not the same object.
        /// </summary>
        public static Color InAppDefault => new Color(22, 92, 132, 255);

        /// <summary>
        /// This value is captured once at type initialization, unlike InAppDefault above it, which
        /// is rebuilt on every read.
        /// </summary>
        public static Color InAppSelector { get; } = new Color(119, 119, 119, 255);

        /// <summary> Color: InApp color for ItemType 111 (Contact). </summary>
        public static Color InAppContacts { get; } = new Color(73, 53, 26, 255);

        /// <summary> Color: InApp color for ItemType 112 (Documents). </summary>
        public static Color InAppDocuments { get; } = new Color(131, 149, 149, 255);

        /// <summary> Color: InApp color for ItemType 114 (Calendar). </summary>
        public static Color InAppCalendar { get; } = new Color(215, 119, 59, 255);

        /// <summary> Color: InApp color for ItemType 115 (Reports). </summary>
        public static Color InAppReports { get; } = new Color(72, 136, 84, 255);

        /// <summary> Color: InApp color for ItemType 116 (Tasks). </summary>
        public static Color InAppTasks { get; } = new Color(217, 151, 0, 255);

        /// <summary> Color: InApp color for ItemType 117 (Jobs). </summary>
        public static Color InAppJobs { get; } = new Color(56, 100, 175, 255);

        /// <summary> Color: InApp color for ItemType 118 (Cockpit). </summary>
        public static Color InAppCockpit { get; } = new Color(59, 54, 60, 255);

        /// <summary> Color: InApp color for ItemType 118 (Cockpit Duo Tone color). </summary>
        public static Color InAppCockpitDuoTone { get; } = new Color(0, 138, 178, 255);

        /// <summary> Color: InApp color for ItemType 119 (Settings). </summary>
        public static Color InAppSettings { get; } = new Color(85, 85, 85, 255);

        /// <summary> Color: InApp color for ItemType 127 (SmartSearch). </summary>
        public static Color InAppSmartSearch { get; } = new Color(96, 137, 207, 255);

        /// <summary> Color: InApp color for ItemType 128 (TodoAppointment). </summary>
        public static Color InAppTodo { get; } = new Color(217, 151, 0, 255);

        /// <summary> Color: InApp color for ItemType 130 (Task). </summary>
        public static Color InAppTask { get; } = new Color(56, 100, 175, 255);

        /// <summary> Color: InApp color for ItemType 131 (PhoneCall). </summary>
        public static Color InAppPhoneCall { get; } = new Color(79, 150, 94, 255);

        /// <summary> Color: InApp color for ItemType 132 (ProjectPart). </summary>
        public static Color InAppProject { get; } = new Color(60, 89, 84, 255);

        /// <summary> Color: InApp color for ItemType 133 (Opportunity). </summary>
        public static Color InAppOpportunity { get; } = new Color(208, 29, 0, 255);

        /// <summary> Color: InApp color for ItemType 134 (Receipt). </summary>
        public static Color InAppReceipt { get; } = new Color(96, 137, 207, 255);

        /// <summary> Color: InApp color for ItemType 135 (eBid). </summary>
        public static Color InAppEbid { get; } = new Color(170, 208, 255, 255);

        /// <summary> Color: InApp color for ItemType 136 (Maps). </summary>
        public static Color InAppMaps { get; } = new Color(240, 205, 90, 255);

        /// <summary> Color: InApp color for ItemType 137 (Email). </summary>
        public static Color InAppEmail { get; } = new Color(94, 138, 204, 255);

        /// <summary> Color: InApp color for ItemType 138 (Survey). </summary>
        public static Color InAppSurvey { get; } = new Color(234, 195, 37, 255);

        // Platform colors

        /// <summary> Color: Title of navigation bars on phone platforms. </summary>
        public static Color PhoneNavigationBarTitle { get; } = ReferenceWhite;

        /// <summary> Color: Text of navigation bar buttonson phone platforms. </summary>
        public static Color PhoneNavigationBarButtonText { get; } = ReferenceWhite;

        /// <summary> Color: Tint color of navigation bar button icons. </summary>
        public static Color NavigationBarButtonIconTintColor { get; } = ReferenceWhite;

        // Tab colors

        public static Color TabBackground { get; } = new Color(238, 238, 238, 255);

        /// <summary>
        /// TabTitle is an explicit shade. The unselected title below uses white instead.
        /// </summary>
        public static Color TabTitle { get; } = new Color(67, 67, 67, 255);

        /// <summary>
        /// This is copied from ReferenceTransparent at initialization. ReferenceTransparent is
        /// declared higher up in the class, so it is already set when this runs.
        /// </summary>
        public static Color TabBackgroundUnselected { get; } = ReferenceTransparent;

        /// <summary>
        /// This pairs with TabBackgroundUnselected: unselected tabs get white text with no
        /// background of their own.
        /// </summary>
        public static Color TabTitleUnselected { get; } = ReferenceWhite;

        // Notification colors

        public static Color NotificationBackground { get; } = new Color(255, 255, 255, 255);

        /// <summary>
        /// This is captured once from the alias chain ReferenceCaptionGray → ReferenceText →
        /// ReferenceDarkGray, so it equals ReferenceDarkGray.
        /// </summary>
        public static Color NotificationText { get; } = ReferenceCaptionGray;

        /// <summary>
        /// The notification border, timestamp border and timestamp container are each spelled out
        /// separately. They do not follow any reference shade.
        /// </summary>
        public static Color NotificationBorderColor { get; } = new Color(227, 227, 227, 255);

        /// <summary>
        /// This is a fixed shade that is not derived from any reference entry.
        /// </summary>
        public static Color TimestampBorderColor { get; } = new Color(242, 242, 242, 255);

        /// <summary>
        /// This is a fixed shade that is not derived from any reference entry.
        /// </summary>
        public static Color TimestampContainerViewColor { get; } = new Color(250, 250, 250, 255);

        /// <summary>
        /// This duplicates NotificationBackground in value but copies ReferenceWhite instead of
        /// spelling out the components. Only this one follows changes to ReferenceWhite.
        /// </summary>
        public static Color NotificationBackgroundColor { get; } = ReferenceWhite;

        /// <summary>
        /// This copies ReferenceTransparent once at initialization.
        /// </summary>
        public static Color NotificationTransparentColor { get; } = ReferenceTransparent;

        /// <summary>
        /// This copies ReferenceLightGray once at initialization.
        /// </summary>
        public static Color NotificationGrayColor { get; } = ReferenceLightGray;

        // Loading indicator colors

        public static Color LoadingIndicatorBackgroundColor { get; } = new Color(219, 230, 243, 255);

        /// <summary>
        /// The bar colour is paired with LoadingIndicatorBackgroundColor just above it. Change both
        /// together if contrast between them matters.
        /// </summary>
        public static Color LoadingIndicatorBarColor { get; } = new Color(87, 161, 237, 255);

        // Android material colors

        public static Color AndroidMaterialAccent { get; } = ReferenceAccentBlue;

        /// <summary>
        /// The Android primary colour shares the brand red with the dialog primary button, the
        /// navigation bars and the permissions delete button.
        /// </summary>
        public static Color AndroidMaterialPrimary { get; } = ReferenceZaldetorRed;

        /// <summary>
        /// This is spelled out directly rather than copied from ReferenceDarkGray, whose components
        /// differ (17, 17, 17).
        /// </summary>
        public static Color AndroidMaterialPrimaryDark { get; } = new Color(0, 0, 0, 255);

        // App progress animation colors

        public static Color AppProgressAnimationColor1 { get; } = new Color(101, 71, 43, 255);

        /// <summary>
        /// The four progress animation colours are independent values used as a sequence. Nothing
        /// in this class derives from them.
        /// </summary>
        public static Color AppProgressAnimationColor2 { get; } = new Color(255, 126, 48, 255);

        /// <summary>
        /// This is the third entry in the progress animation sequence.
        /// </summary>
        public static Color AppProgressAnimationColor3 { get; } = new Color(233, 170, 12, 255);

        /// <summary>
        /// This is the fourth and last entry in the progress animation sequence.
        /// </summary>
        public static Color AppProgressAnimationColor4 { get; } = new Color(0, 150, 33, 255);

        /// <summary> Color: Navigation bar background on phone platforms for GW. </summary>
        public static Color PhoneNavigationBarBackgroundGW => ReferenceZaldetorRed;

        /// <summary> Color: Navigation bar background on phone platforms for SW. </summary>
        public static Color PhoneNavigationBarBackgroundTortaVel => ReferenceZaldetorRed;

        /// <summary> Color: Navigation bar background on phone platforms for PIA. </summary>
        public static Color PhoneNavigationBarBackgroundPIA => ReferenceZaldetorRed;

        // Dialog colors

        /// <summary> Color: Background of the primary button. </summary>
        public static Color DialogPrimaryButtonColor { get; } = ReferenceZaldetorRed;

        /// <summary> Color: Text of the primary button. </summary>
        public static Color DialogPrimaryButtonTextColor { get; } = ReferenceWhite;

        /// <summary> Color: Background of the normal button. </summary>
        public static Color DialogNormalButtonColor { get; } = ReferenceLightGray;

        /// <summary> Color: Text of the normal button. </summary>
        public static Color DialogNormalButtonTextColor => ReferenceText;

        // Flyout colors

        /// <summary> Color: Flyout background. </summary>
        public static Color FlyoutBackgroundColor { get; } = ReferenceWhite;

        /// <summary> Color: Flyout border. </summary>
        public static Color FlyoutBorderColor { get; } = new Color(153, 153, 153, 255);

        // Link button colors

        /// <summary> Color: Background color for a link text. </summary>
        public static Color LinkButtonBackgroundColor { get; } = ReferenceWhite;

        /// <summary> Color: Text color for a selected link text. </summary>
        public static Color LinkButtonTextColor => ReferenceHyperlink;

        /// <summary> Color: Text color for a link text on tap. </summary>
        public static Color LinkButtonHoverTextColor => ReferenceText;

        /// <summary> Color: Text color for a pressed link text. </summary>
        public static Color LinkButtonPressedTextColor { get; } = new Color(153, 153, 153, 255);

        // Banner colors

        /// <summary> Color: Background color for a banner. </summary>
        public static Color BannerBackgroundColor { get; } = new Color(255, 250, 235, 255);

        /// <summary> Color: Border color for a banner. </summary>
        public static Color BannerBorderColor { get; } = new Color(232, 219, 183, 255);

        // Bar colors

        /// <summary> Color: Form header. </summary>
        public static Color FormHeaderText => ReferenceTextLarge;

        // DUP: TabBackground
        /// <summary> Color: Form separators. </summary>
        public static Color FormSeparator { get; } = TabBackground;

        /// <summary> Color: Background of a form. </summary>
        public static Color FormBackground { get; } = ReferenceWhite;

        /// <summary> Color: Background of a record view in an information form (in eStudio this is indent color). </summary>
        public static Color FormRecordBackground { get; } = new Color(238, 238, 238, 255);

        /// <summary> Color: Link in a form header. </summary>
        public static Color FormHeaderLink => ReferenceHyperlink;

        /// <summary> Color: Link in a form header when pressed. </summary>
        public static Color FormHeaderLinkPressed { get; } = new Color(14, 72, 130, 255);

        /// <summary> Color: Form header bottom border for fixed form views. </summary>
        public static Color FormHeaderBottomBorder { get; } = new Color(217, 217, 217, 255);

        /// <summary> Color: Foreground of highlighted items. </summary>
        public static Color FormHeaderHighlightedItemForeground { get; } = ReferenceWhite;

        /// <summary> Color: Background of highlighted item. </summary>
        public static Color FormHeaderHighlightedItemBackground => ReferenceHyperlink;

        /// <summary> Color: Highlighted item Microsoft Windows mouse hover background color. </summary>
        public static Color FormHeaderHighlightedItemHoverBackground { get; } = new Color(37, 118, 199, 255);

        /// <summary> Color: Highlighted item Microsoft Windows mouse down background color. </summary>
        public static Color FormHeaderHighlightedItemPressedBackground { get; } = new Color(18, 93, 168, 255);

        /// <summary> Color: Generic highlighted item Disabled background color. </summary>
        public static Color FormHeaderHighlightedItemDisabledBackground { get; } = ReferenceDarkGray;

        /// <summary> Color: Highlighted item icon tint color. </summary>
        public static Color FormHeaderHighlightedItemIconTintColor { get; } = ReferenceWhite;

        // Field widget colors

        /// <summary> Color: Text color for field widgets. </summary>
        public static Color FieldWidgetLabelText => ReferenceTextLight;

        /// <summary> Color: Text color of a label that is disabled. </summary>
        public static Color FieldWidgetDisabledText { get; } = new Color(187, 187, 187, 255);

        /// <summary> Color: Text for active widgets. </summary>
        public static Color FieldWidgetValueText => ReferenceText;

        /// <summary> Color: Text for detail widgets. </summary>
        public static Color FieldWidgetDetailForeground => ReferenceText;
        
        /// <summary> Color: Background of generic field widgets. </summary>
        public static Color FieldWidgetBackground { get; } = ReferenceWhite;

        /// <summary> Color: Generic caption color. </summary>
        public static Color FieldWidgetCaption => ReferenceTextLight;

        /// <summary> Color: Generic caption color when disabled. </summary>
        public static Color FieldWidgetCaptionDisabled { get; } = FieldWidgetDisabledText;

        /// <summary> Color: Generic input line color. </summary>
        public static Color FieldWidgetInputLine => ReferenceInputLine;

        /// <summary> Color: Generic input line color when disabled. </summary>
        public static Color FieldWidgetInputLineDisabled { get; } = FieldWidgetDisabledText;

        /// <summary> Color: Generic caption color when focused. </summary>
        public static Color FieldWidgetCaptionFocused => ReferenceHyperlink;

        /// <summary> Color: Generic input line color when focused. </summary>
        public static Color FieldWidgetInputLineFocused => ReferenceHyperlink;

        /// <summary> Color: Text color of the "show all" link in text field widgets. </summary>
        public static Color TextFieldWidgetShowAllTextColor => ReferenceHyperlink;

        /// <summary> Color: Action button disabled tint color. </summary>
        public static Color FieldWidgetActionButtonDisabledTintColor { get; } = FieldWidgetDisabledText;

        /// <summary> Color: Action button enabled tint color. </summary>
        public static Color FieldWidgetActionButtonEnabledTintColor { get; } = ReferenceAccentBlue;

        /// <summary> Color: Color for text in tag fields with dark background. </summary>
        public static Color FieldWidgetColoredBackgroundTextDark { get; } = FieldWidgetValueText;

        /// <summary> Color: Color for text in tag fields with light background. </summary>
        public static Color FieldWidgetColoredBackgroundTextLight { get; } = ReferenceWhite;

        /// <summary> Color: Threshold value to decide whether to use light or dark font for text in tag fields. </summary>
        public static Color FieldWidgetColoredBackgroundTextThreshold { get; } = new Color(85, 85, 85, 255);

        /// <summary> Color: Highlight color for found text in input fields. </summary>
        public static Color FieldWidgetTextHighlightColor { get; } = new Color(204, 221, 236, 255);

        /// <summary> Color: Tag background color. </summary>
        public static Color FieldWidgetTagBackground { get; } = new Color(211, 230, 250, 255);

        // Rich Text Web View colors

        /// <summary> Color: Underline link color for inline link in RTF. </summary>
        public static Color RichTextLinkColor => ReferenceHyperlink;

        /// <summary> Color: Horizontal Rule Color in the Rich Text Webview. </summary>
        public static Color RichTextHorizontalRuleColor { get; } = ReferenceDarkGray;

        // Dropdown widget colors

        /// <summary> Color: Border color for dropdown field widget. </summary>
        public static Color FieldWidgetDropdownBorder { get; } = new Color(217, 217, 217, 255);

        // String Field Color

        public static Color StringFieldWidgetBackground { get; } = ReferenceTransparent;

        // App Launcher colors

        public static Color AppSelectorBackground { get; } = ReferenceTransparent;

        /// <summary> Color: Color of the label text in the app launcher. </summary>
        public static Color AppLauncherLabelTextDark => ReferenceText;

        /// <summary> Color: Color of the label text in the app launcher. </summary>
        public static Color AppLauncherLabelTextLight { get; } = ReferenceWhite;

        // List widget colors

        /// <summary> Color: List widget item background color. </summary>
        public static Color ListWidgetBackground { get; } = ReferenceTransparent;

        /// <summary> Color: List widget item background color. </summary>
        public static Color ListWidgetItemBackground { get; } = ReferenceWhite;

        /// <summary> Color: List widget disabled item background color. </summary>
        public static Color ListWidgetDisabledItemBackground { get; } = new Color(250, 250, 250, 255);

        /// <summary> Color: List widget item highlighted background color for search. </summary>
        public static Color ListWidgetItemHighlightedBacgroundColor { get; } = new Color(214, 240, 255, 255);

        /// <summary> Color: List item main text color. </summary>
        public static Color ListWidgetItemMainText { get; } = FieldWidgetValueText;

        /// <summary> Color: List item secondary text color. </summary>
        public static Color ListWidgetItemSecondaryText => ReferenceTextLight;

        /// <summary> Color: List widget item Microsoft Windows selected background color. </summary>
        public static Color ListWidgetSelectedVisualStateColor { get; } = new Color(216, 241, 255, 255);

        /// <summary> Color: List widget item Microsoft Windows mouse hover background color. </summary>
        public static Color ListWidgetOverVisualStateColor { get; } = new Color(232, 245, 252, 255);

        /// <summary> Color: List widget item Microsoft Windows mouse down background color. </summary>
        public static Color ListWidgetPressedVisualStateColor { get; } = new Color(195, 232, 254, 255);

        /// <summary> Color: List widget loading indicator text color. </summary>
        public static Color ListWidgetLoadingIndicatorText => ReferenceTextLight;

        /// <summary> Color: List widget message text color. </summary>
        public static Color ListWidgetMessageText => ReferenceTextLight;

        /// <summary> Color: List widget divider color. </summary>
        public static Color ListWidgetDividerColor { get; } = new Color(217, 217, 217, 255);

        // Table widget colors

        /// <summary> Color: Background color of the table header. </summary>
        public static Color TableWidgetHeaderBackground => ReferenceWhite;

        /// <summary> Color: Text color of the table header. </summary>
        public static Color TableWidgetHeaderTextColor => ReferenceTextLight;

        /// <summary> Color: Sort direction icon color in the table header. </summary>
        public static Color TableWidgetHeaderSortDirectionColor => TableWidgetHeaderTextColor;

        /// <summary> Color: Color used to highlight in the table header. </summary>
        public static Color TableWidgetHeaderHighlightColor { get; } = new Color(244, 244, 244, 255);

        /// <summary> Color: Background color of the list/table. </summary>
        public static Color TableWidgetListBackground => ReferenceWhite;

        // Search widget colors

        /// <summary> Color: Main text for search field. </summary>
        public static Color SearchFieldMainText => ReferenceText;

        /// <summary> Color: Placeholder text for search field. </summary>
        public static Color SearchFieldPlaceholderText => ReferenceTextLight;

        /// <summary> Color: Border color of search field. </summary>
        public static Color SearchFieldBorderColor { get; } = new Color(200, 200, 200, 255);

        /// <summary> Color: Background color of search widget. </summary>
        public static Color SearchFieldBackground { get; } = ListWidgetItemBackground;

        /// <summary> Color: Color for deselected radio button. </summary>
        public static Color RadioButtonDeselectedColor { get; } = new Color(118, 118, 118, 255);

        /// <summary> Color: Color for active radio button. </summary>
        public static Color RadioButtonActiveColor { get; } = new Color(20, 103, 186, 255);

        /// <summary> Color: Color for highlighted radio button. </summary>
        public static Color RadioButtonHighlightedColor { get; } = new Color(184, 209, 234, 255);

        /// <summary> Color: Color for disabled radio button. </summary>
        public static Color RadioButtonDisabledColor { get; } = new Color(214, 214, 214, 255);

        // Slider field color

        /// <summary> Color: Disabled thumb color, overlay and range color. </summary>
        public static Color SliderFieldDisabledColor { get; } = new Color(173, 173, 173, 255);

        /// <summary> Color: Default range color in slider field. </summary>
        public static Color SliderFieldRangeDefault => ReferenceAccentBlue;

        /// <summary> Color: Red range color in slider field. </summary>
        public static Color SliderFieldRangeRed { get; } = new Color(255, 0, 0, 255);

        /// <summary> Color: Green range color in slider field. </summary>
        public static Color SliderFieldRangeGreen { get; } = new Color(0, 128, 0, 255);

        /// <summary> Color: Orange range color in slider field. </summary>
        public static Color SliderFieldRangeOrange { get; } = new Color(255, 171, 41, 255);

        /// <summary> Color: Percent field backgrounds, the same as the slider range colors. </summary>
        public static Color PercentFieldRedBackground => SliderFieldRangeRed;
        public static Color PercentFieldOrangeBackground => SliderFieldRangeOrange;
        public static Color PercentFieldGreenBackground => SliderFieldRangeGreen;
        public static Color PercentFieldNoBackground => ReferenceTransparent;
        public static Color PercentFieldNoBackgroundValueText => ReferenceText;
        public static Color PercentFieldValueText => ReferenceWhite;

        // BlockContentStyle colors.

        /// <summary> Color: Header and content background. </summary>
        public static Color BlockContentStyleBackground { get; } = ReferenceWhite;

        /// <summary> Color: Block caption text color. </summary>
        public static Color BlockCaptionTextColor => ReferenceTextLarge;

        // FieldGroup colors.

        /// <summary> Color: Field group container background. </summary>
        public static Color FieldGroupContainerBackground { get; } = BlockContentStyleBackground;

        /// <summary> Color: Field group caption text color. </summary>
        public static Color FieldGroupCaptionTextColor => BlockCaptionTextColor;

        // Selector colors.

        /// <summary> Color: Selector item checkbox caption text color. </summary>
        public static Color SelectorCheckboxCaptionColor { get; } = new Color(85, 85, 85, 255);

        /// <summary> Color: Selector item caption text color. </summary>
        public static Color SelectorItemCaptionColor { get; } = ReferenceText;

        /// <summary> Color: Selector item description text color. </summary>
        public static Color SelectorItemDescriptionColor { get; } = ReferenceTextLight;

        // Settings colors.

        /// <summary> Color: Settings page button background color. </summary>
        public static Color SettingsButtonBackgroundColor { get; } = ReferenceWhite;

        /// <summary> Color: Settings page button color. </summary>
        public static Color SettingsButtonColor { get; } = ReferenceAccentBlue;

        /// <summary> Color: Settings selector caption color. </summary>
        public static Color SettingsSelectorCaptionColor { get; } = ReferenceTextLarge;

        /// <summary> Color: Settings about page button text color. </summary>
        public static Color SettingsAboutButtonTextColor => ReferenceHyperlink;

        // Label colors.
        
        /// <summary> Color: Label text color. </summary>
        public static Color LabelTextColor => ReferenceText;

        // Timestamp colors.

        /// <summary> Color: Update timestamp text color. </summary>
        public static Color UpdateTimeStampTextColor { get; } = new Color(43, 43, 43, 255);

        // Resource colors.

        /// <summary> Color: Resources HTML View background color. </summary>
        public static Color ResourceHtmlViewBackgroundColor { get; } = new Color(238, 238, 238, 255);

        // Sync status dialog colors.

        /// <summary> Color: Sync Status Dialog Bar Border Color. </summary>
        public static Color SyncStatusDialogBarBorderColor { get; } = new Color(135, 135, 135, 255);

        /// <summary> Color: Sync Status Dialog Bar Color. </summary>
        public static Color SyncStatusDialogBarColor1 { get; } = new Color(0, 153, 197, 255);

        /// <summary> Color: Sync Status Dialog Bar Color. </summary>
        public static Color SyncStatusDialogBarColor2 { get; } = new Color(255, 187, 17, 255);

        /// <summary> Color: Sync Status Dialog Bar Color. </summary>
        public static Color SyncStatusDialogBarColor3 { get; } = new Color(196, 21, 121, 255);

        /// <summary> Color: Sync Status Dialog Bar Color. </summary>
        public static Color SyncStatusDialogBarColor4 { get; } = new Color(138, 189, 12, 255);

        // Business Card colors

        /// <summary> Color: Business card link text color active. </summary>
        public static Color BusinessCardCompanyLinkColorActive => ReferenceHyperlink;

        /// <summary> Color: Business card link text color pressed. </summary>
        public static Color BusinessCardCompanyLinkColorPressed { get; } = new Color(BusinessCardCompanyLinkColorActive, 128);

        /// <summary> Color: Business card link text color inactive. </summary>
        public static Color BusinessCardCompanyLinkColorInactive => ReferenceText;

        /// <summary> Color: Business card separator line color. </summary>
        public static Color BusinessCardBottomBorder { get; } = ReferenceLightGray;

        /// <summary> Color: Calendar background. </summary>
        public static Color CalendarBackground { get; } = ReferenceWhite;

        /// <summary> Color: Calendar grid. </summary>
        public static Color CalendarGridColor { get; } = new Color(192, 192, 192, 255);

        /// <summary> Color: Calendar hour labels. </summary>
        public static Color CalendarHourLabelTextColor { get; } = new Color(128, 128, 128, 255);

        /// <summary> Color: Calendar text color for dates. </summary>
        public static Color CalendarDateHeaderTextColor => ReferenceTextLight;

        /// <summary> Color: Calendar item header text color with best contrast on Header and HeaderNewItem. </summary>
        public static Color CalendarItemHeaderTextColor { get; } = ReferenceWhite;

        /// <summary> Color: Calendar item body text color. </summary>
        public static Color CalendarItemBodyTextColor => ReferenceText;

        /// <summary> Color: Calendar "all day" item and label color. </summary>
        public static Color CalendarAllDayAppointmentTextColor => ReferenceText;

        /// <summary> Color: Calendar today indicator lines. </summary>
        public static Color CalendarTodayIndicatorLineColor { get; } = ReferenceAccentBlue;

        /// <summary> Color: Calendat header default object type. </summary>
        public static Color CalendarObjectTypeDefaultHeader { get; } = new Color(127, 167, 214, 255);

        /// <summary> Color: Calendat body default object type. </summary>
        public static Color CalendarObjectTypeDefaultBody { get; } = new Color(173, 199, 229, 255);

        /// <summary> Color: Calendat header phone call type. </summary>
        public static Color CalendarObjectTypePhoneCallHeader { get; } = new Color(78, 156, 96, 255);

        /// <summary> Color: Calendat body phone call type. </summary>
        public static Color CalendarObjectTypePhoneCallBody { get; } = new Color(156, 205, 167, 255);

        /// <summary> Color: Calendat header time record type. </summary>
        public static Color CalendarObjectTypeTimeRecordHeader { get; } = new Color(254, 161, 89, 255);

        /// <summary> Color: Calendat body time record type. </summary>
        public static Color CalendarObjectTypeTimeRecordBody { get; } = new Color(254, 228, 208, 255);

        /// <summary> Color: Calendar highlighted background color. </summary>
        public static Color CalendarHighlightedBackgroundColor { get; } = new Color(204, 204, 204, 255);

        /// <summary> Color: Calendar team user header color. </summary>
        public static Color CalendarTeamColorCurrentUserHeader { get; } = CalendarObjectTypeDefaultHeader;

        /// <summary> Color: Calendar team user body color. </summary>
        public static Color CalendarTeamColorCurrentUserBody { get; } = CalendarObjectTypeDefaultBody;

        /// <summary> Color: Calendar team color 1 header color. </summary>
        public static Color CalendarTeamColor1Header { get; } = new Color(149, 123, 178, 255);

        /// <summary> Color: Calendar team color 1 body color. </summary>
        public static Color CalendarTeamColor1Body { get; } = new Color(200, 187, 222, 255);

        /// <summary> Color: Calendar team color 2 header color. </summary>
        public static Color CalendarTeamColor2Header { get; } = new Color(222, 177, 112, 255);

        /// <summary> Color: Calendar team color 2 body color. </summary>
        public static Color CalendarTeamColor2Body { get; } = new Color(241, 216, 182, 255);

        /// <summary> Color: Calendar team color 3 header color. </summary>
        public static Color CalendarTeamColor3Header { get; } = new Color(221, 128, 130, 255);

        /// <summary> Color: Calendar team color 3 body color. </summary>
        public static Color CalendarTeamColor3Body { get; } = new Color(239, 190, 192, 255);

        /// <summary> Color: Calendar team color 4 header color. </summary>
        public static Color CalendarTeamColor4Header { get; } = new Color(141, 180, 126, 255);

        /// <summary> Color: Calendar team color 4 body color. </summary>
        public static Color CalendarTeamColor4Body { get; } = new Color(191, 216, 172, 255);

        /// <summary> Color: Calendar team color 5 header color. </summary>
        public static Color CalendarTeamColor5Header { get; } = new Color(70, 178, 201, 255);

        /// <summary> Color: Calendar team color 5 body color. </summary>
        public static Color CalendarTeamColor5Body { get; } = new Color(181, 225, 229, 255);

        /// <summary> Color: Calendar team color 6 header color. </summary>
        public static Color CalendarTeamColor6Header { get; } = new Color(221, 150, 210, 255);

        /// <summary> Color: Calendar team color 6 body color. </summary>
        public static Color CalendarTeamColor6Body { get; } = new Color(230, 175, 221, 255);

        /// <summary> Color: Calendar team color 7 header color. </summary>
        public static Color CalendarTeamColor7Header { get; } = new Color(184, 184, 184, 255);

        /// <summary> Color: Calendar team color 7 body color. </summary>
        public static Color CalendarTeamColor7Body { get; } = new Color(201, 201, 201, 255);

        /// <summary> Color: Calendar team color common header color. </summary>
        public static Color CalendarTeamColorCommonHeader { get; } = new Color(169, 176, 190, 255);

        /// <summary> Color: Calendar team color common body color. </summary>
        public static Color CalendarTeamColorCommonBody { get; } = new Color(210, 210, 210, 255);

        // Chart widget colors

        /// <summary> Color: Chart widget background. </summary>
        public static Color ChartBackgroundColor { get; } = ReferenceWhite;

        /// <summary> Color: Chart dark text. </summary>
        public static Color ChartDarkTextColor { get; } = ReferenceText;

        /// <summary> Color: Chart light text. </summary>
        public static Color ChartLightTextColor { get; } = ReferenceWhite;

        /// <summary> Color: Chart widget tick line. </summary>
        public static Color ChartTickLineColor { get; } = new Color(180, 180, 180, 255);

        /// <summary> Color: Chart widget line. </summary>
        public static Color ChartLineColor { get; } = new Color(0, 0, 0, 255);

        /// <summary> Color: Chart widget dark blue. </summary>
        public static Color ChartColorDarkBlue { get; } = new Color(74, 111, 149, 255);

        /// <summary> Color: Chart widget light blue. </summary>
        public static Color ChartColorLightBlue { get; } = new Color(73, 208, 230, 255);

        /// <summary> Color: Chart widget yellow. </summary>
        public static Color ChartColorYellow { get; } = new Color(255, 186, 68, 255);

        /// <summary> Color: Chart widget green. </summary>
        public static Color ChartColorGreen { get; } = new Color(119, 168, 86, 255);

        /// <summary> Color: Chart widget red1. </summary>
        public static Color ChartColorRed1 { get; } = new Color(219, 98, 112, 255);

        /// <summary> Color: Chart widget purple. </summary>
        public static Color ChartColorPurple { get; } = new Color(113, 112, 196, 255);

        /// <summary> Color: Chart widget red2. </summary>
        public static Color ChartColorRed2 { get; } = new Color(224, 102, 102, 255);

        /// <summary> Color: Chart widget gray blue green. </summary>
        public static Color ChartColorGrayBlueGreen { get; } = new Color(118, 165, 175, 255);

        /// <summary> Color: Chart widget color interpolated 1. </summary>
        public static Color ChartColorInterpolated1 { get; } = new Color(18, 93, 168, 255);

        /// <summary> Color: Chart widget color interpolated 2. </summary>
        public static Color ChartColorInterpolated2 { get; } = new Color(58, 133, 209, 255);

        /// <summary> Color: Chart widget color interpolated 3. </summary>
        public static Color ChartColorInterpolated3 { get; } = new Color(67, 180, 214, 255);

        /// <summary> Color: Chart widget color interpolated 4. </summary>
        public static Color ChartColorInterpolated4 { get; } = new Color(38, 166, 66, 255);

        /// <summary> Color: Chart widget color interpolated 5. </summary>
        public static Color ChartColorInterpolated5 { get; } = new Color(114, 197, 132, 255);

        /// <summary> Color: Chart widget color interpolated 6. </summary>
        public static Color ChartColorInterpolated6 { get; } = new Color(255, 196, 52, 255);

        // Dossier colors

        /// <summary> Color: Dossier Button Background. </summary>
        public static Color DossierButtonBackgroundColor { get; } = new Color(59, 127, 196, 255);

        /// <summary> Color: Dossier Button Highlight Background. </summary>
        public static Color DossierButtonHighlightBackgroundColor { get; } = new Color(68, 157, 239, 255);

        /// <summary> Color: Dossier Button Pressed Background. </summary>
        public static Color DossierButtonPressedBackgroundColor { get; } = new Color(59, 136, 209, 255);

        /// <summary> Color: Dossier Button Text *(Labels) When Active, NOT Disabled*. </summary>
        public static Color DossierButtonTextColor { get; } = ReferenceWhite;

        // Opportunitylink colors
        /// <summary> Color: Opportunity Link Caption Background. </summary>
        public static Color OpportunityLinkListByRoleCaptionBackgroundColor { get; } = new Color(220, 220, 220, 255);

        // Opportunity position colors

        /// <summary> Color: Opportunity Position List Group Background. </summary>
        public static Color OpportunityPositionListGroupBackgroundColor { get; } = new Color(220, 220, 220, 255);

        /// <summary> Color: Opportunity Position List Row Background. </summary>
        public static Color OpportunityPositionListItemBackgroundColor { get; } = ReferenceWhite;

        /// <summary> Color: OpportunityPosition level 1 color. </summary>
        public static Color OpportunityPositionLevel1 { get; } = new Color(160, 195, 239, 255);

        /// <summary> Color: OpportunityPosition level 2 color. </summary>
        public static Color OpportunityPositionLevel2 { get; } = new Color(231, 195, 116, 255);

        /// <summary> Color: OpportunityPosition level 3 color. </summary>
        public static Color OpportunityPositionLevel3 { get; } = new Color(191, 213, 150, 255);

        /// <summary> Color: OpportunityPosition level 4 color. </summary>
        public static Color OpportunityPositionLevel4 { get; } = new Color(253, 153, 141, 255);

        /// <summary> Color: OpportunityPosition level 5 color. </summary>
        public static Color OpportunityPositionLevel5 { get; } = new Color(198, 232, 245, 255);

        /// <summary> Color: OpportunityPosition level 6 color. </summary>
        public static Color OpportunityPositionLevel6 { get; } = new Color(253, 227, 164, 255);

        /// <summary> Color: OpportunityPosition level 7 color. </summary>
        public static Color OpportunityPositionLevel7 { get; } = new Color(220, 191, 224, 255);

        /// <summary> Color: Opportunity Position list item caption color. </summary>
        public static Color OpportunityPositionListItemCaptionColor => ReferenceText;

        /// <summary> Color: Opportunity Position list item navigable caption color. </summary>
        public static Color OpportunityPositionListItemNavigableCaptionColor => ReferenceHyperlink;

        /// <summary> Color: Opportunity Position list item grey text color. </summary>
        public static Color OpportunityPositionListItemGreyTextColor => ReferenceTextLight;

        /// <summary> Color: Opportunity Position list item edit text color. </summary>
        public static Color OpportunityPositionListItemEditTextColor => ReferenceText;

        // GroupedValueListWidget colors

        /// <summary> Color: Value box item text color for light text on dark background. </summary>
        public static Color GroupedValuesListValueBoxLightTextColor { get; } = ReferenceWhite;

        /// <summary> Color: Value box item text color for dark text on light background. </summary>
        public static Color GroupedValuesListValueBoxDarkTextColor { get; } = ReferenceText;

        /// <summary> Color: Value box item default color used if color is not defined by process. </summary>
        public static Color GroupedValuesListDefaultValueColor { get; } = new Color(89, 159, 219, 255);

        // RadialMenu colors.

        /// <summary> Color: RadialMenu default. </summary>
        public static Color RadialMenuDefault { get; } = new Color(85, 85, 85, 255);

        /// <summary> Color: RadialMenu disabled. </summary>
        public static Color RadialMenuDisabled { get; } = new Color(163, 163, 163, 255);

        /// <summary> Color: RadialMenu standard color 1. </summary>
        public static Color RadialMenuStandardColor1 { get; } = new Color(212, 28, 0, 255);

        /// <summary> Color: RadialMenu standard color 2. </summary>
        public static Color RadialMenuStandardColor2 { get; } = new Color(218, 62, 38, 255);

        /// <summary> Color: RadialMenu standard color 3. </summary>
        public static Color RadialMenuStandardColor3 { get; } = new Color(225, 96, 76, 255);

        /// <summary> Color: RadialMenu standard color 4. </summary>
        public static Color RadialMenuStandardColor4 { get; } = new Color(231, 130, 115, 255);

        /// <summary> Color: RadialMenu standard color 5. </summary>
        public static Color RadialMenuStandardColor5 { get; } = new Color(238, 164, 153, 255);

        /// <summary> Color: RadialMenu communication color 1. </summary>
        public static Color RadialMenuCommunicationColor1 { get; } = new Color(234, 195, 36, 255);

        /// <summary> Color: RadialMenu communication color 2. </summary>
        public static Color RadialMenuCommunicationColor2 { get; } = new Color(237, 204, 69, 255);

        /// <summary> Color: RadialMenu communication color 3. </summary>
        public static Color RadialMenuCommunicationColor3 { get; } = new Color(240, 213, 101, 255);

        /// <summary> Color: RadialMenu communication color 4. </summary>
        public static Color RadialMenuCommunicationColor4 { get; } = new Color(243, 222, 135, 255);

        /// <summary> Color: RadialMenu communication color 5. </summary>
        public static Color RadialMenuCommunicationColor5 { get; } = new Color(247, 231, 167, 255);

        /// <summary> Color: RadialMenu creation color 1. </summary>
        public static Color RadialMenuCreationColor1 { get; } = new Color(79, 150, 94, 255);

        /// <summary> Color: RadialMenu creation color 2. </summary>
        public static Color RadialMenuCreationColor2 { get; } = new Color(105, 166, 118, 255);

        /// <summary> Color: RadialMenu creation color 3. </summary>
        public static Color RadialMenuCreationColor3 { get; } = new Color(131, 181, 142, 255);

        /// <summary> Color: RadialMenu creation color 4. </summary>
        public static Color RadialMenuCreationColor4 { get; } = new Color(158, 197, 167, 255);

        /// <summary> Color: RadialMenu creation color 5. </summary>
        public static Color RadialMenuCreationColor5 { get; } = new Color(185, 213, 191, 255);

        /// <summary> Color: RadialMenu information color 1. </summary>
        public static Color RadialMenuInformationColor1 { get; } = new Color(19, 103, 186, 255);

        /// <summary> Color: RadialMenu information color 2. </summary>
        public static Color RadialMenuInformationColor2 { get; } = new Color(55, 126, 196, 255);

        /// <summary> Color: RadialMenu information color 3. </summary>
        public static Color RadialMenuInformationColor3 { get; } = new Color(90, 148, 207, 255);

        /// <summary> Color: RadialMenu information color 4. </summary>
        public static Color RadialMenuInformationColor4 { get; } = new Color(126, 172, 217, 255);

        /// <summary> Color: RadialMenu information color 5. </summary>
        public static Color RadialMenuInformationColor5 { get; } = new Color(161, 194, 227, 255);

        // Permissions colors.

        /// <summary> Color: Permissions Delete button text color. </summary>
        public static Color PermissionsDeleteButtonTextColor { get; } = ReferenceWhite;

        /// <summary> Color: Permissions Delete button background color. </summary>
        public static Color PermissionsDeleteButtonBackgroundColor { get; } = ReferenceZaldetorRed;

        /// <summary> Color: Permission action items tint color. </summary>
        public static Color PermissionActionItemIconEnabledTintColor { get; } = new Color(20, 103, 186, 255);

        // FreeBusyState colors

        /// <summary> Color: Free busy state free color. </summary>
        public static Color FreeBusyStateFree { get; } = new Color(89, 165, 49, 255);

        /// <summary> Color: Free busy state busy color. </summary>
        public static Color FreeBusyStateBusy { get; } = new Color(204, 0, 0, 255);

        /// <summary> Color: Participant separator color. </summary>
        public static Color ParticipantSeparatorColor { get; } = ReferenceLightGray;

        // External permission colors.

        /// <summary> Color: External permission email item background. </summary>
        public static Color ExternalPermissionListSectionEmailItemBackground { get; } = new Color(211, 230, 250, 255);

        /// <summary> Color: External permission email item text. </summary>
        public static Color ExternalPermissionListSectionEmailItemText => ReferenceText;

        /// <summary> Color: External permission internal item background. </summary>
        public static Color ExternalPermissionListSectionInternalItemBackground { get; } = new Color(243, 243, 243, 255);

        /// <summary> Color: External permission internal item text. </summary>
        public static Color ExternalPermissionListSectionInternalItemText => ReferenceText;

        /// <summary> Color: External permission section background. </summary>
        public static Color ExternalPermissionListSectionBackground => BlockContentStyleBackground;

        // Message block colors.

        /// <summary> Color: Message block info background color. </summary>
        public static Color MessageBlockInfoBackgroundColor { get; } = new Color(225, 235, 246, 255);

        /// <summary> Color: Message block warn background color. </summary>
        public static Color MessageBlockWarnBackgroundColor { get; } = new Color(255, 250, 235, 255);

        /// <summary> Color: Message block error background color. </summary>
        public static Color MessageBlockErrorBackgroundColor { get; } = new Color(255, 226, 229, 255);

        /// <summary> Color: Message block text color. </summary>
        public static Color MessageBlockTextColor => ReferenceText;

        // Tags colors

        /// <summary> Color: Tags background. </summary>
        public static Color TagsBackground => BlockContentStyleBackground;

        /// <summary> Color: Tag icon background. </summary>
        public static Color TagIconBackground => ReferenceWhite;

        /// <summary> Color: Tag background for attached tags. </summary>
        public static Color TagAttachedBackground { get; } = new Color(211, 230, 250, 255);

        /// <summary> Color: Tag background for non-user tags. </summary>
        public static Color TagAiaBackground { get; } = new Color(232, 242, 206, 255);

        /// <summary> Color: Tag border for non-user tags. </summary>
        public static Color TagAiaBorder { get; } = new Color(138, 189, 12, 255);

        /// <summary> Color: Tag background for user tags. </summary>
        public static Color TagUserBackground { get; } = new Color(251, 235, 212, 255);

        /// <summary> Color: Tag border for user tags. </summary>
        public static Color TagUserBorder { get; } = new Color(237, 156, 38, 255);

        /// <summary> Color: Tag background for third-party tags. </summary>
        public static Color TagThirdPartyBackground { get; } = new Color(204, 232, 240, 255);

        /// <summary> Color: Tag border for third-party tags. </summary>
        public static Color TagThirdPartyBorder { get; } = new Color(0, 138, 178, 255);

        /// <summary> Color: Tag border for Dorvivio (non-user) tags, the same as TagAiaBorder. </summary>
        public static Color TagDorvivioBorder => TagAiaBorder;

        /// <summary> Color: Overlay over tag that is currently hovered. </summary>
        public static Color TagHoverOverlay { get; } = new Color(0, 0, 0, 15);

        /// <summary> Color: Color for tag text with dark background. </summary>
        public static Color TagDarkTextColor { get; } = new Color(51, 51, 51, 255);

        /// <summary> Color: Color for tag text with light background and tags that are part of additional tags. </summary>
        public static Color TagLightTextColor => ReferenceWhite;

        /// <summary> Color: Tag "NEW" label text color. </summary>
        public static Color TagNewLabelColor => ReferenceTextLight;

        /// <summary> Color: Tag details description text color. </summary>
        public static Color TagDetailsDescriptionColor => ReferenceText;

        /// <summary> Color: Tag details category text color. </summary>
        public static Color TagDetailsCategoryColor => ReferenceTextLight;

        /// <summary> Color: Tag details video URL text color. </summary>
        public static Color TagDetailsLinkColor => ReferenceHyperlink;

        // MapWithContactList colors
        public static Color MapWithContactListResetSelectionButtonTextColor => ReferenceHyperlink;

        /// <summary>
        /// This is expression-bodied over the ReferenceText alias, so it always tracks
        /// ReferenceDarkGray.
        /// </summary>
        public static Color MapWithContactListTotalNumberOfContactsTextColor => ReferenceText;

        /// <summary> Web app Default Background color. </summary>
        public static Color WebAppDefaultBackground { get; } = FormBackground;

        // Metric widget colors

        /// <summary> Metric widget default background color. </summary>
        public static Color MetricDefaultBackgroundColor => ReferenceWhite;

        // Picasso colors
        public static Color PicassoSearchBackgroundSingleColumn { get; } = FormBackground;

        /// <summary>
        /// This is captured from FormRecordBackground, which is declared earlier in the class, so
        /// it is already set when this runs. The single-column variant above it uses FormBackground
        /// instead.
        /// </summary>
        public static Color PicassoSearchBackgroundMultipleColumns { get; } = FormRecordBackground;

        // Part colors
        /// <summary> Color for item in part selector control. </summary>
        public static Color PartSelectorItemTextColor => ReferenceHyperlink;

        // Mandatory parent colors
        public static Color MandatoryParentBackground { get; } = new Color(255, 195, 195, 255);

        // Document colors
        public static Color DocumentActionButtonDisabledColor { get; } = new Color(153, 153, 153, 255);

        /// <summary>
        /// This is spelled out with the same components as ReferenceTextLarge but does not follow
        /// changes to that entry.
        /// </summary>
        public static Color DocumentCurrentOwnerTextColor { get; } = new Color(85, 85, 85, 255);

        // Product catalog colors
        public static Color ProductCatalogTitleTextColor { get; } = new Color(85, 85, 85, 255);

        /// <summary>
        /// The number and description colours share components but are independent values.
        /// </summary>
        public static Color ProductCatalogNumberTextColor { get; } = new Color(112, 112, 112, 255);

        /// <summary>
        /// This has the same components as ProductCatalogNumberTextColor but is set separately.
        /// </summary>
        public static Color ProductCatalogDescriptionTextColor { get; } = new Color(112, 112, 112, 255);

        /// <summary>
        /// This has the same components as ReferenceTextLarge but does not follow changes to it.
        /// </summary>
        public static Color ProductCatalogPlusMinusButtonTextColor { get; } = new Color(85, 85, 85, 255);

        /// <summary>
        /// This has the same components as TabBackground but is set separately.
        /// </summary>
        public static Color ProductCatalogPlusMinusButtonBackgroundColor { get; } = new Color(238, 238, 238, 255);

        /// <summary>
        /// This has the same components as ReferenceLightGray but does not follow changes to it.
        /// </summary>
        public static Color ProductCatalogPlusMinusButtonPressedBackgroundColor { get; } = new Color(204, 204, 204, 255);

        /// <summary>
        /// This is an independent shade with the same components as the other product catalog text
        /// colours.
        /// </summary>
        public static Color ProductCatalogQuantityEditorTextColor { get; } = new Color(85, 85, 85, 255);

        /// <summary>
        /// This copies ReferenceWhite once at initialization.
        /// </summary>
        public static Color ProductCatalogQuantityEditorBackgroundColor { get; } = ReferenceWhite;

        /// <summary>
        /// This is an independent shade with the same components as the title text colour.
        /// </summary>
        public static Color ProductCatalogUnitTextColor { get; } = new Color(85, 85, 85, 255);

        /// <summary>
        /// This has the same components as FlyoutBorderColor but is set separately.
        /// </summary>
        public static Color ProductCatalogControlsBorderColor { get; } = new Color(153, 153, 153, 255);
        
        /// <summary>
        /// The original price colour has the same components as the pressed-link colours. The
        /// discounted price colour below uses the brand-red components.
        /// </summary>
        public static Color ProductCatalogOriginalPriceTextColor { get; } = new Color(153, 153, 153, 255);
        
        /// <summary>
        /// This has the same components as ReferenceZaldetorRed but is spelled out, so it does not
        /// follow changes to the brand red.
        /// </summary>
        public static Color ProductCatalogDiscountedPriceTextColor { get; } = new Color(226, 0, 26, 255);
        
        /// <summary>
        /// This has the same components as the discounted price colour and is also independent of
        /// ReferenceZaldetorRed.
        /// </summary>
        public static Color ProductCatalogDiscountPercentTextColor { get; } = new Color(226, 0, 26, 255);

        /// <summary>
        /// This copies ReferenceAccentBlue once at initialization.
        /// </summary>
        public static Color ProductCatalogMoreLessButtonTextColor { get; } = ReferenceAccentBlue;

        /// <summary>
        /// This copies ReferenceWhite once at initialization.
        /// </summary>
        public static Color ProductCatalogAddButtonTextColor { get; } = ReferenceWhite;

        /// <summary>
        /// This has the same components as DossierButtonBackgroundColor but is set separately.
        /// </summary>
        public static Color ProductCatalogAddButtonBackgroundColor { get; } = new Color(59, 127, 196, 255);

        /// <summary>
        /// This has the same components as DossierButtonPressedBackgroundColor but is set
        /// separately.
        /// </summary>
        public static Color ProductCatalogAddButtonPressedBackgroundColor { get; } = new Color(59, 136, 209, 255);

        /// <summary>
        /// This copies ReferenceLightGray once at initialization.
        /// </summary>
        public static Color ProductCatalogAddButtonDisabledBackgroundColor { get; } = ReferenceLightGray;

        // Progress widget colors

        public static Color ProgressWidgetDefaultActiveArcColor { get; } = new Color(91, 148, 207, 255);

        /// <summary>
        /// The inactive arc is a fixed light shade shown behind the active arc colour.
        /// </summary>
        public static Color ProgressWidgetInactiveArcColor { get; } = new Color(234, 234, 234, 255);

        /// <summary>
        /// This has the same components as ReferenceTextLight but does not follow changes to it.
        /// </summary>
        public static Color ProgressWidgetEmptyMessageColor { get; } = new Color(118, 118, 118, 255);

        /// <summary>
        /// This has the same components as FieldWidgetDisabledText but is set separately.
        /// </summary>
        public static Color ProgressWidgetValueColor { get; } = new Color(187, 187, 187, 255);

        /// <summary>
        /// This copies ReferenceWhite once at initialization.
        /// </summary>
        public static Color ProgressWidgetBackgroundColor { get; } = ReferenceWhite;

        // Part selector colors
        public static Color PartSelectorBackgroundColor { get; } = ReferenceWhite;

        /// <summary>
        /// This copies ReferenceAccentBlue once at initialization.
        /// </summary>
        public static Color PartSelectorItemIndicatorColor { get; } = ReferenceAccentBlue;

        // Error indicator colors

        public static Color ErrorIndicatorColor { get; } = new Color(204, 0, 23, 255);

        /// <summary>
        /// This has the same components as ReferenceTextLarge, not a warning hue, and it is set
        /// independently.
        /// </summary>
        public static Color WarningIndicatorColor { get; } = new Color(85, 85, 85, 255);

        // Introduction view colors

        public static Color IntroductionHeaderColor => ReferenceZaldetorRed;

        /// <summary>
        /// This is expression-bodied. It reads ReferenceTransparent on every access.
        /// </summary>
        public static Color IntroductionPrimaryButtonBackgroundColor => ReferenceTransparent;
        
        /// <summary>
        /// The primary button text uses the brand red on a transparent background.
        /// </summary>
        public static Color IntroductionPrimaryButtonTextColor => ReferenceZaldetorRed;

        /// <summary>
        /// The secondary button background is also transparent and is read on every access.
        /// </summary>
        public static Color IntroductionSecondaryButtonBackgroundColor => ReferenceTransparent;

        /// <summary>
        /// This is expression-bodied, so a new Color is built on each read.
        /// </summary>
        public static Color IntroductionSecondaryButtonTextColor => new Color(102, 102, 102, 255);

        /// <summary>
        /// This is expression-bodied, so a new Color is built on each read. It has the same
        /// components as FlyoutBorderColor.
        /// </summary>
        public static Color IntroductionButtonSeparatorColor => new Color(153, 153, 153, 255);

        /// <summary>
        /// This is captured once at initialization, unlike the neighbouring introduction entries.
        /// </summary>
        public static Color IntroductionButtonHighlightColor { get; } = new Color(238, 238, 238, 255);

        /// <summary>
        /// This reads ReferenceHyperlink, which resolves to ReferenceAccentBlue, on every access.
        /// </summary>
        public static Color IntroductionGetToKnowLinkLinkTextColor => ReferenceHyperlink;

        /// <summary>
        /// This is built once at initialization from ReferenceHyperlink with 128 as the second
        /// argument. Later reads return that stored value and do not rebuild it.
        /// </summary>
        public static Color IntroductionGetToKnowLinkLinkTappedTextColor { get; } = new Color(ReferenceHyperlink, 128);

        // Record Summary colors

        public static Color RecordSummaryCaptionColor => ReferenceTextLarge;

        /// <summary>
        /// This is expression-bodied over ReferenceTextLight.
        /// </summary>
        public static Color RecordSummaryDescriptionColor => ReferenceTextLight;

        /// <summary>
        /// This has the same components as TabBackground but is set separately.
        /// </summary>
        public static Color RecordSummaryProgressBackgroundColor { get; } = new Color(238, 238, 238, 255);

        /// <summary> Color: Progress bar and its value text in the record summary. </summary>
        public static Color RecordSummaryProgressColor => ReferenceAccentBlue;
        public static Color RecordSummaryProgressValueColor => ReferenceText;

        /// <summary> Color: Participant availability indicators. </summary>
        public static Color ParticipantAvailabilityAvailable => SliderFieldRangeGreen;
        public static Color ParticipantAvailabilityBusy => SliderFieldRangeRed;

        /// <summary>
        /// This copies ReferenceWhite once at initialization.
        /// </summary>
        public static Color RecordSummaryBackgroundColor { get; } = ReferenceWhite;

        public static Color RecordSummaryBadgeDarkTextColor = new Color(51, 51, 51, 255);

        /// <summary>
        /// This copies ReferenceWhite once at initialization. It is the light counterpart of
        /// RecordSummaryBadgeDarkTextColor.
        /// </summary>
        public static Color RecordSummaryBadgeLightTextColor { get; } = ReferenceWhite;

        // Entry View colors

        public static Color EntryPageCommentBackground => new Color(216, 233, 251, 255);

        /// <summary>
        /// This is expression-bodied over the ReferenceText alias.
        /// </summary>
        public static Color EntryPageTextColor => ReferenceText;

        // Control Checkbox colors

        public static Color ControlCheckboxCaptionColor { get; } = new Color(85, 85, 85, 255);

        // Control Button colors

        public static Color ControlButtonBackgroundColor { get; } = ReferenceWhite;

        /// <summary>
        /// This copies ReferenceAccentBlue once at initialization.
        /// </summary>
        public static Color ControlButtonColor { get; } = ReferenceAccentBlue;

        /// <summary>
        /// This copies FieldWidgetDisabledText, which is declared earlier, so its value is already
        /// set at this point.
        /// </summary>
        public static Color ControlButtonDisabledColor { get; } = FieldWidgetDisabledText;

        // Control Dropdown Colors

        public static Color ControlDropdownCaptionColor => ReferenceTextLight;

        /// <summary>
        /// This is expression-bodied over the ReferenceText alias.
        /// </summary>
        public static Color ControlDropdownValueColor => ReferenceText;

        // Toolbar Control colors

        public static Color ToolbarControlItemHoverColor { get; } = new Color(211, 230, 250, 255);

        /// <summary>
        /// The hover, pressed and active shades below share components with the app control and
        /// login button states. All of them are set independently.
        /// </summary>
        public static Color ToolbarControlItemPressedColor { get; } = new Color(155, 198, 242, 255);

        /// <summary>
        /// This is the active shade in the toolbar state set.
        /// </summary>
        public static Color ToolbarControlItemActiveColor { get; } = new Color(185, 215, 245, 255);

        /// <summary>
        /// This has the same components as FieldWidgetDropdownBorder and SplitViewBorderColor.
        /// </summary>
        public static Color ToolbarControlBorderColor { get; } = new Color(217, 217, 217, 255);

        // Signature Pad colors

        public static Color SignaturePadBackgroundColor { get; } = BlockContentStyleBackground;

        /// <summary>
        /// This reads the shared ReferenceInputLine on each access.
        /// </summary>
        public static Color SignaturePadInputLineColor => ReferenceInputLine;

        /// <summary>
        /// The stroke colour is spelled out as its own value and is not taken from
        /// ReferenceDarkGray.
        /// </summary>
        public static Color SignaturePadStrokeColor { get; } = new Color(0, 0, 0, 255);

        // Tab Selector Control colors

        public static Color TabSelectorControlTabTitleColor { get; } = ReferenceText;
        
        /// <summary>
        /// Together with the next entry, only the selected tab gets a white background. Unselected
        /// tabs are transparent.
        /// </summary>
        public static Color TabSelectorControlSelectedTabBackground { get; } = ReferenceWhite;

        /// <summary>
        /// This copies ReferenceTransparent once at initialization.
        /// </summary>
        public static Color TabSelectorControlUnselectedTabBackground { get; } = ReferenceTransparent;

        // Split View colors

        public static Color SplitViewBorderColor { get; } = new Color(217, 217, 217, 255);

        // App Control colors

        public static Color AppControlPageBackgroundColor { get; } = ReferenceWhite;

        /// <summary>
        /// This is expression-bodied over the ReferenceText alias.
        /// </summary>
        public static Color AppControlButtonTextColor => ReferenceText;

        /// <summary>
        /// AppControlLightButtonBorderColor copies this value further down, so it must stay
        /// declared above that line.
        /// </summary>
        public static Color AppControlButtonBackgroundColor { get; } = new Color(241, 241, 241, 255);

        /// <summary>
        /// This has the same components as ToolbarControlItemHoverColor and
        /// LoginButtonHoverBackgroundColor.
        /// </summary>
        public static Color AppControlButtonHoverColor { get; } = new Color(211, 230, 250, 255);

        /// <summary>
        /// This has the same components as ToolbarControlItemPressedColor and
        /// LoginButtonPressedBackgroundColor.
        /// </summary>
        public static Color AppControlButtonPressedColor { get; } = new Color(155, 198, 242, 255);

        /// <summary>
        /// This copies ReferenceWhite once at initialization.
        /// </summary>
        public static Color AppControlLightButtonBackgroundColor { get; } = ReferenceWhite;

        /// <summary>
        /// This is captured from AppControlButtonBackgroundColor, which is declared two entries
        /// above, so the light button border equals the default button fill.
        /// </summary>
        public static Color AppControlLightButtonBorderColor { get; } = AppControlButtonBackgroundColor;

        /// <summary>
        /// This reads ReferenceHyperlink on every access.
        /// </summary>
        public static Color AppControlLinkTextColor => ReferenceHyperlink;

        /// <summary>
        /// On hover, links switch to the body text colour.
        /// </summary>
        public static Color AppControlLinkHoverTextColor => ReferenceText;

        /// <summary>
        /// This has the same components as the other pressed-link colours but is set separately.
        /// </summary>
        public static Color AppControlLinkPressedTextColor { get; } = new Color(153, 153, 153, 255);

        /// <summary>
        /// This is expression-bodied over the ReferenceText alias.
        /// </summary>
        public static Color AppControlTextColor => ReferenceText;

        /// <summary>
        /// This reads the shared ReferenceInputLine on each access.
        /// </summary>
        public static Color AppControlInputLineColor => ReferenceInputLine;

        /// <summary>
        /// The focused input line reads ReferenceHyperlink on every access.
        /// </summary>
        public static Color AppControlInputLineFocusedColor => ReferenceHyperlink;

        /// <summary>
        /// This is expression-bodied over ErrorIndicatorColor, which is declared earlier, so it
        /// tracks that value on every read.
        /// </summary>
        public static Color AppControlInputErrorColor => ErrorIndicatorColor;

        /// <summary>
        /// This has the same components as the product catalog number and description colours.
        /// </summary>
        public static Color AppControlPinInputCircleColor { get; } = new Color(112, 112, 112, 255);

        /// <summary>
        /// This is captured once from ErrorIndicatorColor, which is already initialized because it
        /// is declared above.
        /// </summary>
        public static Color AppControlPinInputErrorCircleColor { get; } = ErrorIndicatorColor;

        // Business card colors

        public static Color BusinessCardMergeFormHighlightColor { get; } = ReferenceAccentBlue;

        // Sync summary colors

        public static Color SyncSummaryNameTextColor { get; } = BlockCaptionTextColor;

        /// <summary>
        /// This is an independent shade, unlike the name colour above, which copies
        /// BlockCaptionTextColor.
        /// </summary>
        public static Color SyncSummaryStatusTextColor { get; } = new Color(125, 125, 125, 255);

        // Login colors

        public static Color LoginBackgroundColor { get; } = ReferenceWhite;

        /// <summary>
        /// This is a fixed shade that is not derived from any reference entry.
        /// </summary>
        public static Color LoginTitleTextColor { get; } = new Color(100, 100, 100, 255);

        /// <summary>
        /// This is expression-bodied over the ReferenceText alias.
        /// </summary>
        public static Color LoginTextColor => ReferenceText;

        /// <summary>
        /// This reads ReferenceHyperlink on every access.
        /// </summary>
        public static Color LoginLinkTextColor => ReferenceHyperlink;

        /// <summary>
        /// On hover, links switch to the body text colour, matching the app control links.
        /// </summary>
        public static Color LoginLinkHoverTextColor => ReferenceText;

        /// <summary>
        /// This has the same components as AppControlLinkPressedTextColor but is set separately.
        /// </summary>
        public static Color LoginLinkPressedTextColor { get; } = new Color(153, 153, 153, 255);

        /// <summary>
        /// LoginButtonLightBorderColor copies this value below, so it must remain declared first.
        /// </summary>
        public static Color LoginButtonDefaultBackgroundColor { get; } = new Color(241, 241, 241, 255);

        /// <summary>
        /// This has the same components as AppControlButtonHoverColor.
        /// </summary>
        public static Color LoginButtonHoverBackgroundColor { get; } = new Color(211, 230, 250, 255);

        /// <summary>
        /// This has the same components as AppControlButtonPressedColor.
        /// </summary>
        public static Color LoginButtonPressedBackgroundColor { get; } = new Color(155, 198, 242, 255);

        /// <summary>
        /// This copies ReferenceWhite once at initialization.
        /// </summary>
        public static Color LoginButtonLightBackgroundColor { get; } = ReferenceWhite;

        /// <summary>
        /// This is captured from LoginButtonDefaultBackgroundColor, which is declared above, so the
        /// light button border equals the default button fill.
        /// </summary>
        public static Color LoginButtonLightBorderColor { get; } = LoginButtonDefaultBackgroundColor;

        /// <summary>
        /// This is expression-bodied over the ReferenceText alias.
        /// </summary>
        public static Color LoginButtonTextColor => ReferenceText;

        /// <summary>
        /// This is expression-bodied over the ReferenceText alias.
        /// </summary>
        public static Color LoginInputTextColor => ReferenceText;

        /// <summary>
        /// This reads the shared ReferenceInputLine on each access.
        /// </summary>
        public static Color LoginInputLineColor => ReferenceInputLine;

        /// <summary>
        /// The focused input line reads ReferenceHyperlink on every access.
        /// </summary>
        public static Color LoginInputLineFocusedColor => ReferenceHyperlink;

        /// <summary>
        /// The placeholder reads ReferenceTextLight on every access.
        /// </summary>
        public static Color LoginInputPlaceholderColor => ReferenceTextLight;

        // CrossStyledEntryControl colors

        public static Color CrossStyledDefaultTextColor => ReferenceText;

        /// <summary>
        /// This reads ReferenceHyperlink on every access.
        /// </summary>
        public static Color CrossStyledLinkTextColor => ReferenceHyperlink;
    }
}
