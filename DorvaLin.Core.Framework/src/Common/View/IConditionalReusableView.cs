/*
 * View with separate calls to enable reuse and to unload.
 */
namespace DorvaLin.Core.Framework.Common.View
{
    public interface IConditionalReusableView
    {
        void EnableReusing();
        void Unload();
    }
}
