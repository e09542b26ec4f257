using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.Storage.Files.Resources.CraftyIcons;
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Files.Resources
{
	/// <summary>
	/// Represents the storage for images displayed by forms.
	/// </summary>
	public partial interface IResourceFileStorage
	{
		/// <summary>
		/// Gets the crafty icon storage.
		/// </summary>
		/// <value>The crafty icon storage.</value>
		ICraftyIconResourceFileStorage CraftyIcons { get; }
	}
}
