/*
 * Four display size classes, passed as previous and new values to form, frame and layout
 * callbacks.
 */
namespace DorvaLin.Core.Framework.Layout
{
	public enum DisplayClass
	{
		Small,
		Medium,
		Large,
		XLarge
	}
}
