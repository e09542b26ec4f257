/*
 * Holds the data for one radial menu section: its title, icon, click listener, enabled flag,
 * weight, hint text and colour.
 */
using Android.Graphics;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Android.Core.RadialMenu.Controls
{
	public class RadialMenuItem
	{
		private Color _color;

		public string Title { get; }

		public ICrossImage Icon { get; set; }

		public Color Color
		{
			// While disabled, the getter reports DisabledSectionColor whatever colour was stored,
			// so drawing code needs no separate disabled check.
			get => Enabled ? _color : RadialMenuParameters.DisabledSectionColor;
			set => _color = value;
		}

		/// <summary>
		/// -1 is the value the constructor stores when no colour is given. Because the getter
		/// substitutes the disabled colour, a disabled item reports true here.
		/// </summary>
		public bool HasColor => Color != -1;

		public bool Enabled { get; set; }

		public string DisabledHintMessage { get; set; }

		public int Weight { get; set; }

		public IOnRadialMenuItemClickListener ClickListener { get; }

		public RadialMenuItem(string title, ICrossImage icon, IOnRadialMenuItemClickListener clickListener, bool isEnabled = true, Color? color = null)
		{
			Title = title;
			Icon = icon;

			ClickListener = clickListener;
			Enabled = isEnabled;
			Color = color ?? new Color(-1);
		}

		public interface IOnRadialMenuItemClickListener
		{
			void OnMenuItemClick();
		}
	}
}
