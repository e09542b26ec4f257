/*
 * Exposes the wearable data and capability Java APIs to C# code. The public interfaces declare the
 * calls, and the internal invoker classes carry them out over JNI through a static JniPeerMembers,
 * using keys of the form name.signature and wrapping each returned local reference as a managed
 * peer. WearableClass reads the Java static fields DataApi and CapabilityApi to obtain the entry
 * objects. Their calls return a PendingResult, which the WearableApiExtensions methods wait on off
 * the calling thread and then cast to the concrete result type. DataItemBuffer lets a returned
 * buffer be enumerated by index, one JNI call per item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Gms.Common.Apis;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Wearable
{
    // Binding of com.google.android.gms.wearable.CapabilityInfo: the nodes that offer one capability.
    [Register("com/google/android/gms/wearable/CapabilityInfo", "", "Android.Gms.Wearable.ICapabilityInfoInvoker")]
    public interface ICapabilityInfo : IJavaObject
    {
        /// <summary>
        /// Implemented by ICapabilityInfoInvoker, which calls Java getNodes on every read and wraps
        /// the returned java.util.Set.
        /// </summary>
        ICollection<INode> Nodes { get; }
    }

    // Binding of com.google.android.gms.wearable.DataItem.
    [Register("com/google/android/gms/wearable/DataItem", "", "Android.Gms.Wearable.IDataItemInvoker")]
    public interface IDataItem : IJavaObject
    {
    }

    // Binding of com.google.android.gms.wearable.DataApi$DataItemResult.
    [Register("com/google/android/gms/wearable/DataApi$DataItemResult", "", "Android.Gms.Wearable.IDataApiDataItemResultInvoker")]
    public interface IDataApiDataItemResult : IJavaObject
    {
        /// <summary>
        /// Read through Java getStatus in IDataApiDataItemResultInvoker; PutDataItemAsync yields an
        /// object of this interface.
        /// </summary>
        Status Status { get; }
    }

    // Binding of com.google.android.gms.wearable.CapabilityApi$GetCapabilityResult.
    [Register("com/google/android/gms/wearable/CapabilityApi$GetCapabilityResult", "", "Android.Gms.Wearable.ICapabilityApiGetCapabilityResultInvoker")]
    public interface ICapabilityApiGetCapabilityResult : IJavaObject
    {
        Status Status { get; }

        /// <summary>
        /// Each read calls Java getCapability and wraps the returned reference as an
        /// ICapabilityInfo.
        /// </summary>
        ICapabilityInfo Capability { get; }
    }

    // Binding of com.google.android.gms.wearable.DataApi: reads and writes the data items shared with the watch.
    [Register("com/google/android/gms/wearable/DataApi", "", "Android.Gms.Wearable.IDataApiInvoker")]
    public interface IDataApi : IJavaObject
    {
        /// <summary>
        /// The PendingResult completes with a Java DataItemBuffer; GetDataItemsAsync waits on it
        /// and casts the result to that class.
        /// </summary>
        PendingResult GetDataItems(GoogleApiClient client);

        PendingResult PutDataItem(GoogleApiClient client, PutDataRequest request);
    }

    // Binding of com.google.android.gms.wearable.DataItemBuffer: the data items a query returns.
    [Register("com/google/android/gms/wearable/DataItemBuffer", DoNotGenerateAcw = true)]
    public class DataItemBuffer : global::Java.Lang.Object, IEnumerable<IDataItem>
    {
        /// <summary>
        /// Peer members for the Java class; its methods are found by keys such as getCount.()I,
        /// which join the Java name and its JNI signature.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/gms/wearable/DataItemBuffer", typeof(DataItemBuffer));

        /// <summary>
        /// Used by the runtime when a Java handle is surfaced as this class; transfer says whether
        /// the new peer takes over the given reference.
        /// </summary>
        protected DataItemBuffer(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }

        /// <summary>
        /// Calls Java getCount on every read with no caching, so the value always comes from the
        /// Java buffer.
        /// </summary>
        public unsafe int Count
        {
            [Register("getCount", "()I", "")]
            get { return _members.InstanceMethods.InvokeVirtualInt32Method("getCount.()I", this, null); }
        }

        [Register("get", "(I)Lcom/google/android/gms/wearable/DataItem;", "")]
        public unsafe IDataItem Get(int index)
        {
            // One argument slot on the stack holds the int index; the local reference that Java
            // get returns is handed over to the wrapping peer with TransferLocalRef.
            JniArgumentValue* __args = stackalloc JniArgumentValue[1];
            __args[0] = new JniArgumentValue(index);
            var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("get.(I)Lcom/google/android/gms/wearable/DataItem;", this, __args);
            return global::Java.Lang.Object.GetObject<IDataItem>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }

        /// <summary>
        /// Fetches items lazily by index. The loop condition reads Count again on each step, so a
        /// buffer of three items costs four getCount calls and three get calls, for indexes 0, 1
        /// and 2; an empty buffer yields nothing after a single getCount call.
        /// </summary>
        public IEnumerator<IDataItem> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return Get(i);
            }
        }

        /// <summary>
        /// The non-generic enumerator reuses the lazy generic one.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    // The async forms of the data and capability calls: each waits for its pending result.
    public static class WearableApiExtensions
    {
        /// <summary>
        /// Task.Run moves the blocking Await onto a thread-pool thread; an exception from the Java
        /// call, from the wait or from the cast faults the returned task instead of being thrown to
        /// the caller here.
        /// </summary>
        public static Task<DataItemBuffer> GetDataItemsAsync(this IDataApi api, GoogleApiClient client)
        {
            return Task.Run(() => api.GetDataItems(client).Await().JavaCast<DataItemBuffer>());
        }

        /// <summary>
        /// Same pattern as GetDataItemsAsync, with the awaited result cast to
        /// IDataApiDataItemResult.
        /// </summary>
        public static Task<IDataApiDataItemResult> PutDataItemAsync(this IDataApi api, GoogleApiClient client, PutDataRequest request)
        {
            return Task.Run(() => api.PutDataItem(client, request).Await().JavaCast<IDataApiDataItemResult>());
        }

        /// <summary>
        /// The awaited result of adding a capability listener is cast straight to Status.
        /// </summary>
        public static Task<Status> AddCapabilityListenerAsync(this ICapabilityApi api, GoogleApiClient client, ICapabilityApiCapabilityListener listener, string capability)
        {
            return Task.Run(() => api.AddCapabilityListener(client, listener, capability).Await().JavaCast<Status>());
        }

        /// <summary>
        /// capability and nodeFilter go to GetCapability unchanged; the awaited result is cast to
        /// ICapabilityApiGetCapabilityResult.
        /// </summary>
        public static Task<ICapabilityApiGetCapabilityResult> GetCapabilityAsync(this ICapabilityApi api, GoogleApiClient client, string capability, int nodeFilter)
        {
            return Task.Run(() => api.GetCapability(client, capability, nodeFilter).Await().JavaCast<ICapabilityApiGetCapabilityResult>());
        }
    }

    // com.google.android.gms.wearable.Wearable: the entry to the wearable APIs (its static fields). Each call needs a
    // connected client.
    [Register("com/google/android/gms/wearable/Wearable", DoNotGenerateAcw = true)]
    public static class WearableClass
    {
        /// <summary>
        /// Used here only to read static fields of the Java class.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/gms/wearable/Wearable", typeof(WearableClass));

        /// <summary>
        /// Unlike the two properties below, this value is built once in managed code from a fixed
        /// name and is not read from Java.
        /// </summary>
        public static Api API { get; } = new Api("Wearable.API");

        /// <summary>
        /// Each read looks up the Java static field again and wraps its handle without taking
        /// ownership of it.
        /// </summary>
        public static IDataApi DataApi => global::Java.Lang.Object.GetObject<IDataApi>(_members.StaticFields.GetObjectValue("DataApi.Lcom/google/android/gms/wearable/DataApi;").Handle, JniHandleOwnership.DoNotTransfer);

        public static ICapabilityApi CapabilityApi => global::Java.Lang.Object.GetObject<ICapabilityApi>(_members.StaticFields.GetObjectValue("CapabilityApi.Lcom/google/android/gms/wearable/CapabilityApi;").Handle, JniHandleOwnership.DoNotTransfer);
    }

    // The invokers of the interfaces above: a Java object seen through one of them.
    [Register("com/google/android/gms/wearable/DataApi", DoNotGenerateAcw = true)]
    internal sealed class IDataApiInvoker : global::Java.Lang.Object, IDataApi
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/gms/wearable/DataApi", typeof(IDataApiInvoker));

        public IDataApiInvoker(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers => _members;

        public unsafe PendingResult GetDataItems(GoogleApiClient client)
        {
            // A null client is sent to Java as a null reference; InvokeAbstractObjectMethod is
            // used because the target method is declared on a Java interface.
            JniArgumentValue* __args = stackalloc JniArgumentValue[1];
            __args[0] = new JniArgumentValue(client == null ? IntPtr.Zero : client.Handle);
            var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod("getDataItems.(Lcom/google/android/gms/common/api/GoogleApiClient;)Lcom/google/android/gms/common/api/PendingResult;", this, __args);
            return GetObject<PendingResult>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }

        public unsafe PendingResult PutDataItem(GoogleApiClient client, PutDataRequest request)
        {
            // Two slots filled in the order of the Java signature, client first and then request;
            // either may be null and is then sent as IntPtr.Zero.
            JniArgumentValue* __args = stackalloc JniArgumentValue[2];
            __args[0] = new JniArgumentValue(client == null ? IntPtr.Zero : client.Handle);
            __args[1] = new JniArgumentValue(request == null ? IntPtr.Zero : request.Handle);
            var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod("putDataItem.(Lcom/google/android/gms/common/api/GoogleApiClient;Lcom/google/android/gms/wearable/PutDataRequest;)Lcom/google/android/gms/common/api/PendingResult;", this, __args);
            return GetObject<PendingResult>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }

    /// <summary>
    /// IDataItem declares no members, so this invoker only wraps the handle.
    /// </summary>
    [Register("com/google/android/gms/wearable/DataItem", DoNotGenerateAcw = true)]
    internal sealed class IDataItemInvoker : global::Java.Lang.Object, IDataItem
    {
        public IDataItemInvoker(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
    }

    [Register("com/google/android/gms/wearable/CapabilityInfo", DoNotGenerateAcw = true)]
    internal sealed class ICapabilityInfoInvoker : global::Java.Lang.Object, ICapabilityInfo
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/gms/wearable/CapabilityInfo", typeof(ICapabilityInfoInvoker));

        public ICapabilityInfoInvoker(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers => _members;

        /// <summary>
        /// Java getNodes returns a java.util.Set; JavaCollection wraps it, taking over the local
        /// reference, and exposes it as ICollection&lt;INode&gt;. Each read makes a new JNI call.
        /// </summary>
        public unsafe ICollection<INode> Nodes => JavaCollection<INode>.FromJniHandle(_members.InstanceMethods.InvokeAbstractObjectMethod("getNodes.()Ljava/util/Set;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
    }

    [Register("com/google/android/gms/wearable/DataApi$DataItemResult", DoNotGenerateAcw = true)]
    internal sealed class IDataApiDataItemResultInvoker : global::Java.Lang.Object, IDataApiDataItemResult
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/gms/wearable/DataApi$DataItemResult", typeof(IDataApiDataItemResultInvoker));

        public IDataApiDataItemResultInvoker(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers => _members;

        /// <summary>
        /// Calls Java getStatus on each read, so repeated reads make repeated JNI calls.
        /// </summary>
        public unsafe Status Status => GetObject<Status>(_members.InstanceMethods.InvokeAbstractObjectMethod("getStatus.()Lcom/google/android/gms/common/api/Status;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
    }

    [Register("com/google/android/gms/wearable/CapabilityApi$GetCapabilityResult", DoNotGenerateAcw = true)]
    internal sealed class ICapabilityApiGetCapabilityResultInvoker : global::Java.Lang.Object, ICapabilityApiGetCapabilityResult
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/gms/wearable/CapabilityApi$GetCapabilityResult", typeof(ICapabilityApiGetCapabilityResultInvoker));

        public ICapabilityApiGetCapabilityResultInvoker(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers => _members;

        public unsafe Status Status => GetObject<Status>(_members.InstanceMethods.InvokeAbstractObjectMethod("getStatus.()Lcom/google/android/gms/common/api/Status;", this, null).Handle, JniHandleOwnership.TransferLocalRef);

        /// <summary>
        /// Wraps the result of getCapability as ICapabilityInfo, whose Register attribute names
        /// ICapabilityInfoInvoker as the class that backs it.
        /// </summary>
        public unsafe ICapabilityInfo Capability => GetObject<ICapabilityInfo>(_members.InstanceMethods.InvokeAbstractObjectMethod("getCapability.()Lcom/google/android/gms/wearable/CapabilityInfo;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
    }
}
