/*
 * Lists the two outcomes a modal form reports on dismissal; ModalFormResult.ResultType holds one
 * of them.
 */
namespace DorvaLin.Core.Framework.Form
{
	public enum ModalFormResultType
	{
		Positive,
		Negative
	}
}
