namespace DorvaLin.Core.Framework.Form
{
	/// <summary>
	/// Carries the outcome a modal form reports when it is dismissed; the result type is set once
	/// by the constructor in ModalFormResult.cs and cannot change afterwards.
	/// </summary>
	public partial class ModalFormResult
	{
		public ModalFormResultType ResultType { get; private set; }
	}
}
