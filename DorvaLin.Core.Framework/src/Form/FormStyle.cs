/*
 * Lists the two form styles, which IFormParameters and IFormViewModel expose.
 */
namespace DorvaLin.Core.Framework.Form
{
	public enum FormStyle
	{
		Default,
		Content
	}
}
