/*
 * Wraps one typed value behind a readable and writable Value property.
 */
#pragma warning disable 1591

namespace DorvaLin.Core.Base.Setting
{
    public interface ISetting<TValueType>
    {
        TValueType Value { get; set; }
    }
}

#pragma warning restore 1591
