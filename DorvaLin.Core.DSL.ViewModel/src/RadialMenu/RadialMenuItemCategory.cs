namespace DorvaLin.Core.DSL.ViewModel.RadialMenu
{
#pragma warning disable CS1591
	/// <summary>
	/// Indicates the category of a radial menu item for foreground coloring purpose.
	/// </summary>
	public enum RadialMenuItemCategory
	{
		/// <summary>
		/// Explicit values keep the numbers stable if members are reordered.
		/// </summary>
		Standard=0,
		Communication=1,
		Creation=2,
		Information=3
	}
}
