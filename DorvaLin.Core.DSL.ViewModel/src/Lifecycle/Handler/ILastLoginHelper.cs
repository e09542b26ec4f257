/*
 * Shows last-login information; it takes no input and returns only a task.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    public interface ILastLoginHelper
    {
        Task ShowLastLogin();
    }
}
