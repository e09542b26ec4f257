using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// The icon of a button: a given icon, or the name of a command icon in the resources of the
    /// app the button is shown in.
    /// </summary>
    public class CommandIconProperty : AbstractProperty
    {
        private readonly CrossCraftyIcon _icon;
        private readonly string _iconName;

        public CommandIconProperty(CrossCraftyIcon icon) : base(icon)
        {
            _icon = icon;
        }

        public CommandIconProperty(string iconName) : base(iconName)
        {
            _iconName = iconName;
        }

        public CrossCraftyIcon GetValue(string inAppId)
        {
            return _icon ?? CrossCraftyCommandIcons.GetResourceIcon(inAppId, _iconName);
        }
    }
}
