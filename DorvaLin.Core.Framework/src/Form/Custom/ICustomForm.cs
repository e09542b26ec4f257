/*
 * Describes a custom form as its content sees it after creation: Hidden and ShownAgain events, a
 * progress tracker, and awaitable reconfigure and dismiss calls.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Form.Custom
{
	public interface ICustomForm
	{
		event EventHandler Hidden;
		event EventHandler ShownAgain;

		IProgressTracker ProgressTracker { get; }

		Task ReconfigureAsync();
		/// <summary>
		/// modalFormResult defaults to null, so DismissAsync() can be called without a result.
		/// </summary>
		Task DismissAsync(ModalFormResult modalFormResult = null);
	}
}
