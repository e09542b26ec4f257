using JetBrains.Annotations;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration.Strategy
{
    /// <summary>
    /// Duration format strategy which exclude seconds.
    /// </summary>
    [UsedImplicitly]
    internal class DurationWithoutSecondsFormattingStrategy : DurationFormattingStrategyBase
    {
        /// <summary>Get the option which determines whether to include or exclude the seconds.</summary>
        protected override bool NeedSeconds => false;

        /// <summary>Initializes a new instance of the <see cref="DurationWithoutSecondsFormattingStrategy" /> class.</summary>
        public DurationWithoutSecondsFormattingStrategy(IDurationConverter durationConverter)
            : base(durationConverter) { }
    }
}
