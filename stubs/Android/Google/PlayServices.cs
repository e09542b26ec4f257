// Stand-in for the Android host API: Google Play services (availability, GoogleApiClient, ConnectionResult, Status, PendingResult); Google Play services are not installed on this host, but for the wearable API while a watch is paired (JavaSide/Wearable.cs).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Common
{
    [Register("com/google/android/gms/common/ConnectionResult", DoNotGenerateAcw = true)]
    public sealed class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ApiUnavailable = 16;

        public ConnectionResult(int statusCode)
        {
            ErrorCode = statusCode;
        }

        public int ErrorCode { get; }

        /// <summary>
        /// Derived here from two known codes; the library's ErrorMessage is only a message given at
        /// construction, so a result made from a code alone has none.
        /// </summary>
        public string ErrorMessage => ErrorCode == ApiUnavailable ? "API_UNAVAILABLE" : ErrorCode == ServiceMissing ? "SERVICE_MISSING" : null;

    }

    [Register("com/google/android/gms/common/GoogleApiAvailability", DoNotGenerateAcw = true)]
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        // Google Play services are not installed on the stand-in host.
        public virtual int IsGooglePlayServicesAvailable(Context context)
        {
            return ConnectionResult.ServiceMissing;
        }
    }
}

namespace Android.Gms.Common.Apis
{
    [Register("com/google/android/gms/common/api/Status", DoNotGenerateAcw = true)]
    public sealed class Status : Java.Lang.Object
    {
        public Status(int statusCode, string statusMessage)
        {
            StatusCode = statusCode;
            StatusMessage = statusMessage;
        }

        public int StatusCode { get; }

        public string StatusMessage { get; }

        public bool IsSuccess => StatusCode <= 0;
    }

    [Register("com/google/android/gms/common/api/Api", DoNotGenerateAcw = true)]
    public sealed class Api : Java.Lang.Object
    {
        public Api(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [Register("com/google/android/gms/common/api/PendingResult", DoNotGenerateAcw = true)]
    public abstract class PendingResult : Java.Lang.Object
    {
        protected PendingResult()
        {
        }

        protected PendingResult(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        // Blocks until the result is ready.
        public abstract Java.Lang.Object Await();
    }

    // A client of Google Play services APIs; with no Google Play services on the host, connecting fails.
    [Register("com/google/android/gms/common/api/GoogleApiClient", DoNotGenerateAcw = true)]
    public abstract class GoogleApiClient : Java.Lang.Object
    {
        protected GoogleApiClient()
        {
        }

        protected GoogleApiClient(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public abstract bool IsConnected { get; }

        public abstract void Connect();

        public abstract void Disconnect();

        [Register("com/google/android/gms/common/api/GoogleApiClient$ConnectionCallbacks", "", "Android.Gms.Common.Apis.GoogleApiClient/IConnectionCallbacksInvoker")]
        public interface IConnectionCallbacks : IJavaObject
        {
            void OnConnected(Bundle connectionHint);

            void OnConnectionSuspended(int cause);
        }

        [Register("com/google/android/gms/common/api/GoogleApiClient$OnConnectionFailedListener", "", "Android.Gms.Common.Apis.GoogleApiClient/IOnConnectionFailedListenerInvoker")]
        public interface IOnConnectionFailedListener : IJavaObject
        {
            void OnConnectionFailed(Android.Gms.Common.ConnectionResult result);
        }

        [Register("com/google/android/gms/common/api/GoogleApiClient$Builder", DoNotGenerateAcw = true)]
        public sealed class Builder : Java.Lang.Object
        {
            readonly Context _context;
            readonly List<Api> _apis = new List<Api>();
            readonly List<IConnectionCallbacks> _callbacks = new List<IConnectionCallbacks>();
            readonly List<IOnConnectionFailedListener> _failedListeners = new List<IOnConnectionFailedListener>();

            public Builder(Context context)
            {
                _context = context ?? throw new Java.Lang.NullPointerException("Null context is not permitted.");
            }

            public Builder AddApi(Api api)
            {
                _apis.Add(api);
                return this;
            }

            public Builder AddConnectionCallbacks(IConnectionCallbacks listener)
            {
                _callbacks.Add(listener);
                return this;
            }

            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener)
            {
                _failedListeners.Add(listener);
                return this;
            }

            public GoogleApiClient Build()
            {
                if (_apis.Count == 0)
                {
                    throw new Java.Lang.IllegalStateException("must call addApi() to add at least one API");
                }
                return new HostClient(_context, _apis.ToArray(), _callbacks.ToArray(), _failedListeners.ToArray());
            }
        }

        internal sealed class HostClient : GoogleApiClient
        {
            readonly Context _context;
            readonly Api[] _apis;
            readonly IConnectionCallbacks[] _callbacks;
            readonly IOnConnectionFailedListener[] _failedListeners;

            internal HostClient(Context context, Api[] apis, IConnectionCallbacks[] callbacks, IOnConnectionFailedListener[] failedListeners)
            {
                _context = context;
                _apis = apis;
                _callbacks = callbacks;
                _failedListeners = failedListeners;
                // The bindings hand the client to the Java side by its handle.
                SetHandle(Android.Runtime.JavaSide.ToHandle(this), JniHandleOwnership.DoNotTransfer);
            }

            // The paired watch's folder while connected.
            internal string WatchFolder { get; private set; }

            public override bool IsConnected => WatchFolder != null;

            // The wearable API connects while a watch is paired; the other APIs are not available without Google Play services.
            public override void Connect()
            {
                var watch = Android.JavaSide.Wearable.Wearable.PairedWatch(_context);
                if (watch != null && Array.TrueForAll(_apis, api => api.Name == "Wearable.API"))
                {
                    WatchFolder = watch;
                    foreach (var callback in _callbacks)
                    {
                        callback.OnConnected(null);
                    }
                    return;
                }
                var result = new Android.Gms.Common.ConnectionResult(Android.Gms.Common.ConnectionResult.ApiUnavailable);
                foreach (var listener in _failedListeners)
                {
                    listener.OnConnectionFailed(result);
                }
            }

            public override void Disconnect()
            {
                WatchFolder = null;
            }
        }
    }
}
