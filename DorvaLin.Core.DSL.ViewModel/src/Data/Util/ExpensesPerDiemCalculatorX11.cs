/*
 * Computes a gross and a net per-diem allowance for a trip from its start and end times, its meal
 * flags and counts, and amounts looked up by year and country. Calculate splits the trip into an
 * arrival day, full middle days and a departure day. Each part is priced through
 * GetAmountForPeriod and the inherited Settings tables, and each part has its own meal cutbacks
 * subtracted. A trip over two calendar days with no overnight stay, where neither day qualifies on
 * its own, is instead priced by HandleMidnightRegulation as one period.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    internal class ExpensesPerDiemCalculatorX11 : ExpensesPerDiemCalculator
    {
        public ExpensesPerDiemCalculatorX11(IExpensesPerDiemSettings settings) : base(settings)
        {
        }

        public override Result Calculate(
            DateTime start,
            DateTime end,
            int countBreakfast,
            int countLunch,
            int countDinner,
            bool breakfastArrival,
            bool breakfastDeparture,
            bool lunchArrival,
            bool lunchDeparture,
            bool dinnerArrival,
            bool dinnerDeparture,
            bool stayOvernight,
            int year,
            string country)
        {
            decimal arrival = 0;
            decimal overnight = 0;
            decimal departure = 0;

            // Arrival and departure cutbacks are the deductions for the single meals flagged on
            // those days. They are computed up front because the midnight branch needs them too.
            var arrivalCutbacks = GetCutBacksForDay(breakfastArrival, lunchArrival, dinnerArrival, year, country);
            decimal middleCutbacks = 0;
            var departureCutbacks = GetCutBacksForDay(breakfastDeparture, lunchDeparture, dinnerDeparture, year, country);

            // When start is not before end, every part stays zero and the result carries a gross
            // and net of 0.
            if (start < end)
            {
                // end2 is end's date when end has a time after midnight, and the day before when
                // end lies exactly at midnight. Example: start Mon 10:00 and end Wed 15:00 give
                // end2 Wed and daysWithoutFirst 2, while an end of Wed 00:00 gives end2 Tue and 1.
                var end2 = IsStartOfDay(end) ? end.Date : end.Date.AddDays(-1);
                var daysWithoutFirst = (int) (end2 - start.Date).TotalDays;

                var useMidnightRegulation = ShouldUseMidnightRegulation(
                    start, end, stayOvernight, daysWithoutFirst, year, country);

                if (useMidnightRegulation)
                {
                    return HandleMidnightRegulation(start, end, arrivalCutbacks, departureCutbacks, false, year, country);
                }

                // For a single-day trip the whole span is priced as one period, so 9 hours earns
                // the over-8-hour amount and exactly 8 hours earns nothing.
                if (daysWithoutFirst == 0)
                {
                    arrival = GetAmountForPeriod(start, end, year, country);
                }
                else if (daysWithoutFirst >= 1)
                {
                    arrival = GetArrivalAmount(start, year, country);
                    departure = GetDepartureAmount(end, year, country);

                    // With an overnight stay, each travel day earns at least the over-8-hour
                    // amount, even if fewer hours were spent on it.
                    if (stayOvernight)
                    {
                        if (Settings.TryGetExpensesOver8H(year, country, out var expensesOver8h))
                        {
                            arrival = Math.Max(arrival, expensesOver8h);
                            departure = Math.Max(departure, expensesOver8h);
                        }
                    }

                    // Days strictly between arrival and departure each earn the 24-hour amount. In
                    // the Mon 10:00 to Wed 15:00 example that is one day (Tue), and arrival (14h)
                    // and departure (15h) each earn the over-8-hour amount.
                    if (daysWithoutFirst >= 2)
                    {
                        overnight = 0;
                        if (Settings.TryGetExpensesOver24H(year, country, out var expensesOver24h))
                        {
                            overnight = expensesOver24h * (daysWithoutFirst - 1);
                        }
                        middleCutbacks = GetMiddleCutbacks(
                            countBreakfast, countLunch, countDinner,
                            breakfastArrival, breakfastDeparture,
                            lunchArrival, lunchDeparture,
                            dinnerArrival, dinnerDeparture,
                            year, country);
                    }
                }
            }

            // Each part is reduced by its own cutbacks and floored at zero, so meals on one day
            // never reduce another day's allowance.
            var grossSum = arrival + overnight + departure;
            var netSum = Math.Max(arrival - arrivalCutbacks, 0)
                         + Math.Max(overnight - middleCutbacks, 0)
                         + Math.Max(departure - departureCutbacks, 0);

            return new Result(grossSum, netSum, Settings.SettingsForYearNotFound(year, country));
        }

        /// <summary>
        /// True only for trips spanning exactly two calendar days, without an overnight stay, where
        /// neither the arrival day nor the departure day alone earns any amount.
        /// </summary>
        private bool ShouldUseMidnightRegulation(
            DateTime start,
            DateTime end,
            bool stayOvernight,
            int daysWithoutFirst,
            int year,
            string country)
        {
            if (daysWithoutFirst == 1)
            {
                if (!stayOvernight)
                {
                    var arrivalAmount = GetArrivalAmount(start, year, country);
                    if (arrivalAmount.Equals(0))
                    {
                        var departureAmount = GetDepartureAmount(end, year, country);
                        if (departureAmount.Equals(0))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The departure day runs from midnight of end's date to end. When end lies exactly at
        /// midnight it starts at the previous midnight instead, giving a full 24-hour day.
        /// </summary>
        private decimal GetDepartureAmount(DateTime end, int year, string country)
        {
            var departureStart = IsStartOfDay(end) ? AtStartOfDay(end) : end.Date.AddDays(-1);
            return GetAmountForPeriod(departureStart, end, year, country);
        }

        /// <summary>
        /// The arrival day runs from start to the following midnight.
        /// </summary>
        private decimal GetArrivalAmount(DateTime start, int year, string country)
        {
            var arrivalStop = start.Date.AddDays(1);
            return GetAmountForPeriod(start, arrivalStop, year, country);
        }

        /// <summary>
        /// Middle-day meal counts are the total counts minus the meals flagged on the arrival and
        /// departure days, floored at zero. Example: 3 breakfasts with one on the arrival day
        /// leaves 2 breakfasts deducted from the middle days.
        /// </summary>
        private decimal GetMiddleCutbacks(
            int countBreakfast,
            int countLunch,
            int countDinner,
            bool breakfastArrival,
            bool breakfastDeparture,
            bool lunchArrival,
            bool lunchDeparture,
            bool dinnerArrival,
            bool dinnerDeparture,
            int year,
            string country)
        {
            countBreakfast = SubtractArrivalAndDeparture(countBreakfast, breakfastArrival, breakfastDeparture);
            countLunch = SubtractArrivalAndDeparture(countLunch, lunchArrival, lunchDeparture);
            countDinner = SubtractArrivalAndDeparture(countDinner, dinnerArrival, dinnerDeparture);

            return GetMealDeduction(MealType.BREAKFAST, countBreakfast, false, year, country)
                   + GetMealDeduction(MealType.LUNCH, countLunch, false, year, country)
                   + GetMealDeduction(MealType.DINNER, countDinner, false, year, country);
        }

        /// <summary>
        /// If the combined span exceeds 8 hours, the over-8-hour amount is granted once and reduced
        /// by the cutbacks of whichever day held more of the time; ties go to the arrival day. A
        /// missing settings entry returns zeros flagged as not found, and a span of 8 hours or less
        /// returns zeros.
        /// </summary>
        private Result HandleMidnightRegulation(
            DateTime start,
            DateTime end,
            decimal arrivalCutbacks,
            decimal departureCutbacks,
            bool settingsNotFound,
            int year,
            string country)
        {
            if (IsLongerThan8Hours(start, end))
            {
                if (MoreTimeSpentOnSecondDay(start, end))
                {
                    if (Settings.TryGetExpensesOver8H(year, country, out var value))
                    {
                        return new Result(
                            value,
                            Math.Max(value - departureCutbacks, 0),
                            settingsNotFound);
                    }

                    return new Result(0m, 0m, true);
                }

                if (Settings.TryGetExpensesOver8H(year, country, out var value2))
                {
                    return new Result(
                        value2,
                        Math.Max(value2 - arrivalCutbacks, 0),
                        settingsNotFound);
                }
                return new Result(0m, 0m, true);
            }
            return new Result(0m, 0m, settingsNotFound);
        }

        private bool IsLongerThan8Hours(DateTime start, DateTime end)
        {
            var hours = (end - start).TotalHours;
            var mins = (int)(start.AddHours(hours) - end).TotalMinutes;
            return hours > 8 || (hours == 8 && mins > 0);
        }

        /// <summary>
        /// Compares the minutes after midnight with the minutes before it. Example: 20:00 to 06:00
        /// the next day gives 360 against 240, so the result is true.
        /// </summary>
        private bool MoreTimeSpentOnSecondDay(DateTime start, DateTime end)
        {
            var startOfNextDay = start.Date.AddDays(1);
            var restOfFirstDayInMinutes = (int)(startOfNextDay - start).TotalMinutes;
            return (int)(end - startOfNextDay).TotalMinutes > restOfFirstDayInMinutes;
        }

        /// <summary>
        /// Splits the span into whole hours and leftover minutes, so 8h30 becomes 8 and 30.
        /// </summary>
        private decimal GetAmountForPeriod(DateTime start, DateTime end, int year, string country)
        {
            var hours = (int)(end - start).TotalHours;
            var mins = (int)(end - start.AddHours(hours)).TotalMinutes;
            return GetPerDiem2014(hours, mins, year, country);
        }

        /// <summary>
        /// Spans over 24 hours return 0, and exactly 24 whole hours return the 24-hour amount. More
        /// than 8 hours, counting 8 whole hours plus any minutes, returns the over-8-hour amount.
        /// Anything else, or a missing settings entry, returns 0.
        /// </summary>
        private decimal GetPerDiem2014(int hours, int mins, int year, string country)
        {
            if (hours > 24)
            {
                return 0;
            }

            if (hours == 24)
            {
                if (Settings.TryGetExpensesOver24H(year, country, out var expensesOver24h))
                {
                    return expensesOver24h;
                }
                return 0;
            }

            if (hours > 8 || (hours == 8 && mins > 0))
            {
                if (Settings.TryGetExpensesOver8H(year, country, out var expensesOver8))
                {
                    return expensesOver8;
                }
            }

            return 0;
        }

        private int SubtractArrivalAndDeparture(int countBreakfast, bool breakfastArrival, bool breakfastDeparture)
        {
            return Math.Max(countBreakfast - (breakfastArrival ? 1 : 0) - (breakfastDeparture ? 1 : 0), 0);
        }

        private DateTime AtStartOfDay(DateTime end)
        {
            return end.Date;
        }

        /// <summary>
        /// Returns true when end has a time after midnight, and false when end lies exactly at
        /// midnight.
        /// </summary>
        private bool IsStartOfDay(DateTime end)
        {
            return AtStartOfDay(end) < end;
        }

        /// <summary>
        /// Each flagged meal counts once, so the result is the sum of at most one breakfast, one
        /// lunch and one dinner deduction.
        /// </summary>
        private decimal GetCutBacksForDay(
            bool breakfastArrival,
            bool lunchArrival,
            bool dinnerArrival,
            int year,
            string country)
        {
            return GetMealDeduction(MealType.BREAKFAST, breakfastArrival ? 1 : 0, false, year, country)
                   + GetMealDeduction(MealType.LUNCH, lunchArrival ? 1 : 0, false, year, country)
                   + GetMealDeduction(MealType.DINNER, dinnerArrival ? 1 : 0, false, year, country);
        }
    }
}
