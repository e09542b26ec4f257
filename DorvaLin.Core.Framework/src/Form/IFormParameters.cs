/*
 * Exposes a form's optional style and its typed parameters. Parameters are looked up by runtime
 * Type or generic type, singly or as a sequence, and form events are dispatched asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Form.Events;

namespace DorvaLin.Core.Framework.Form
{
	public interface IFormParameters
	{
		/// <summary>
		/// Nullable, unlike IFormViewModel.Style, so parameters can leave the style unset.
		/// </summary>
		FormStyle? Style { get; }

		IFormParameter GetParameter(System.Type formParameterType);
		TParameterType GetParameter<TParameterType>() where TParameterType : IFormParameter;
		IEnumerable<TParameterType> GetParameters<TParameterType>() where TParameterType : IFormParameter;
		Task ExecuteEventAsync<TFormEvent>(TFormEvent formEvent) where TFormEvent : FormEvent;
	}
}
