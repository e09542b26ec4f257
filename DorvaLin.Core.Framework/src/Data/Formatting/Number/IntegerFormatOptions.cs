/*
 * Immutable setting for whole-number formatting that says only whether group separators are used.
 * Default turns them off.
 */
namespace DorvaLin.Core.Framework.Data.Formatting.Number
{
    public class IntegerFormatOptions
    {
        public static readonly IntegerFormatOptions Default = new IntegerFormatOptions(false);

        public bool UseThousandSeparators { get; }

        public IntegerFormatOptions(bool useThousandSeparators = false)
        {
            UseThousandSeparators = useThousandSeparators;
        }
    }
}
