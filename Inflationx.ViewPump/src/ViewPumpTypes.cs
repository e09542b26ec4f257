using System;
using Android.Runtime;
using Java.Interop;

namespace Inflationx.ViewPump
{
    // Binding of io.github.inflationx.viewpump.FallbackViewCreator: the callback that creates a view when no interceptor does.
    [Register("io/github/inflationx/viewpump/FallbackViewCreator", "", "Inflationx.ViewPump.IFallbackViewCreatorInvoker")]
    public interface IFallbackViewCreator : IJavaObject
    {
    }

    // Binding of io.github.inflationx.viewpump.Interceptor$Chain: the rest of the interceptor chain.
    [Register("io/github/inflationx/viewpump/Interceptor$Chain", "", "Inflationx.ViewPump.IInterceptorChainInvoker")]
    public interface IInterceptorChain : IJavaObject
    {
    }

    // Binding of io.github.inflationx.viewpump.Interceptor: one step of view inflation.
    [Register("io/github/inflationx/viewpump/Interceptor", "", "Inflationx.ViewPump.IInterceptorInvoker")]
    public interface IInterceptor : IJavaObject
    {
        [Register("intercept", "(Lio/github/inflationx/viewpump/Interceptor$Chain;)Lio/github/inflationx/viewpump/InflateResult;", "GetIntercept_Lio_github_inflationx_viewpump_Interceptor_Chain_Handler:Inflationx.ViewPump.IInterceptorInvoker, Inflationx.ViewPump")]
        InflateResult Intercept(IInterceptorChain chain);
    }

    // Binding of io.github.inflationx.viewpump.InflateResult: the view an interceptor hands back.
    [Register("io/github/inflationx/viewpump/InflateResult", DoNotGenerateAcw = true)]
    public sealed class InflateResult : Java.Lang.Object
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("io/github/inflationx/viewpump/InflateResult", typeof(InflateResult));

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
