using System;
using Android.Runtime;
using Java.Interop;

namespace NorraNo.ViewPump
{
    // Binding of io.github.norrano.viewpump.FallbackViewCreator: the callback that creates a view when no interceptor does.
    [Register("io/github/norrano/viewpump/FallbackViewCreator", "", "NorraNo.ViewPump.IFallbackViewCreatorInvoker")]
    public interface IFallbackViewCreator : IJavaObject
    {
    }

    // Binding of io.github.norrano.viewpump.Interceptor$Chain: the rest of the interceptor chain.
    [Register("io/github/norrano/viewpump/Interceptor$Chain", "", "NorraNo.ViewPump.IInterceptorChainInvoker")]
    public interface IInterceptorChain : IJavaObject
    {
    }

    // Binding of io.github.norrano.viewpump.Interceptor: one step of view inflation.
    [Register("io/github/norrano/viewpump/Interceptor", "", "NorraNo.ViewPump.IInterceptorInvoker")]
    public interface IInterceptor : IJavaObject
    {
        [Register("intercept", "(Lio/github/norrano/viewpump/Interceptor$Chain;)Lio/github/norrano/viewpump/InflateResult;", "GetIntercept_Lio_github_norrano_viewpump_Interceptor_Chain_Handler:NorraNo.ViewPump.IInterceptorInvoker, NorraNo.ViewPump")]
        InflateResult Intercept(IInterceptorChain chain);
    }

    // Binding of io.github.norrano.viewpump.InflateResult: the view an interceptor hands back.
    [Register("io/github/norrano/viewpump/InflateResult", DoNotGenerateAcw = true)]
    public sealed class InflateResult : Java.Lang.Object
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("io/github/norrano/viewpump/InflateResult", typeof(InflateResult));

        internal InflateResult(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }
    }
}
