/*
 * A single asynchronous ShowLastLogin call, returning a Task with no result.
 */
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Lifecycle.Handler
{
    public interface ILastLoginHelper
    {
        Task ShowLastLogin();
    }
}
