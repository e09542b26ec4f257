/*
 * Immutable pair of an in-app id and whether it denotes the empty placeholder in-app.
 */
namespace DorvaLin.Core.DSL.ViewModel.InApp
{
	public class SpecialInAppReference
	{
		public string InAppId { get; }
		public bool IsEmptyInApp { get; }

		public SpecialInAppReference(string inAppId, bool isEmptyInApp)
		{
			InAppId = inAppId;
			IsEmptyInApp = isEmptyInApp;
		}
	}
}
