/*
 * Internal contract with one awaitable call that reconfigures the owned form.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Form.Custom
{
	interface ICustomFormOwner
	{
		Task ReconfigureFormAsync();
	}
}
