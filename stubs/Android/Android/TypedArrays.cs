// Stand-in for the Android host API: Context.ObtainStyledAttributes and TypedArray. The values are the attributes of
// the layout element the view was inflated from, looked up by the names of the styleable's attribute ids in the app's
// resources (ResourceTable); references (@string/..., @dimen/..., @integer/..., @bool/...) are resolved there too.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace Android.Content
{
    public abstract partial class Context
    {
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => ObtainStyledAttributes(set, attrs, 0, 0);

        /// <summary>
        /// defStyleAttr, defStyleRes and the theme are ignored, so an attribute the element does
        /// not set stays undefined, whereas Android falls back to the style and theme values.
        /// </summary>
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
        {
            var values = new string[attrs.Length];
            if (set is Android.Views.LayoutInflater.XmlAttributeSet element)
            {
                for (int i = 0; i < attrs.Length; i++)
                {
                    var name = ResourceTable.NameOf(attrs[i]);
                    values[i] = name == null ? null : Resolve(element.AnyValue(name.Value.Name));
                }
            }
            return new TypedArray(Resources, values);
        }

        static string Resolve(string value)
        {
            if (value == null || !value.StartsWith("@", StringComparison.Ordinal) || !value.Contains('/'))
            {
                return value;
            }
            var parts = value.Substring(1).Split('/', 2);
            return ResourceTable.ValueOf(parts[0], parts[1]) ?? value;
        }
    }
}

namespace Android.Content.Res
{
    [Register("android/content/res/TypedArray", DoNotGenerateAcw = true)]
    public class TypedArray : Java.Lang.Object
    {
        readonly Resources _resources;
        readonly string[] _values;
        readonly List<int> _defined = new List<int>();

        internal TypedArray(Resources resources, string[] values)
        {
            _resources = resources;
            _values = values;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null)
                {
                    _defined.Add(i);
                }
            }
        }

        public int Length() => _values.Length;

        // How many of the attributes the element sets, and the index of the i-th of them.
        public int IndexCount => _defined.Count;

        public int GetIndex(int at) => _defined[at];

        public bool HasValue(int index) => index >= 0 && index < _values.Length && _values[index] != null;

        public string GetString(int index) => HasValue(index) ? _values[index] : null;

        public bool GetBoolean(int index, bool defValue) => HasValue(index) ? bool.Parse(_values[index]) : defValue;

        public int GetInt(int index, int defValue)
        {
            if (!HasValue(index))
            {
                return defValue;
            }
            var text = _values[index];
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? int.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : int.Parse(text, CultureInfo.InvariantCulture);
        }

        public int GetDimensionPixelSize(int index, int defValue)
        {
            return HasValue(index) ? (int)Math.Round(_resources.Dimension(_values[index])) : defValue;
        }

        /// <summary>
        /// Does nothing, so a TypedArray can be recycled twice and read after recycling; Android
        /// throws a RuntimeException when one is recycled twice.
        /// </summary>
        public void Recycle()
        {
        }
    }
}
