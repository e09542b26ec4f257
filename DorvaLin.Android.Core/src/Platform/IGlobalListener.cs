/*
 * Declares parameterless Pause and Resume callbacks for implementers to handle.
 */
using Android.Content;
using Android.OS;

namespace DorvaLin.Android.Core.Platform
{
    public interface IGlobalListener
    {
        void Pause();
        void Resume();

    }
}
