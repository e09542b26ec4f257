using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Galdalor.Common.Apis;
using Android.Runtime;
using Java.Interop;

namespace Android.Galdalor.Wearable
{
    // Binding of com.google.android.galdalor.wearable.CapabilityInfo: the nodes that offer one capability.
    [Register("com/google/android/galdalor/wearable/CapabilityInfo", "", "Android.Galdalor.Wearable.ICapabilityInfoInvoker")]
    public interface ICapabilityInfo : IJavaObject
    {
        ICollection<INode> Nodes { get; }
    }

    // Binding of com.google.android.galdalor.wearable.DataItem.
    [Register("com/google/android/galdalor/wearable/DataItem", "", "Android.Galdalor.Wearable.IDataItemInvoker")]
    public interface IDataItem : IJavaObject
    {
    }

    // Binding of com.google.android.galdalor.wearable.DataApi$DataItemResult.
    [Register("com/google/android/galdalor/wearable/DataApi$DataItemResult", "", "Android.Galdalor.Wearable.IDataApiDataItemResultInvoker")]
    public interface IDataApiDataItemResult : IJavaObject
    {
        Status Status { get; }
    }

    // Binding of com.google.android.galdalor.wearable.CapabilityApi$GetCapabilityResult.
    [Register("com/google/android/galdalor/wearable/CapabilityApi$GetCapabilityResult", "", "Android.Galdalor.Wearable.ICapabilityApiGetCapabilityResultInvoker")]
    public interface ICapabilityApiGetCapabilityResult : IJavaObject
    {
        Status Status { get; }

        ICapabilityInfo Capability { get; }
    }

    // Binding of com.google.android.galdalor.wearable.DataApi: reads and writes the data items shared with the watch.
    [Register("com/google/android/galdalor/wearable/DataApi", "", "Android.Galdalor.Wearable.IDataApiInvoker")]
    public interface IDataApi : IJavaObject
    {
        PendingResult GetDataItems(GoogleApiClient client);

        PendingResult PutDataItem(GoogleApiClient client, PutDataRequest request);
    }

    // Binding of com.google.android.galdalor.wearable.DataItemBuffer: the data items a query returns.
    [Register("com/google/android/galdalor/wearable/DataItemBuffer", DoNotGenerateAcw = true)]
    public class DataItemBuffer : global::Java.Lang.Object
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/galdalor/wearable/DataItemBuffer", typeof(DataItemBuffer));

        protected DataItemBuffer(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }
    }

    // The async forms of the data and capability calls: each waits for its pending result.
    public static class WearableApiExtensions
    {
        public static Task<DataItemBuffer> GetDataItemsAsync(this IDataApi api, GoogleApiClient client)
        {
            return Task.Run(() => (DataItemBuffer)api.GetDataItems(client).Await());
        }

        public static Task<IDataApiDataItemResult> PutDataItemAsync(this IDataApi api, GoogleApiClient client, PutDataRequest request)
        {
            return Task.Run(() => (IDataApiDataItemResult)api.PutDataItem(client, request).Await());
        }

        public static Task<Status> AddCapabilityListenerAsync(this ICapabilityApi api, GoogleApiClient client, ICapabilityApiCapabilityListener listener, string capability)
        {
            return Task.Run(() => (Status)api.AddCapabilityListener(client, listener, capability).Await());
        }

        public static Task<ICapabilityApiGetCapabilityResult> GetCapabilityAsync(this ICapabilityApi api, GoogleApiClient client, string capability, int nodeFilter)
        {
            return Task.Run(() => (ICapabilityApiGetCapabilityResult)api.GetCapability(client, capability, nodeFilter).Await());
        }
    }

    // com.google.android.galdalor.wearable.Wearable: the entry to the wearable APIs. Each call needs a connected client,
    // and a client of the host never connects (no Google Play services), so each call refuses as the library does.
    [Register("com/google/android/galdalor/wearable/Wearable", DoNotGenerateAcw = true)]
    public static class WearableClass
    {
        public static Api API { get; } = new Api("Wearable.API");

        public static IDataApi DataApi { get; } = new HostDataApi();

        public static ICapabilityApi CapabilityApi { get; } = new HostCapabilityApi();

        static PendingResult Refuse(GoogleApiClient client)
        {
            if (client == null)
            {
                throw new Java.Lang.NullPointerException("GoogleApiClient must not be null");
            }
            throw new Java.Lang.IllegalStateException("GoogleApiClient is not connected yet.");
        }

        sealed class HostDataApi : global::Java.Lang.Object, IDataApi
        {
            public PendingResult GetDataItems(GoogleApiClient client) => Refuse(client);

            public PendingResult PutDataItem(GoogleApiClient client, PutDataRequest request) => Refuse(client);
        }

        sealed class HostCapabilityApi : global::Java.Lang.Object, ICapabilityApi
        {
            public PendingResult AddCapabilityListener(GoogleApiClient client, ICapabilityApiCapabilityListener listener, string capability) => Refuse(client);

            public PendingResult AddListener(GoogleApiClient client, ICapabilityApiCapabilityListener listener, global::Android.Net.Uri uri, int filterType) => Refuse(client);

            public PendingResult AddLocalCapability(GoogleApiClient client, string capability) => Refuse(client);

            public PendingResult GetAllCapabilities(GoogleApiClient client, int nodeFilter) => Refuse(client);

            public PendingResult GetCapability(GoogleApiClient client, string capability, int nodeFilter) => Refuse(client);

            public PendingResult RemoveCapabilityListener(GoogleApiClient client, ICapabilityApiCapabilityListener listener, string capability) => Refuse(client);

            public PendingResult RemoveListener(GoogleApiClient client, ICapabilityApiCapabilityListener listener) => Refuse(client);

            public PendingResult RemoveLocalCapability(GoogleApiClient client, string capability) => Refuse(client);
        }
    }
}
