using DorvaLin.Core.Framework.Common.Resources.Icons;

namespace DorvaLin.Core.DSL.ViewModel.Resource.IconResolvers
{
	/// <summary>
	/// Interface for retrieving the icon resolver of an icon type.
	/// </summary>
	public interface IIconResolvers
	{
		/// <summary>
		/// Method for retrieving the icon resolver for the given icon type.
		/// </summary>
		/// <param name="iconType">The cross icon where we want to retrieve the icon resolver for.</param>
		/// <returns>The icon resolver for the given icon type.</returns>
		IIconResolver GetIconResolver(CrossIconType iconType);
	}
}
