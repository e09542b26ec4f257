// Stand-in for the Android host API: android.content.res (Resources, ColorStateList) and android.util (DisplayMetrics, TypedValue); the host screen has the baseline density.
using System;
using System.Linq;
using Android.Graphics;
using Android.Runtime;

namespace Android.Content.Res
{
    [Register("android/content/res/Resources", DoNotGenerateAcw = true)]
    public partial class Resources : Java.Lang.Object
    {
        public Resources(Android.Util.DisplayMetrics metrics, Configuration config)
        {
            DisplayMetrics = metrics;
            Configuration = config;
        }

        public virtual Android.Util.DisplayMetrics DisplayMetrics { get; }

        public virtual Configuration Configuration { get; }

        // The app's compiled resources (ResourceTable): an id that names no value fails as for an unknown id.
        public virtual int GetDimensionPixelSize(int id) => (int)Math.Round(Dimension(Value(id)));

        public virtual string GetString(int id) => Value(id);

        public virtual bool GetBoolean(int id) => bool.Parse(Value(id));

        public virtual int GetColor(int id, Theme theme) => ParseColor(Value(id));

        // A colour file (res/color, a selector) gives its items' colours, the last the default (no states: nothing is drawn).
        public virtual ColorStateList GetColorStateList(int id, Theme theme) => ResourceTable.FileOf(id)?.Root.Elements().ToArray() is { } items
            ? new ColorStateList(items.Select(item => new int[0]).ToArray(), items.Select(item => ParseColor((string)item.Attribute(System.Xml.Linq.XName.Get("color", "http://schemas.android.com/apk/res/android")))).ToArray())
            : new ColorStateList(new[] { new int[0] }, new[] { GetColor(id, theme) });

        // Drawables are blank placeholders: a named one, and the framework's transparent colour, are drawn as a transparent colour.
        public virtual Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) => ResourceTable.NameOf(id)?.Kind == "drawable" || id == Android.Resource.Color.Transparent ? new Android.Graphics.Drawables.ColorDrawable(Color.Transparent) : throw NotFound(id);

        public virtual int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.IdOf(defType, name);

        // The bytes of a file resource (res/raw and the like).
        public virtual System.IO.Stream OpenRawResource(int id) => ResourceTable.StreamOf(id) ?? throw NotFound(id);

        static string Value(int id)
        {
            return ResourceTable.ValueOf(id) ?? throw NotFound(id);
        }

        // "8dp", "12sp", "3px" in pixels on the host screen.
        internal float Dimension(string text)
        {
            text = text.Trim();
            var unit = new string(text.SkipWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            float value = float.Parse(text.Substring(0, text.Length - unit.Length), System.Globalization.CultureInfo.InvariantCulture);
            switch (unit)
            {
                case "dp":
                case "dip":
                    return value * DisplayMetrics.Density;
                case "sp":
                    return value * DisplayMetrics.ScaledDensity;
                default:
                    return value;
            }
        }

        // "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB" as a colour int.
        static int ParseColor(string text)
        {
            var hex = text.Trim().TrimStart('#');
            if (hex.Length <= 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            if (hex.Length == 6)
            {
                hex = "FF" + hex;
            }
            return unchecked((int)uint.Parse(hex, System.Globalization.NumberStyles.HexNumber));
        }

        static NotFoundException NotFound(int id)
        {
            return new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }
    }

    // The colour of each view state; the stand-in keeps the default colour that the files set.
    [Register("android/content/res/ColorStateList", DoNotGenerateAcw = true)]
    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors)
        {
            States = states;
            Colors = colors;
            DefaultColor = colors.Length > 0 ? colors[colors.Length - 1] : 0;
        }

        public int[][] States { get; }

        public int[] Colors { get; }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Color color)
        {
            return new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    [Register("android/util/DisplayMetrics", DoNotGenerateAcw = true)]
    public class DisplayMetrics : Java.Lang.Object
    {
        public const int DensityDefault = 160;

        public float Density { get; set; } = 1f;

        public float ScaledDensity { get; set; } = 1f;

        public int DensityDpi { get; set; } = DensityDefault;

        public float Xdpi { get; set; } = DensityDefault;

        public float Ydpi { get; set; } = DensityDefault;

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }
    }

    // A resolved resource value: its type, its data word and, for strings, its text.
    [Register("android/util/TypedValue", DoNotGenerateAcw = true)]
    public class TypedValue : Java.Lang.Object
    {
        const int ComplexUnitShift = 0;
        const int ComplexUnitMask = 0xf;
        const int ComplexMantissaShift = 8;
        const int ComplexMantissaMask = 0xffffff;
        const int ComplexRadixShift = 4;
        const int ComplexRadixMask = 0x3;
        static readonly float[] RadixMults = { 1.0f / (1 << 0), 1.0f / (1 << 7), 1.0f / (1 << 15), 1.0f / (1 << 23) };

        public TypedValue()
        {
        }

        public int Type { get; set; }

        public int Data { get; set; }

        public Java.Lang.String String { get; set; }

        // The id of the resource the value was resolved from; 0 for none.
        public int ResourceId { get; set; }

        public static float ComplexToFloat(int complex)
        {
            return (complex & (ComplexMantissaMask << ComplexMantissaShift)) * RadixMults[(complex >> ComplexRadixShift) & ComplexRadixMask];
        }

        public static float ComplexToDimension(int data, DisplayMetrics metrics)
        {
            return ApplyDimension((ComplexUnitType)((data >> ComplexUnitShift) & ComplexUnitMask), ComplexToFloat(data), metrics);
        }

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Px:
                    return value;
                case ComplexUnitType.Dip:
                    return value * metrics.Density;
                case ComplexUnitType.Sp:
                    return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt:
                    return value * metrics.Xdpi * (1.0f / 72);
                case ComplexUnitType.In:
                    return value * metrics.Xdpi;
                case ComplexUnitType.Mm:
                    return value * metrics.Xdpi * (1.0f / 25.4f);
                default:
                    return 0;
            }
        }
    }
}

namespace Android.Content.Res
{
    public partial class Resources
    {
        public Theme NewTheme()
        {
            return new Theme();
        }

        // A theme of the app's styles; the stand-in host has no compiled styles, so no attribute resolves.
        [Register("android/content/res/Resources$Theme", DoNotGenerateAcw = true)]
        public sealed class Theme : Java.Lang.Object
        {
            internal Theme()
            {
            }

            public bool ResolveAttribute(int resid, Android.Util.TypedValue outValue, bool resolveRefs)
            {
                return false;
            }
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string name)
                : base(name)
            {
            }
        }
    }
}
