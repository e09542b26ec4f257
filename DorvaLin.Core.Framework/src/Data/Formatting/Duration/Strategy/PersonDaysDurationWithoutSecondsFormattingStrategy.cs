using JetBrains.Annotations;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration.Strategy
{
    /// <summary>
    /// Person days duration format strategy which exclude seconds.
    /// Please note that this strategy should not be used for timespan fields (no fields with TimeSpanField type).
    /// This is because the timespan filed does already provide a correct timespan representation.
    /// </summary>
    [UsedImplicitly]
    internal class PersonDaysDurationWithoutSecondsFormattingStrategy : PersonDaysDurationFormattingStrategyBase
    {
        /// <summary>Get the option which determines whether to include or exclude the seconds.</summary>
        protected override bool NeedSeconds => false;

        /// <summary>Initializes a new instance of the <see cref="PersonDaysDurationWithoutSecondsFormattingStrategy" /> class.</summary>
        public PersonDaysDurationWithoutSecondsFormattingStrategy(IDurationConverter durationConverter)
                : base(durationConverter) { }
    }
}
