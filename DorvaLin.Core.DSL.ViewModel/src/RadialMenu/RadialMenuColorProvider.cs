/*
 * Maps a radial menu category and a zero-based position to a color, using a fixed static table of
 * five colors per category.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.RadialMenu
{
	/// <summary>
	/// Provides color for different radial menu category
	/// </summary>
	public class RadialMenuColorProvider
	{
		/// <summary>
		/// Four categories are listed. The numbers in the color names start at 1, one above the
		/// array index they sit at.
		/// </summary>
		private static readonly Dictionary<RadialMenuItemCategory, Color[]> _colorCategoryDictionary = new Dictionary<RadialMenuItemCategory, Color[]>
		{
			[RadialMenuItemCategory.Standard] = new[]
			{
				Colors.RadialMenuStandardColor1,
				Colors.RadialMenuStandardColor2,
				Colors.RadialMenuStandardColor3,
				Colors.RadialMenuStandardColor4,
				Colors.RadialMenuStandardColor5
			},
			[RadialMenuItemCategory.Communication] = new[]
			{
				Colors.RadialMenuCommunicationColor1,
				Colors.RadialMenuCommunicationColor2,
				Colors.RadialMenuCommunicationColor3,
				Colors.RadialMenuCommunicationColor4,
				Colors.RadialMenuCommunicationColor5
			},
			[RadialMenuItemCategory.Creation] = new[]
			{
				Colors.RadialMenuCreationColor1,
				Colors.RadialMenuCreationColor2,
				Colors.RadialMenuCreationColor3,
				Colors.RadialMenuCreationColor4,
				Colors.RadialMenuCreationColor5
			},
			[RadialMenuItemCategory.Information] = new[]
			{
				Colors.RadialMenuInformationColor1,
				Colors.RadialMenuInformationColor2,
				Colors.RadialMenuInformationColor3,
				Colors.RadialMenuInformationColor4,
				Colors.RadialMenuInformationColor5
			},
		};

		/// <summary>
		/// Indexes the table directly: (Creation, 2) gives RadialMenuCreationColor3. A category
		/// missing from the table throws KeyNotFoundException, and a position outside 0 to 4 throws
		/// IndexOutOfRangeException, so callers must keep positions in that range.
		/// </summary>
		public static Color GetColorForCategory(RadialMenuItemCategory category, int position)
		{
			return _colorCategoryDictionary[category][position];
		}
	}
}
