/*
 * Links the phone app to a companion watch app through the Play services Wearable API. Activate
 * builds and connects one client and then awaits a completion source that the connection callbacks
 * resolve. After connecting, it registers for changes to a capability named after the package and
 * reads that capability's current state. Capability updates record whether any node has the watch
 * app and raise SyncRequested when it becomes available. Content goes out as a UTF-8 asset in an
 * urgent data item, reads of synced ids and the timestamp scan every data item, and both throw
 * until Activate has created the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using Android.App;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Wearable;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using Java.Util.Concurrent;
using DorvaLin.Core.Watch.Connectivity;
using DorvaLin.Core.Watch.Content;
using DorvaLin.Core.Watch.Storage;
using IDataApi = Android.Gms.Wearable.IDataApi;
using JavaObject = Java.Lang.Object;
using Task = System.Threading.Tasks.Task;

namespace DorvaLin.Android.Core.Watch
{
    public class WatchConnection : JavaObject, IWatchConnection, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener, ICapabilityApiCapabilityListener
    {
        private readonly IWatchContentSerializer _watchContentSerializer;

        private static readonly ILogger Logger = LogManager.Get<WatchConnection>();

        private const string PATH_CONTENT = "/content";
        private const string PATH_INFO = "/info";
        /// <summary>
        /// Keys inside the data maps shared with the watch; SYNCED_TIMESTAMP is both written by
        /// this class and read back by it.
        /// </summary>
        const string SYNCED_PAGE_IDS = "SYNCED_PAGE_IDS";
        const string SYNCED_IMAGE_IDS = "SYNCED_IMAGE_IDS";
        const string SYNCED_TIMESTAMP = "SYNCED_TIMESTAMP";
        const string WATCH_CONTENT = "WATCH_CONTENT";
        
        private GoogleApiClient _apiClient;
        private readonly string _capabilityWatchApp;
        /// <summary>
        /// Created once and shared by all Activate calls, so later calls await the first outcome,
        /// including a false one, without reconnecting.
        /// </summary>
        private TaskCompletionSource<bool> _connectTaskCompletionSource;
        /// <summary>
        /// Written only by OnCapabilityChanged, so it stays false until the first capability result
        /// arrives.
        /// </summary>
        private bool _watchAppAvailable;
    
        public WatchConnection(IWatchContentSerializer watchContentSerializer)
        {
            _watchContentSerializer = watchContentSerializer;
            // Example: package "com.example.app" gives the capability name
            // "com_example_app_watchapp".
            _capabilityWatchApp = Application.Context.PackageName.Replace(".", "_") + "_watchapp";
        }

        /// <summary>
        /// Opens the client connection and registers this connection to the capability updates
        /// </summary>
        public async Task Activate()
        {
            // Only the first call builds and connects the client; the callbacks on this instance
            // resolve the completion source.
            if (_connectTaskCompletionSource == null)
            {
                _connectTaskCompletionSource = new TaskCompletionSource<bool>();
                _apiClient = new GoogleApiClient.Builder(Application.Context)
                    .AddApi(WearableClass.API)
                    .AddConnectionCallbacks(this)
                    .AddOnConnectionFailedListener(this)
                    .Build();

                _apiClient.Connect();
            }

            // Completes with true once connected and the capability listener is registered, or
            // false on connection or registration failure.
            await _connectTaskCompletionSource.Task;
        }

        public Task<bool> IsWatchAvailableAsync()
        {
            // Returns the last recorded capability state without querying the watch.
            return Task.FromResult(_watchAppAvailable);
        }

        public async Task<IEnumerable<string>> GetSyncedWatchPageIdsAsync()
        {
            var dataItems = await GetDataMapItemsAsync();

            // The first data item holding a non-empty array wins; the order comes from the data
            // API.
            foreach (var item in dataItems)
            {
                var syncedPages = item.DataMap.GetStringArray(SYNCED_PAGE_IDS);
                if (syncedPages != null && syncedPages.Any())
                {
                    return syncedPages;
                }
            }

            return Enumerable.Empty<string>();
        }
        
        public async Task<IEnumerable<string>> GetSyncedWatchImageIdsAsync()
        {
            var dataItems = await GetDataMapItemsAsync();

            foreach (var item in dataItems)
            {
                var syncedImages = item.DataMap.GetStringArray(SYNCED_IMAGE_IDS);
                if (syncedImages != null && syncedImages.Any())
                {
                    return syncedImages;
                }
            }

            return Enumerable.Empty<string>();
        }
        
        public async Task<DateTime?> GetSyncedTimestampAsync()
        {
            var dataItems = await GetDataMapItemsAsync();

            foreach (var item in dataItems)
            {
                // The default of -1 marks a missing timestamp; only positive tick counts are
                // accepted.
                var timestamp = item.DataMap.GetLong(SYNCED_TIMESTAMP, -1);
                if (timestamp > 0)
                {
                    // The value holds UTC ticks as written by SendWatchContentAsync, so it is
                    // rebuilt as UTC and then converted to local time.
                    return new DateTime(timestamp, DateTimeKind.Utc).ToLocalTime();
                }
            }

            return null;
        }

        private async Task<IEnumerable<DataMapItem>> GetDataMapItemsAsync()
        {
            if (_apiClient == null)
            {
                throw new WatchConnectionException("Connection was not activated.");
            }

            var items = await WearableClass.DataApi.GetDataItemsAsync(_apiClient);

            // Each data item is converted to a DataMapItem so its map fields can be read by key.
            return ((IEnumerable<IDataItem>)items).Select(DataMapItem.FromDataItem);
        }

        public async Task SendWatchContentAsync(WatchContent content)
        {
            if (_apiClient == null)
            {
                throw new WatchConnectionException("Connection was not activated.");
            }

            var serializedContent = _watchContentSerializer.SerializeWatchContent(content);

            // Every send uses the same path, so each one updates the same data item instead of
            // adding a new one.
            var putDataMapReq = PutDataMapRequest.Create(PATH_CONTENT);

            putDataMapReq.DataMap.PutAsset(WATCH_CONTENT, Asset.CreateFromBytes(System.Text.Encoding.UTF8.GetBytes(serializedContent)));
            putDataMapReq.DataMap.PutLong(SYNCED_TIMESTAMP, content.Timestamp.ToUniversalTime().Ticks);

            // Requests immediate delivery instead of letting the data layer batch the change.
            putDataMapReq.SetUrgent();

            var dataItemResult = await WearableClass.DataApi.PutDataItemAsync(_apiClient, putDataMapReq.AsPutDataRequest());
            // A failed put is only logged; the caller's task still completes normally.
            if (!dataItemResult.Status.IsSuccess)
            {
                Logger.Error("Failed to send watch content {0}", dataItemResult.Status.StatusMessage);
            }
        }

        public void OnConnected(Bundle connectionHint)
        {
            // The callback is synchronous, so the registration runs detached, and its outcome
            // reaches Activate through the completion source.
            OnConnectedAsync().Forget();
        }

        private async Task OnConnectedAsync()
        {
            try
            {
                await RegisterCapabilityListener();
            }
            catch (System.Exception e)
            {
                Logger.Warn("Failed to register capability listener: {0}", e.Message);
                // TrySetResult avoids an exception if the source was already completed by another
                // callback.
                _connectTaskCompletionSource.TrySetResult(false);
                return;
            }

            _connectTaskCompletionSource.TrySetResult(true);
        }

        public void OnConnectionFailed(ConnectionResult result)
        {
            _connectTaskCompletionSource.TrySetResult(false);

            // An unavailable API is expected on devices without Wear support, so it is not logged,
            // though Activate still receives false.
            if (result.ErrorCode != ConnectionResult.ApiUnavailable)
            {
                Logger.Warn("Failed to connect to Wearable API: {0}", result.ErrorMessage);
            }
        }

        /// <summary>
        /// Registers this instance as a capability listener and updates initial content availability
        /// </summary>
        private async Task RegisterCapabilityListener()
        {
            // The listener is added before the current state is read, so a change between the two
            // calls is still delivered.
            await WearableClass.CapabilityApi.AddCapabilityListenerAsync(_apiClient, this, _capabilityWatchApp);

            var result = await WearableClass.CapabilityApi.GetCapabilityAsync(_apiClient, _capabilityWatchApp, 0);
            if (result.Status.IsSuccess)
            {
                // The initial state goes through the same handler, so a watch that is already
                // present also raises SyncRequested.
                OnCapabilityChanged(result.Capability);
            }
        }

        public void OnConnectionSuspended(int cause)
        {
            // Stops capability updates while the connection is suspended.
            WearableClass.CapabilityApi.RemoveCapabilityListener(_apiClient, this, _capabilityWatchApp);
        }

        /// <summary>
        /// Raised when the watch app comes into reach, so it is given its content at once.
        /// </summary>
        public event EventHandler SyncRequested;

        public void OnCapabilityChanged(ICapabilityInfo capabilityInfo)
        {
            var wasAvailable = _watchAppAvailable;
            _watchAppAvailable = capabilityInfo.Nodes.Any();

            // SyncRequested fires only on a change from unavailable to available; repeated updates
            // while the app is available just log.
            if (_watchAppAvailable)
            {
                if (!wasAvailable)
                {
                    SyncRequested?.Invoke(this, EventArgs.Empty);
                }

                Logger.Info("Successfully connected to watch app");
            }
            else
            {
                Logger.Info("Watch app not available");
            }
        }
    }
}
