using JetBrains.Annotations;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration.Strategy
{
    /// <summary>
    /// Person days duration format strategy which include seconds.
    /// Please note that this strategy should not be used for timespan fields (no fields with TimeSpanField type).
    /// This is because the timespan filed does already provide a correct timespan representation.
    /// </summary>
    [UsedImplicitly]
    internal class PersonDaysDurationWithSecondsFormattingStrategy : PersonDaysDurationFormattingStrategyBase
    {
        /// <summary>Get the option which determines whether to include or exclude the seconds.</summary>
        protected override bool NeedSeconds => true;

        /// <summary>Initializes a new instance of the <see cref="PersonDaysDurationWithSecondsFormattingStrategy" /> class.</summary>
        public PersonDaysDurationWithSecondsFormattingStrategy(IDurationConverter durationConverter)
            : base(durationConverter) { }
    }
}
