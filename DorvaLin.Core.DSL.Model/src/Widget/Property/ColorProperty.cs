using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// A colour given as text in the definition, e.g. "#FF0000"; text that does not parse leaves
    /// the default colour and IsValid false.
    /// </summary>
    public class ColorProperty : AbstractValueProperty<Color>
    {
        public bool IsValid { get; }

        public ColorProperty(string colorValue) : this(ParseColor(colorValue, out var isValid), isValid)
        {
        }

        public ColorProperty(Color color) : this(color, true)
        {
        }

        private ColorProperty(Color color, bool isValid) : base(color)
        {
            IsValid = isValid;
        }

        private static Color ParseColor(string colorValue, out bool isValid)
        {
            isValid = Color.TryParse(colorValue, out var color);
            return color;
        }
    }
}
