/*
 * Converts between a TimeSpan whose Days count person-days of 8 hours and a double of 24-hour days
 * that holds the same total number of hours.
 */
namespace DorvaLin.Core.Framework.Data.Formatting.Duration {
    public class PersonDaysDurationConverter {
        /*
         * 1 man day = 8 hours
         */
        // ReSharper disable once InconsistentNaming
        private const int HOURS_PER_MD = 8;

        public static double ConvertTimeSpanToDuration(System.TimeSpan value) {
            // Example: 2 days 3 hours becomes 2×8+3 = 19 hours, which is returned as 19/24 ≈ 0.79
            // days.
            int md = value.Days;
            int hours = md * HOURS_PER_MD;
            var offset = new System.TimeSpan(-md, hours, 0, 0);

            return value.Add((offset)).TotalDays;
        }

        public static System.TimeSpan ConvertDurationIntoTimeSpan(double duration) {
            // Reverses the above: 19/24 days is 19 hours, which gives 2 person-days and 3 hours;
            // parts below a second are dropped.
            double totalHours = System.TimeSpan.FromDays(duration).TotalHours;
            double days = System.Math.Floor(totalHours/HOURS_PER_MD);
            var restValue = System.TimeSpan.FromHours(totalHours%HOURS_PER_MD);

            var converted = new System.TimeSpan((int)days, restValue.Hours, restValue.Minutes, restValue.Seconds);

            return converted;
        }
    }
}
