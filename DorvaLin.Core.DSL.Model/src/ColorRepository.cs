/*
 * Maps app id strings to display colours through one static lookup table, and falls back to a
 * default colour for any id the table does not contain. The table is built once, when the class is
 * first used, and is only read after that.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.Model
{
    /// <summary>
    /// Class to retrieve colors for a given App.
    /// </summary>
    public class ColorRepository
    {
        /// <summary>
        /// Keys are app ids, matched exactly and case-sensitively. Several ids share one colour:
        /// all address subtypes use InAppContacts, and "dorvalin.holiday" uses InAppCalendar.
        /// </summary>
        private static readonly IDictionary<string, Color> ColorDictionary = new Dictionary<string, Color>
        {
            {
                "smartdesign.appselection", Colors.InAppSelector
            },
            {
                "smartdesign.address", Colors.InAppContacts
            },
            {
                "smartdesign.address.customer", Colors.InAppContacts
            },
            {
                "smartdesign.address.employee", Colors.InAppContacts
            },
            {
                "smartdesign.address.supplier", Colors.InAppContacts
            },
            {
                "smartdesign.appointment", Colors.InAppCalendar
            },
            {
                "smartdesign.calendar", Colors.InAppCalendar
            },
            {
                "smartdesign.document", Colors.InAppDocuments
            },
            {
                "smartdesign.smartsearch", Colors.InAppSmartSearch
            },
            {
                "smartdesign.todo", Colors.InAppTodo
            },
            {
                "smartdesign.task", Colors.InAppTask
            },
            {
                "smartdesign.report", Colors.InAppReports
            },
            {
                "smartdesign.phonecall", Colors.InAppPhoneCall
            },
            {
                "smartdesign.project", Colors.InAppProject
            },
            {
                "smartdesign.opportunity", Colors.InAppOpportunity
            },
            {
                "smartdesign.receipts", Colors.InAppReceipt
            },
            {
                "smartdesign.ebid", Colors.InAppEbid
            },
            {
                "smartdesign.email", Colors.InAppEmail
            },
            {
                "smartdesign.questionaire", Colors.InAppSurvey
            },
            {
                "dorvalin.cockpit", Colors.InAppCockpit
            },
            {
                "dorvalin.holiday", Colors.InAppCalendar
            },
            {
                "dorvalin.maps", Colors.InAppMaps
            },
            {
                "dorvalin.settings", Colors.InAppSettings
            },
            {
                "dorvalin.smartsearch", Colors.InAppSmartSearch
            },
        };

        /// <summary>
        /// Looks the id up exactly as given. "smartdesign.address.customer" returns InAppContacts,
        /// while "SmartDesign.Address" or an unknown id such as "dorvalin.other" returns
        /// InAppDefault. For a null id, ContainsKey throws ArgumentNullException, as Dictionary
        /// does for any null key.
        /// </summary>
        public static Color GetColorForApp(string id)
        {
            // The check comes first so the indexer below is only reached for keys that exist; the
            // indexer alone would throw KeyNotFoundException for an unknown id.
            if (!ColorDictionary.ContainsKey(id))
            {
                return Colors.InAppDefault;
            }

            return ColorDictionary[id];
        }
    }
}
