// Stand-in for the Java side of the Google Play services wearable data layer (com.google.android.gms.wearable) that
// Android.Gms.Wearable binds, written in C# for the stand-in's Java side (Runtime/JavaSide.cs): one paired watch.
// The host has the watch while the app's data folder holds a folder "watch" (make it to pair, remove it to unpair); a
// client of the wearable API connects then (GoogleApiClient), and fails as on a device without Wear OS otherwise. The
// watch has the app's companion app, so it offers the capability asked for. It keeps the data items put to it: one JSON
// file per item in that folder, named after the item's path, with each asset in a file beside it (<name>.<key>).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Runtime;

namespace Android.JavaSide.Wearable
{
    [JavaClass("com/google/android/gms/wearable/Wearable")]
    internal static class Wearable
    {
        [JavaMember("DataApi.Lcom/google/android/gms/wearable/DataApi;")]
        public static DataApi DataApi { get; } = new DataApi();

        [JavaMember("CapabilityApi.Lcom/google/android/gms/wearable/CapabilityApi;")]
        public static CapabilityApi CapabilityApi { get; } = new CapabilityApi();

        public static string PairedWatch(Context context)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), context.PackageName, "watch");
            return Directory.Exists(folder) ? folder : null;
        }

        // The watch's folder; a call needs a connected client, as in the library.
        public static string Watch(GoogleApiClient client)
        {
            if (client == null)
            {
                throw new Java.Lang.NullPointerException("GoogleApiClient must not be null");
            }
            return (client as GoogleApiClient.HostClient)?.WatchFolder ?? throw new Java.Lang.IllegalStateException("GoogleApiClient is not connected yet.");
        }

        public static PendingResult Done(object result) => new DonePendingResult(result);

        public static Status Success => new Status(0, "SUCCESS");

        sealed class DonePendingResult : PendingResult
        {
            readonly object _result;

            public DonePendingResult(object result)
            {
                _result = result;
            }

            public override Java.Lang.Object Await() => _result as Java.Lang.Object ?? new Java.Lang.Object(global::Android.Runtime.JavaSide.ToHandle(_result), JniHandleOwnership.DoNotTransfer);
        }
    }

    [JavaClass("com/google/android/gms/wearable/DataApi")]
    internal sealed class DataApi
    {
        [JavaMember("putDataItem.(Lcom/google/android/gms/common/api/GoogleApiClient;Lcom/google/android/gms/wearable/PutDataRequest;)Lcom/google/android/gms/common/api/PendingResult;")]
        public PendingResult PutDataItem(GoogleApiClient client, PutDataRequest request)
        {
            var file = Path.Combine(Wearable.Watch(client), request.Path.Trim('/').Replace('/', '_'));
            var json = new Dictionary<string, object> { ["path"] = request.Path };
            foreach (var entry in request.DataMap.Values)
            {
                if (entry.Value is Asset asset)
                {
                    File.WriteAllBytes(file + "." + entry.Key, asset.Data);
                }
                json[entry.Key] = entry.Value is Asset ? new { asset = Path.GetFileName(file) + "." + entry.Key } : entry.Value;
            }
            File.WriteAllText(file + ".json", JsonSerializer.Serialize(json));
            return Wearable.Done(new DataItemResult(new DataItem(request.Path, request.DataMap)));
        }

        [JavaMember("getDataItems.(Lcom/google/android/gms/common/api/GoogleApiClient;)Lcom/google/android/gms/common/api/PendingResult;")]
        public PendingResult GetDataItems(GoogleApiClient client)
        {
            var folder = Wearable.Watch(client);
            return Wearable.Done(new DataItemBuffer(Directory.GetFiles(folder, "*.json").Select(file => Read(folder, file)).ToList()));
        }

        static DataItem Read(string folder, string file)
        {
            var map = new DataMap();
            string path = null;
            foreach (var entry in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
            {
                var value = entry.Value;
                if (entry.Name == "path")
                {
                    path = value.GetString();
                    continue;
                }
                map.Values[entry.Name] = value.ValueKind switch
                {
                    JsonValueKind.Number => value.GetInt64(),
                    JsonValueKind.Array => value.EnumerateArray().Select(v => v.GetString()).ToArray(),
                    JsonValueKind.Object => new Asset(File.ReadAllBytes(Path.Combine(folder, value.GetProperty("asset").GetString()))),
                    _ => value.GetString(),
                };
            }
            return new DataItem(path, map);
        }
    }

    [JavaClass("com/google/android/gms/wearable/CapabilityApi")]
    internal sealed class CapabilityApi
    {
        /// <summary>
        /// The listener is ignored and never called, so pairing or unpairing by making or removing
        /// the folder is not reported, unlike the library, which calls a registered listener when
        /// the capability's nodes change.
        /// </summary>
        [JavaMember("addCapabilityListener.(Lcom/google/android/gms/common/api/GoogleApiClient;Lcom/google/android/gms/wearable/CapabilityApi$CapabilityListener;Ljava/lang/String;)Lcom/google/android/gms/common/api/PendingResult;")]
        public PendingResult AddCapabilityListener(GoogleApiClient client, object listener, string capability)
        {
            Wearable.Watch(client);
            return Wearable.Done(Wearable.Success);
        }

        /// <summary>
        /// Nothing was kept when the listener was added, so this only checks the client.
        /// </summary>
        [JavaMember("removeCapabilityListener.(Lcom/google/android/gms/common/api/GoogleApiClient;Lcom/google/android/gms/wearable/CapabilityApi$CapabilityListener;Ljava/lang/String;)Lcom/google/android/gms/common/api/PendingResult;")]
        public PendingResult RemoveCapabilityListener(GoogleApiClient client, object listener, string capability)
        {
            Wearable.Watch(client);
            return Wearable.Done(Wearable.Success);
        }

        /// <summary>
        /// The capability name and nodeFilter are ignored, so the one watch comes back for any
        /// capability and either filter; the library returns only nodes that advertise the
        /// capability, and only reachable ones for FILTER_REACHABLE.
        /// </summary>
        [JavaMember("getCapability.(Lcom/google/android/gms/common/api/GoogleApiClient;Ljava/lang/String;I)Lcom/google/android/gms/common/api/PendingResult;")]
        public PendingResult GetCapability(GoogleApiClient client, string capability, int nodeFilter)
        {
            Wearable.Watch(client);
            return Wearable.Done(new GetCapabilityResult(new CapabilityInfo(new[] { new Node() })));
        }
    }

    // The paired watch.
    [JavaClass("com/google/android/gms/wearable/Node")]
    internal sealed class Node
    {
        /// <summary>
        /// A fixed id for the single watch; the library gives each node its own id.
        /// </summary>
        [JavaMember("getId.()Ljava/lang/String;")]
        public string GetId() => "watch";

        /// <summary>
        /// A fixed name; the library gives the device's display name.
        /// </summary>
        [JavaMember("getDisplayName.()Ljava/lang/String;")]
        public string GetDisplayName() => "Watch";

        /// <summary>
        /// Always true here; the library reports whether the node is directly connected.
        /// </summary>
        [JavaMember("isNearby.()Z")]
        public bool IsNearby() => true;
    }

    [JavaClass("com/google/android/gms/wearable/CapabilityInfo")]
    internal sealed class CapabilityInfo
    {
        readonly Node[] _nodes;

        public CapabilityInfo(Node[] nodes)
        {
            _nodes = nodes;
        }

        /// <summary>
        /// Gives an array here, where the Java method returns a Set of nodes.
        /// </summary>
        [JavaMember("getNodes.()Ljava/util/Set;")]
        public Node[] GetNodes() => _nodes;
    }

    [JavaClass("com/google/android/gms/wearable/CapabilityApi$GetCapabilityResult")]
    internal sealed class GetCapabilityResult
    {
        readonly CapabilityInfo _capability;

        public GetCapabilityResult(CapabilityInfo capability)
        {
            _capability = capability;
        }

        /// <summary>
        /// Always success here, unlike the library, which can report a failed status.
        /// </summary>
        [JavaMember("getStatus.()Lcom/google/android/gms/common/api/Status;")]
        public Status GetStatus() => Wearable.Success;

        [JavaMember("getCapability.()Lcom/google/android/gms/wearable/CapabilityInfo;")]
        public CapabilityInfo GetCapability() => _capability;
    }

    [JavaClass("com/google/android/gms/wearable/DataApi$DataItemResult")]
    internal sealed class DataItemResult
    {
        readonly DataItem _dataItem;

        public DataItemResult(DataItem dataItem)
        {
            _dataItem = dataItem;
        }

        /// <summary>
        /// Always success here, unlike the library, which can report a failed put.
        /// </summary>
        [JavaMember("getStatus.()Lcom/google/android/gms/common/api/Status;")]
        public Status GetStatus() => Wearable.Success;

        [JavaMember("getDataItem.()Lcom/google/android/gms/wearable/DataItem;")]
        public DataItem GetDataItem() => _dataItem;
    }

    [JavaClass("com/google/android/gms/wearable/DataItem")]
    internal sealed class DataItem
    {
        public DataItem(string path, DataMap dataMap)
        {
            Path = path;
            DataMap = dataMap;
        }

        public string Path { get; }

        public DataMap DataMap { get; }
    }

    [JavaClass("com/google/android/gms/wearable/DataItemBuffer")]
    internal sealed class DataItemBuffer
    {
        readonly List<DataItem> _items;

        public DataItemBuffer(List<DataItem> items)
        {
            _items = items;
        }

        [JavaMember("getCount.()I")]
        public int GetCount() => _items.Count;

        [JavaMember("get.(I)Lcom/google/android/gms/wearable/DataItem;")]
        public DataItem Get(int index) => _items[index];
    }

    [JavaClass("com/google/android/gms/wearable/DataMapItem")]
    internal sealed class DataMapItem
    {
        readonly DataMap _dataMap;

        DataMapItem(DataMap dataMap)
        {
            _dataMap = dataMap;
        }

        [JavaMember("fromDataItem.(Lcom/google/android/gms/wearable/DataItem;)Lcom/google/android/gms/wearable/DataMapItem;")]
        public static DataMapItem FromDataItem(DataItem dataItem) => new DataMapItem(dataItem.DataMap);

        [JavaMember("getDataMap.()Lcom/google/android/gms/wearable/DataMap;")]
        public DataMap GetDataMap() => _dataMap;
    }

    [JavaClass("com/google/android/gms/wearable/DataMap")]
    internal sealed class DataMap
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        [JavaMember("getLong.(Ljava/lang/String;J)J")]
        public long GetLong(string key, long defaultValue) => Values.TryGetValue(key, out var value) && value is long l ? l : defaultValue;

        [JavaMember("getStringArray.(Ljava/lang/String;)[Ljava/lang/String;")]
        public string[] GetStringArray(string key) => Values.TryGetValue(key, out var value) ? value as string[] : null;

        [JavaMember("putLong.(Ljava/lang/String;J)V")]
        public void PutLong(string key, long value) => Values[key] = value;

        [JavaMember("putAsset.(Ljava/lang/String;Lcom/google/android/gms/wearable/Asset;)V")]
        public void PutAsset(string key, Asset value) => Values[key] = value;
    }

    [JavaClass("com/google/android/gms/wearable/Asset")]
    internal sealed class Asset
    {
        public Asset(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }

        [JavaMember("createFromBytes.([B)Lcom/google/android/gms/wearable/Asset;")]
        public static Asset CreateFromBytes(byte[] assetData) => new Asset(assetData ?? throw new ArgumentNullException(nameof(assetData)));
    }

    [JavaClass("com/google/android/gms/wearable/PutDataMapRequest")]
    internal sealed class PutDataMapRequest
    {
        readonly string _path;
        readonly DataMap _dataMap = new DataMap();

        PutDataMapRequest(string path)
        {
            _path = path;
        }

        [JavaMember("create.(Ljava/lang/String;)Lcom/google/android/gms/wearable/PutDataMapRequest;")]
        public static PutDataMapRequest Create(string path) => new PutDataMapRequest(path ?? throw new Java.Lang.NullPointerException("path must not be null"));

        [JavaMember("getDataMap.()Lcom/google/android/gms/wearable/DataMap;")]
        public DataMap GetDataMap() => _dataMap;

        // Urgent or not, the watch gets the item at once here.
        [JavaMember("setUrgent.()Lcom/google/android/gms/wearable/PutDataMapRequest;")]
        public PutDataMapRequest SetUrgent() => this;

        [JavaMember("asPutDataRequest.()Lcom/google/android/gms/wearable/PutDataRequest;")]
        public PutDataRequest AsPutDataRequest() => new PutDataRequest(_path, _dataMap);
    }

    [JavaClass("com/google/android/gms/wearable/PutDataRequest")]
    internal sealed class PutDataRequest
    {
        public PutDataRequest(string path, DataMap dataMap)
        {
            Path = path;
            DataMap = dataMap;
        }

        public string Path { get; }

        public DataMap DataMap { get; }
    }
}
