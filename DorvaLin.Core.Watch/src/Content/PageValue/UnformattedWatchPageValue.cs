/*
 * Pairs an untyped raw value with an UnformattedWatchPageValueType tag that says what kind of
 * value it holds.
 */
namespace DorvaLin.Core.Watch.Content.PageValue
{
    public class UnformattedWatchPageValue : WatchPageValue
    {
        public object RawValue { get; }
        public UnformattedWatchPageValueType Type { get; }

        public UnformattedWatchPageValue(object rawValue, UnformattedWatchPageValueType type)
        {
            RawValue = rawValue;
            Type = type;
        }
    }
}
