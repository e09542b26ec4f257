/*
 * A Builder from InvokeBuilder gathers interceptors, Build copies them into a new ViewPump, and
 * Init makes that instance current by storing it in a static field. Separately, Wrap puts a given
 * Android context inside a new ViewPumpContextWrapper.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Inflationx.ViewPump
{
    // io.github.inflationx.viewpump.ViewPump: the interceptors that take part in view inflation, set once for the app by Init.
    [Register("io/github/inflationx/viewpump/ViewPump", DoNotGenerateAcw = true)]
    public sealed class ViewPump : Java.Lang.Object
    {
        /// <summary>
        /// Holds the instance last passed to Init; a later call replaces it, and null is stored as
        /// given.
        /// </summary>
        static ViewPump _current;

        readonly List<IInterceptor> _interceptors;

        ViewPump(List<IInterceptor> interceptors)
        {
            _interceptors = interceptors;
        }

        public static void Init(ViewPump viewPump)
        {
            _current = viewPump;
        }

        public static Builder InvokeBuilder()
        {
            return new Builder();
        }

        [Register("io/github/inflationx/viewpump/ViewPump$Builder", DoNotGenerateAcw = true)]
        public sealed class Builder : Java.Lang.Object
        {
            readonly List<IInterceptor> _interceptors = new List<IInterceptor>();

            internal Builder()
            {
            }

            public Builder AddInterceptor(IInterceptor interceptor)
            {
                // A null interceptor throws before anything is added, so the list never holds
                // null.
                _interceptors.Add(interceptor ?? throw new ArgumentNullException(nameof(interceptor)));
                return this;
            }

            public ViewPump Build()
            {
                // Copying the list means interceptors added after Build do not reach the returned
                // instance, so one builder can yield several independent ViewPumps.
                return new ViewPump(new List<IInterceptor>(_interceptors));
            }
        }
    }

    // io.github.inflationx.viewpump.ViewPumpContextWrapper: the context an activity attaches so that its inflation goes through ViewPump.
    [Register("io/github/inflationx/viewpump/ViewPumpContextWrapper", DoNotGenerateAcw = true)]
    public sealed class ViewPumpContextWrapper : ContextWrapper
    {
        ViewPumpContextWrapper(Context @base)
            : base(@base)
        {
        }

        /// <summary>
        /// Each call makes a new wrapper around the given context; nothing is cached.
        /// </summary>
        public static ContextWrapper Wrap(Context @base)
        {
            return new ViewPumpContextWrapper(@base);
        }
    }
}
