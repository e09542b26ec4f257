/*
 * Maps in-app ids to colors and supplies a theme's header color. The cockpit id gets one of two
 * colors by the duo-tone flag, ids in the fixed table get their listed color, and all others get a
 * default color. ApplyServerTheme sets the flag and the header override that these lookups and
 * HeaderColor read.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.Base.Theming
{
    public abstract class ThemeBase: ITheme
    {
        /// <summary>
        /// Uses the default comparer, so lookups here are case-sensitive, unlike the cockpit check;
        /// several ids share one color.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, Color> DefaultInAppColors =
            new Dictionary<string, Color>
            {
                { "smartdesign.appselection", Colors.InAppSelector }
                , { "smartdesign.address", Colors.InAppContacts }
                , { "smartdesign.address.customer", Colors.InAppContacts }
                , { "smartdesign.address.employee", Colors.InAppContacts }
                , { "smartdesign.address.supplier", Colors.InAppContacts }
                , { "smartdesign.appointment", Colors.InAppCalendar }
                , { "smartdesign.calendar", Colors.InAppCalendar }
                , { "smartdesign.document", Colors.InAppDocuments }
                , { "smartdesign.smartsearch", Colors.InAppSmartSearch }
                , { "smartdesign.todo", Colors.InAppTodo }
                , { "smartdesign.task", Colors.InAppTask }
                , { "smartdesign.report", Colors.InAppReports }
                , { "smartdesign.phonecall", Colors.InAppPhoneCall }
                , { "smartdesign.project", Colors.InAppProject }
                , { "smartdesign.opportunity", Colors.InAppOpportunity }
                , { "smartdesign.receipts", Colors.InAppReceipt }
                , { "smartdesign.ebid", Colors.InAppEbid }
                , { "smartdesign.email", Colors.InAppEmail }
                , { "smartdesign.questionaire", Colors.InAppSurvey }
                , { "dorvalin.holiday", Colors.InAppCalendar }
                , { "dorvalin.maps", Colors.InAppMaps }
                , { "dorvalin.settings", Colors.InAppSettings }
                , { "dorvalin.smartsearch", Colors.InAppSmartSearch }
            };

        private const string DORVALIN_COCKPIT = "smartdesign.cockpit.mobile";

        private Color? _customizationHeaderColor;
        private bool _duoToneTheme;

        protected abstract Color DefaultHeaderColor { get; }
        /// <summary>
        /// The server override wins whenever it is set; a null override falls back to the
        /// subclass's color.
        /// </summary>
        public Color HeaderColor => _customizationHeaderColor ?? DefaultHeaderColor;

        public virtual Color GetInAppColor(string inAppId)
        {
            // Checked before the table and ignoring case, since its color depends on the duo-tone
            // flag rather than a fixed entry.
            if (DORVALIN_COCKPIT.Equals(inAppId, StringComparison.OrdinalIgnoreCase))
            {
                return _duoToneTheme ? Colors.InAppCockpitDuoTone : Colors.InAppCockpit;
            }

            // inAppId must not be null here, because the dictionary lookup rejects null keys.
            if (DefaultInAppColors.TryGetValue(inAppId, out var color))
            {
                return color;
            }

            return Colors.InAppDefault;
        }

        internal void ApplyServerTheme(bool duoToneTheme, Color? customizationHeaderColor)
        {
            // Both values are replaced on every call; passing null for the color restores the
            // subclass default header.
            _duoToneTheme = duoToneTheme;
            _customizationHeaderColor = customizationHeaderColor;
        }
    }
}
