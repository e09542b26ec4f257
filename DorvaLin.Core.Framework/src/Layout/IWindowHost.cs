using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Layout
{
	public interface IWindowHost
	{
		void ShowPage(DorvaLin.Core.Framework.Common.Pages.ICrossPage page);
		/// <summary>
		/// Completes with the value the modal page returns when it closes.
		/// </summary>
		System.Threading.Tasks.Task<T> ShowModalPageAsync<T>(DorvaLin.Core.Framework.Common.Pages.ICrossPage<T> page);
		/// <summary>
		/// Closes the hosted window and ends what the host shows with it (the session).
		/// </summary>
		void Close();
	}
}
