/*
 * Binds the node, message, capability and data-listener interfaces of the wearable API, along with
 * the concrete data classes DataEventBuffer, DataMap, Asset, DataMapItem and PutDataRequest. Each
 * concrete class keeps a static JniPeerMembers, calls its Java methods through keys of the form
 * name.signature and wraps returned local references as managed peers. Arguments are converted on
 * every call: strings become new Java strings and byte arrays become new Java arrays, each deleted
 * in a finally block once the call returns, while object arguments go by handle, with IntPtr.Zero
 * for null. Data read from a query goes from an IDataItem through DataMapItem.FromDataItem to its
 * DataMap, whose getters and setters read and write values by key.
 */
using System;
using Android.Gms.Common.Apis;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Wearable
{
    // Binding of com.google.android.gms.wearable.Node: a device of the wearable network.
    [Register("com/google/android/gms/wearable/Node", "", "Android.Gms.Wearable.INodeInvoker")]
    public interface INode : IJavaObject
    {
        /// <summary>
        /// ICapabilityInfo.Nodes returns values of this interface.
        /// </summary>
        string DisplayName { get; }

        string Id { get; }

        bool IsNearby { get; }
    }

    // Binding of com.google.android.gms.wearable.MessageEvent: a message received from a node.
    [Register("com/google/android/gms/wearable/MessageEvent", "", "Android.Gms.Wearable.IMessageEventInvoker")]
    public interface IMessageEvent : IJavaObject
    {
        string Path { get; }

        int RequestId { get; }

        string SourceNodeId { get; }

        byte[] GetData();
    }

    // Binding of com.google.android.gms.wearable.MessageApi$MessageListener.
    [Register("com/google/android/gms/wearable/MessageApi$MessageListener", "", "Android.Gms.Wearable.IMessageApiMessageListenerInvoker")]
    public interface IMessageApiMessageListener : IJavaObject
    {
    }

    // Binding of com.google.android.gms.wearable.MessageApi: sends messages to nodes.
    [Register("com/google/android/gms/wearable/MessageApi", "", "Android.Gms.Wearable.IMessageApiInvoker")]
    public interface IMessageApi : IJavaObject
    {
        PendingResult AddListener(GoogleApiClient client, IMessageApiMessageListener listener);

        /// <summary>
        /// Overload that also takes a Uri and an int filterType; how they narrow delivery is left
        /// to the Java implementation.
        /// </summary>
        PendingResult AddListener(GoogleApiClient client, IMessageApiMessageListener listener, global::Android.Net.Uri uri, int filterType);

        PendingResult RemoveListener(GoogleApiClient client, IMessageApiMessageListener listener);

        /// <summary>
        /// Like every call declared here, this returns a PendingResult rather than a finished
        /// result, so the caller must wait on it, as WearableApiExtensions does for the data and
        /// capability calls.
        /// </summary>
        PendingResult SendMessage(GoogleApiClient client, string nodeId, string path, byte[] data);
    }

    // Binding of com.google.android.gms.wearable.CapabilityApi$CapabilityListener.
    [Register("com/google/android/gms/wearable/CapabilityApi$CapabilityListener", "", "Android.Gms.Wearable.ICapabilityApiCapabilityListenerInvoker")]
    public interface ICapabilityApiCapabilityListener : IJavaObject
    {
    }

    // Binding of com.google.android.gms.wearable.CapabilityApi: finds the nodes that offer a capability.
    [Register("com/google/android/gms/wearable/CapabilityApi", "", "Android.Gms.Wearable.ICapabilityApiInvoker")]
    public interface ICapabilityApi : IJavaObject
    {
        /// <summary>
        /// AddCapabilityListenerAsync waits on this result and casts it to Status.
        /// </summary>
        PendingResult AddCapabilityListener(GoogleApiClient client, ICapabilityApiCapabilityListener listener, string capability);

        PendingResult AddListener(GoogleApiClient client, ICapabilityApiCapabilityListener listener, global::Android.Net.Uri uri, int filterType);

        /// <summary>
        /// AddLocalCapability and RemoveLocalCapability take only the client and a capability name.
        /// </summary>
        PendingResult AddLocalCapability(GoogleApiClient client, string capability);

        /// <summary>
        /// nodeFilter is an int passed through unchanged, as in GetCapability.
        /// </summary>
        PendingResult GetAllCapabilities(GoogleApiClient client, int nodeFilter);

        /// <summary>
        /// GetCapabilityAsync wraps this call and casts its result to
        /// ICapabilityApiGetCapabilityResult.
        /// </summary>
        PendingResult GetCapability(GoogleApiClient client, string capability, int nodeFilter);

        PendingResult RemoveCapabilityListener(GoogleApiClient client, ICapabilityApiCapabilityListener listener, string capability);

        PendingResult RemoveListener(GoogleApiClient client, ICapabilityApiCapabilityListener listener);

        PendingResult RemoveLocalCapability(GoogleApiClient client, string capability);
    }

    // Binding of com.google.android.gms.wearable.DataApi$DataListener.
    [Register("com/google/android/gms/wearable/DataApi$DataListener", "", "Android.Gms.Wearable.IDataApiDataListenerInvoker")]
    public interface IDataApiDataListener : IJavaObject
    {
        /// <summary>
        /// IDataApiDataListenerInvoker calls this from Java onDataChanged after wrapping the event
        /// buffer without taking ownership of its handle.
        /// </summary>
        void OnDataChanged(DataEventBuffer dataEvents);
    }

    // Binding of com.google.android.gms.wearable.DataEventBuffer: the data events handed to a data listener.
    [Register("com/google/android/gms/wearable/DataEventBuffer", DoNotGenerateAcw = true)]
    public class DataEventBuffer : global::Java.Lang.Object
    {
        /// <summary>
        /// Peer members for Java DataEventBuffer; no Java method of that class is bound here, so a
        /// listener gets the buffer only as a handle-backed peer.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/gms/wearable/DataEventBuffer", typeof(DataEventBuffer));

        /// <summary>
        /// Protected, so instances come only from Java handles that the runtime wraps, as in the
        /// listener callback.
        /// </summary>
        protected DataEventBuffer(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }
    }

    // Binding of com.google.android.gms.wearable.DataMap: the key/value map of a data item.
    [Register("com/google/android/gms/wearable/DataMap", DoNotGenerateAcw = true)]
    public class DataMap : global::Java.Lang.Object
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/gms/wearable/DataMap", typeof(DataMap));

        protected DataMap(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }

        [Register("getLong", "(Ljava/lang/String;J)J", "")]
        public unsafe long GetLong(string key, long defaultValue)
        {
            // The key becomes a new Java string local reference that the finally block deletes
            // even when the Java call throws, so repeated calls do not pile up local references.
            IntPtr native_key = JNIEnv.NewString(key);
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue[2];
                __args[0] = new JniArgumentValue(native_key);
                // defaultValue fills the second slot as a Java long to match
                // (Ljava/lang/String;J)J; GetLong("count", 0) sends the key and 0 and returns the
                // long that Java hands back.
                __args[1] = new JniArgumentValue(defaultValue);
                return _members.InstanceMethods.InvokeVirtualInt64Method("getLong.(Ljava/lang/String;J)J", this, __args);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_key);
            }
        }

        [Register("getStringArray", "(Ljava/lang/String;)[Ljava/lang/String;", "")]
        public unsafe string[] GetStringArray(string key)
        {
            IntPtr native_key = JNIEnv.NewString(key);
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue[1];
                __args[0] = new JniArgumentValue(native_key);
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getStringArray.(Ljava/lang/String;)[Ljava/lang/String;", this, __args);
                // JNIEnv.GetArray copies the Java String[] into a new managed string[] and takes
                // over the returned local reference.
                return (string[])JNIEnv.GetArray(__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof(string));
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_key);
            }
        }

        [Register("putLong", "(Ljava/lang/String;J)V", "")]
        public unsafe void PutLong(string key, long value)
        {
            // Same key handling as GetLong: the Java string is created before the try block and
            // freed in finally.
            IntPtr native_key = JNIEnv.NewString(key);
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue[2];
                __args[0] = new JniArgumentValue(native_key);
                __args[1] = new JniArgumentValue(value);
                _members.InstanceMethods.InvokeVirtualVoidMethod("putLong.(Ljava/lang/String;J)V", this, __args);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_key);
            }
        }

        [Register("putAsset", "(Ljava/lang/String;Lcom/google/android/gms/wearable/Asset;)V", "")]
        public unsafe void PutAsset(string key, Asset value)
        {
            IntPtr native_key = JNIEnv.NewString(key);
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue[2];
                __args[0] = new JniArgumentValue(native_key);
                // A null asset is sent to Java as a null reference.
                __args[1] = new JniArgumentValue(value == null ? IntPtr.Zero : value.Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod("putAsset.(Ljava/lang/String;Lcom/google/android/gms/wearable/Asset;)V", this, __args);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_key);
                // Keeps the Asset peer reachable until the Java call has returned, so garbage
                // collection cannot release its handle while Java is still using it.
                GC.KeepAlive(value);
            }
        }
    }

    // Binding of com.google.android.gms.wearable.Asset: a blob attached to a data item.
    [Register("com/google/android/gms/wearable/Asset", DoNotGenerateAcw = true)]
    public class Asset : global::Java.Lang.Object
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/gms/wearable/Asset", typeof(Asset));

        protected Asset(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }

        [Register("createFromBytes", "([B)Lcom/google/android/gms/wearable/Asset;", "")]
        public static unsafe Asset CreateFromBytes(byte[] assetData)
        {
            // NewArray copies the managed bytes into a new Java byte[], so a two-byte input gives
            // a two-element Java array; the local reference to it is deleted in finally after
            // createFromBytes returns.
            IntPtr native_assetData = JNIEnv.NewArray(assetData);
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue[1];
                __args[0] = new JniArgumentValue(native_assetData);
                var __rm = _members.StaticMethods.InvokeObjectMethod("createFromBytes.([B)Lcom/google/android/gms/wearable/Asset;", __args);
                // Ownership of the returned local reference passes to the Asset peer.
                return global::Java.Lang.Object.GetObject<Asset>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_assetData);
            }
        }
    }

    // Binding of com.google.android.gms.wearable.DataMapItem: a data item read as a DataMap.
    [Register("com/google/android/gms/wearable/DataMapItem", DoNotGenerateAcw = true)]
    public class DataMapItem : global::Java.Lang.Object
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/gms/wearable/DataMapItem", typeof(DataMapItem));

        protected DataMapItem(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }

        public unsafe DataMap DataMap
        {
            [Register("getDataMap", "()Lcom/google/android/gms/wearable/DataMap;", "")]
            get
            {
                // Calls Java getDataMap on every read instead of caching the DataMap.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getDataMap.()Lcom/google/android/gms/wearable/DataMap;", this, null);
                return global::Java.Lang.Object.GetObject<DataMap>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        [Register("fromDataItem", "(Lcom/google/android/gms/wearable/DataItem;)Lcom/google/android/gms/wearable/DataMapItem;", "")]
        public static unsafe DataMapItem FromDataItem(IDataItem dataItem)
        {
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue[1];
                // A null dataItem is sent as a Java null; otherwise the Handle of the interface is
                // used directly, since IDataItem extends IJavaObject.
                __args[0] = new JniArgumentValue(dataItem == null ? IntPtr.Zero : dataItem.Handle);
                var __rm = _members.StaticMethods.InvokeObjectMethod("fromDataItem.(Lcom/google/android/gms/wearable/DataItem;)Lcom/google/android/gms/wearable/DataMapItem;", __args);
                return global::Java.Lang.Object.GetObject<DataMapItem>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            finally
            {
                // Keeps the data item's peer alive until fromDataItem returns; this method creates
                // no local reference of its own, so there is nothing else to free.
                GC.KeepAlive(dataItem);
            }
        }
    }

    // Binding of com.google.android.gms.wearable.PutDataRequest: a data item to be written.
    [Register("com/google/android/gms/wearable/PutDataRequest", DoNotGenerateAcw = true)]
    public class PutDataRequest : global::Java.Lang.Object
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/gms/wearable/PutDataRequest", typeof(PutDataRequest));

        /// <summary>
        /// Only a protected constructor exists, so a PutDataRequest reaches managed code solely as
        /// a wrapped Java handle.
        /// </summary>
        protected PutDataRequest(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }
    }
}
