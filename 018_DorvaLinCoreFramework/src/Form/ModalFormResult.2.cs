namespace DorvaLin.Core.Framework.Form
{
	/// <summary>
	/// Carries the outcome a modal form reports when it is dismissed; the result type is set once
	/// in the constructor and cannot change afterwards.
	/// </summary>
	public class ModalFormResult
	{
		public ModalFormResult(ModalFormResultType resultType)
		{
			ResultType = resultType;
		}

		public ModalFormResultType ResultType { get; private set; }
	}
}
