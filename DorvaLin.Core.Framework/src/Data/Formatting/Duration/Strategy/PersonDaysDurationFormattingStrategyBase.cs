using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration.Strategy
{
    /// <summary>
    /// Person days duration format strategy base which defines what is the duration value and how will be displayed.
    /// Please note that this strategy should not be used for timespan fields (no fields with TimeSpanField type).
    /// This is because the timespan filed does already provide a correct timespan representation.
    /// </summary>
    [UsedImplicitly]
    internal abstract class PersonDaysDurationFormattingStrategyBase : DurationFormattingStrategyBase
    {
        /// <summary>
        /// User Interface label to be used for plural. If this virtual method is not overridden it will just use the default string for Plural.
        /// </summary>
        protected override string DayPluralLabel => Strings.DurationUnitPersonDay;

        /// <summary>
        /// User Interface label to be used for singular. If this virtual method is not overridden it will just use the default string for Singular.
        /// </summary>
        protected override string DaySingularLabel => Strings.DurationUnitPersonDay;

        /// <summary>Initializes a new instance of the <see cref="PersonDaysDurationFormattingStrategyBase" /> class.</summary>
        protected PersonDaysDurationFormattingStrategyBase(IDurationConverter durationConverter)
            : base(durationConverter)
        {
        }
    }
}
