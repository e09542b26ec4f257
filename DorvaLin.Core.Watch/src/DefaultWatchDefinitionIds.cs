/*
 * Holds fixed string identifiers for default watch apps and one intent, grouped in nested static
 * classes.
 */
namespace DorvaLin.Core.Watch
{
    public static class DefaultWatchDefinitionIds
    {
        public static class Apps
        {
            /// <summary>
            /// Expression-bodied getters return the same literal on each read, but unlike const
            /// fields they cannot serve as switch case labels.
            /// </summary>
            public static string StartAppId => "smartdesign.appselection";

            public static string ImportantAppointments => "smartdesign.picasso.appointment.watch";

            public static string InterestingContacts => "smartdesign.picasso.address.watch";

            public static string Calendar => "smartdesign.calendar.watch";
        }

        public static class Intents
        {
            public static string OpenRecordIntent => "smartdesign.base.watch.OpenWatchRecord";
        }
    }
}
