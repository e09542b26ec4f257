/*
 * Runs actions on Android's main thread for MainThreadDispatcherBase, detecting that thread by its
 * Looper and posting work through a Handler bound to the main looper. The static helpers route
 * through the most recently constructed instance, and create one on first use if none exists.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using DorvaLin.Core.Framework.Common.Threading;
using Build = Android.OS.Build;
using Looper = Android.OS.Looper;

namespace DorvaLin.Android.Core.Platform
{
    public class MainThreadDispatcher : MainThreadDispatcherBase
    {
        static MainThreadDispatcher _staticInstance;
        static volatile Handler _mainHandler;

        protected override bool IsMainThread
        {
            get
            {
                // Looper.IsCurrentThread exists only from API 23, so older versions compare the
                // calling thread's looper with the main one.
                if ((int)Build.VERSION.SdkInt < 23)
                {
                    return Looper.MyLooper() == Looper.MainLooper;
                }
                else
                {
                    return Looper.MainLooper.IsCurrentThread;
                }
            }
        }

        public MainThreadDispatcher()
        {
            _staticInstance = this;
        }

        protected override void BeginInvoke(Action action)
        {
            // The handler is created on first use or rebuilt if it is bound to another looper;
            // volatile makes the new reference visible to other threads.
            if (_mainHandler?.Looper != Looper.MainLooper)
            {
                _mainHandler = new Handler(Looper.MainLooper);
            }
            
            _mainHandler.Post(action);
        }

        internal static void InvokeStatic(Action action)
        {
            if (_staticInstance == null)
            {
                _staticInstance = new MainThreadDispatcher();
            }

            _staticInstance.Invoke(action);
        }

        internal static async Task<T> InvokeStaticAsync<T>(Func<T> func)
        {
            if (_staticInstance == null)
            {
                _staticInstance = new MainThreadDispatcher();
            }

            return await _staticInstance.InvokeAsync(func);
        }
    }
}
