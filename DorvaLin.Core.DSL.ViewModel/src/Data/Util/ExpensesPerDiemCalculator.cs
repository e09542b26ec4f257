/*
 * Computes per-diem travel allowances. The abstract base holds the settings source and the
 * meal-deduction rule. The concrete subclass turns a trip's start and end into a gross allowance
 * from hour tiers and subtracts meal deductions. It reports gross, net and whether settings for
 * the year and country were missing. Every settings lookup is Try-style per year and country, and
 * a missing value counts as zero.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public abstract class ExpensesPerDiemCalculator
    {
        protected readonly IExpensesPerDiemSettings Settings;

        public abstract Result Calculate(
            DateTime start, DateTime end,
            int countBreakfast, int countLunch, int countDinner,
            bool breakfastArrival, bool breakfastDeparture,
            bool lunchArrival, bool lunchDeparture,
            bool dinnerArrival, bool dinnerDeparture,
            bool stayOvernight,
            int year, string country
        );

        protected ExpensesPerDiemCalculator(IExpensesPerDiemSettings settings)
        {
            this.Settings = settings;
        }

        /// <summary>
        /// Returns 0 for zero or negative counts and for an unknown meal type. A positive
        /// percentage setting wins: each meal deducts that share of the 24-hour allowance, so 20
        /// percent of 28 is 5.6 per meal, or 16.8 for three meals. Otherwise the absolute per-meal
        /// amount is used, but only when isOtherOr2013 is true.
        /// </summary>
        public decimal GetMealDeduction(MealType mealType, int countMeals, bool isOtherOr2013, int year, string country)
        {
            if (countMeals <= 0)
            {
                return 0m;
            }

            decimal countMealsDec = countMeals;
            decimal deduction = 0m;

            int deductionPercentage = 0;
            int mealDeductionPercentage = 0;
            decimal deductionAbsolute = 0m;

            switch (mealType)
            {
                case MealType.BREAKFAST:
                    if (Settings.TryGetDeductionBreakfastPercent(year, country, out deductionPercentage))
                    {
                        mealDeductionPercentage = deductionPercentage;
                    }
                    if (isOtherOr2013 && Settings.TryGetDeductionBreakfast(year, country, out deductionAbsolute))
                    {
                        deduction = deductionAbsolute;
                    }
                    break;
                case MealType.LUNCH:
                    if (Settings.TryGetDeductionLunchPercent(year, country, out deductionPercentage))
                    {
                        mealDeductionPercentage = deductionPercentage;
                    }
                    if (isOtherOr2013 && Settings.TryGetDeductionLunch(year, country, out deductionAbsolute))
                    {
                        deduction = deductionAbsolute;
                    }
                    break;
                case MealType.DINNER:
                    if (Settings.TryGetDeductionDinnerPercent(year, country, out deductionPercentage))
                    {
                        mealDeductionPercentage = deductionPercentage;
                    }
                    if (isOtherOr2013 && Settings.TryGetDeductionDinner(year, country, out deductionAbsolute))
                    {
                        deduction = deductionAbsolute;
                    }
                    break;
                default:
                    break;
            }

            // If a percentage value is set, the absolute one is ignored and should never be used anyways
            if (mealDeductionPercentage > 0)
            {
                // Without a 24-hour amount the percentage base is 0, so the deduction becomes 0.
                if (!Settings.TryGetExpensesOver24H(year, country, out decimal deductionHundretPercent))
                {
                    deductionHundretPercent = 0m;
                }
                deduction = countMealsDec * GetDeductionPercent(mealDeductionPercentage, deductionHundretPercent);
            }
            else if (deduction > 0m)
            {
                deduction = countMealsDec * deduction;
            }

            return deduction;
        }

        private decimal GetDeductionPercent(int percentage, decimal ofTotal)
        {
            // The percentage is cast to decimal before dividing, so 20 becomes 0.2 rather than
            // integer 0.
            return ofTotal * ((decimal)percentage / 100);
        }

        /// <summary>
        /// Gross is the allowance before meal deductions; Net is after them, floored at zero.
        /// </summary>
        public class Result
        {
            public decimal? Gross { get; }

            public decimal? Net { get; }
            public bool SettingsNotFound { get; }

            public Result(decimal? gross, decimal? net, bool settingsNotFound)
            {
                this.Gross = gross;
                this.Net = net;
                this.SettingsNotFound = settingsNotFound;
            }
        }

        public enum MealType
        {
            BREAKFAST,
            LUNCH,
            DINNER
        }
    }

    class ExpensesPerDiemCalculatorOther : ExpensesPerDiemCalculator
    {
        public ExpensesPerDiemCalculatorOther(IExpensesPerDiemSettings settings) : base(settings)
        {

        }

        /// <summary>
        /// A start not before end gives 0 for both gross and net. A short trip with no overnight
        /// stay sums both partial days into one block. Multi-day trips are split into the first
        /// partial day, full days and the last partial day, and same-day trips use the hours
        /// between start and end.
        /// </summary>
        public override Result Calculate(
            DateTime start, DateTime end,
            int countBreakfast, int countLunch, int countDinner,
            bool breakfastArrival, bool breakfastDeparture,
            bool lunchArrival, bool lunchDeparture,
            bool dinnerArrival, bool dinnerDeparture,
            bool stayOvernight,
            int year, string country
        )
        {
            decimal gross = 0m;
            decimal tempGross = 0m;

            if (start < end)
            {
                if (IsNoStayWithLessThan12Hours(stayOvernight, start, end))
                {
                    // Minutes to midnight plus minutes after midnight, divided by 60 as integers:
                    // 18:00 to 06:30 gives 360 + 390 = 750 minutes, or 12 hours, which hits the
                    // 8-hour tier.
                    var dayMinutesFromStarting = (int)(start.Date.AddDays(1) - start).TotalMinutes;
                    var dayMinutesFromEnd = (int)(end - end.Date).TotalMinutes;
                    var dayHours = (dayMinutesFromStarting + dayMinutesFromEnd) / 60;

                    gross += GetPerDiemOtherOr2013(dayHours, year, country);
                }
                else
                {
                    // Counts calendar-day boundaries crossed, not elapsed 24-hour periods.
                    var days = (int)(end.Date - start.Date).TotalDays;
                    if (days > 0)
                    {
                        var dayHoursFromStarting = 0;
                        if (!start.Equals(start.Date)) // everything more than 00:00:00
                        {
                            // Whole hours are used here.
                            dayHoursFromStarting = (int)((start.Date.AddDays(1) - start)).TotalHours;
                            // The start day is paid by its partial hours, so it leaves the
                            // full-day count. Trace 10:00 on day 1 to 15:00 on day 3: days 2
                            // becomes 1, and the partials are 14 and 15 hours, giving one 24-hour
                            // amount plus two 14-hour amounts. A midnight start keeps the start
                            // day as a full day and adds a 0-hour tier.
                            days--;
                        }
                        var dayHours = (int)(end - end.Date).TotalHours;
                        gross += days * GetPerDiemOtherOr2013(24, year, country);
                        gross += GetPerDiemOtherOr2013(dayHoursFromStarting, year, country);
                        gross += GetPerDiemOtherOr2013(dayHours, year, country);
                    }
                    else
                    {
                        // TimeSpan.Hours is only the hours component, which for a same-day span
                        // equals the whole hours elapsed.
                        gross += GetPerDiemOtherOr2013((end - start).Hours, year, country);
                    }
                }
    
                // Kept as the gross result before deductions are subtracted.
                tempGross = gross;

                gross -= GetMealDeduction(MealType.BREAKFAST, countBreakfast, true, year, country);
                gross -= GetMealDeduction(MealType.LUNCH, countLunch, true, year, country);
                gross -= GetMealDeduction(MealType.DINNER, countDinner, true, year, country);
            }
            
            // Deductions larger than the allowance give a net of 0, never a negative amount.
            gross = Math.Max(gross, 0);
            
            return new Result(tempGross, gross, Settings.SettingsForYearNotFound(year, country));
        }
        
        /// <summary>
        /// Exactly 24 hours uses the 24-hour amount, 14 to 23 the 14-hour amount, and 8 to 13 the
        /// 8-hour amount; below 8 or above 24 gives 0, as does a missing setting.
        /// </summary>
        private decimal GetPerDiemOtherOr2013(int hours, int year, string country)
        {
            if (hours > 24)
            {
                return 0;
            }
            else if (hours == 24)
            {
                if (!Settings.TryGetExpensesOver24H(year, country, out decimal result))
                {
                    return 0m;
                }
                return result;
            }
            else if (hours >= 14)
            {
                if (!Settings.TryGetExpensesOver14H(year, country, out decimal result))
                {
                    return 0m;
                }
                return result;
            }
            else if (hours >= 8)
            {
                if (!Settings.TryGetExpensesOver8H(year, country, out decimal result))
                {
                    return 0m;
                }
                return result;
            }

            return 0m;
        }

        /// <summary>
        /// True only with no overnight stay and an end on the next calendar day. The start must be
        /// at 16:00 (any seconds) or from 17:00 on, so 16:30 fails. The end hour must be 7 or
        /// earlier, so 07:59 passes.
        /// </summary>
        private static bool IsNoStayWithLessThan12Hours(bool stayOvernight, DateTime start, DateTime end)
        {
            bool differenceOneDay = (int)(end.Date - start.Date).TotalDays == 1;
            bool startLateEnough = start.Hour > 16 || (start.Hour == 16 && start.Minute == 0);
            bool endEarlyEnough = end.Hour <= 7;
            
            return !stayOvernight && differenceOneDay && startLateEnough && endEarlyEnough;
        }
    }

}
