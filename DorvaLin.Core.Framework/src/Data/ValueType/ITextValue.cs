/*
 * Describes a text value. It has flags for formatting, presence, timestamps and editability, an
 * optional maximum length, and a synchronous plain-text property. Rich content is read and written
 * asynchronously, with an optional problem state and a ContentChanged event.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Text;
using DorvaLin.Core.Framework.Data.Text.Content;

namespace DorvaLin.Core.Framework.Data.ValueType
{
	public interface ITextValue : IComplexValue
	{
		bool Formatted { get; }
		bool HasValue { get; }
		int? MaxLength { get; }
		bool TimestampAllowed { get; }
		bool Editable { get; }

		string UnformattedText { get; set; }

		/// <summary>
		/// Nullable, so null carries no TextFieldProblem.
		/// </summary>
		TextFieldProblem? Problem { get; }
		Task<ITextFieldContent> GetContentAsync();
		Task SetContentAsync(ITextFieldContent content);
		event TextValueContentChangedEventHandler ContentChanged;
	}
}
