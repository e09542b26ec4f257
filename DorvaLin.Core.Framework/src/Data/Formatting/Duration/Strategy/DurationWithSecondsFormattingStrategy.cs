using JetBrains.Annotations;

namespace DorvaLin.Core.Framework.Data.Formatting.Duration.Strategy
{
    /// <summary>
    /// Duration format strategy which include seconds.
    /// </summary>
    [UsedImplicitly]
    internal class DurationWithSecondsFormattingStrategy : DurationFormattingStrategyBase
    {
        /// <summary>Get the option which determines whether to include or exclude the seconds.</summary>
        protected override bool NeedSeconds => true;

        /// <summary>Initializes a new instance of the <see cref="DurationWithSecondsFormattingStrategy" /> class.</summary>
        public DurationWithSecondsFormattingStrategy(IDurationConverter durationConverter)
            : base(durationConverter) { }
    }
}
