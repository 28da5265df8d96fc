/*
 * Keeps a SignalR connection to the sync URL open and turns hub messages into sync-service
 * updates. Start builds the connection, registers handlers for three hub methods and connects if
 * the device is online. Connect checks the network and the host's reachability, calls Start when
 * no connection exists yet, and otherwise retries every 5 seconds until the connection starts.
 * Connectivity changes, closures and drops all lead back to Connect. On reaching Connected, the
 * listener joins a group keyed by partition id or device id.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Transports;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Polly;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Models.Transport;

namespace WELVOTO.Mobile.Core.Sync
{
    public class ChangeListener
    {
        private readonly ISyncService _syncService;
        private readonly string _syncUrl;
        private HubConnection _connection;
        private IHubProxy _proxy;
        /// <summary>
        /// Static, so one flag is shared by every ChangeListener instance; while it is set, another
        /// Connect call skips the retry loop and Disconnect does nothing.
        /// </summary>
        private static bool _reconnecting;

        public ChangeListener(ISyncService syncService, string syncUrl)
        {
            _syncService = syncService;
            _syncUrl = syncUrl;

            // Subscribed before Start, so an event arriving first finds _connection null and is
            // ignored below.
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
        }

        private async void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (!e.IsConnected) return;

            // Only an existing, dropped connection is reconnected here.
            if (_connection != null && _connection.State == ConnectionState.Disconnected)
            {
                await Connect();
            }
        }

        public async Task Start()
        {
            _connection = new HubConnection(_syncUrl);
            _connection.StateChanged += Connection_StateChanged;
            _connection.Closed += Connection_Closed;

            _proxy = _connection.CreateHubProxy("SyncHub");
            _proxy.On<Message>("UpdateEntity", UpdateEntity);
            _proxy.On<Message>("DeleteEntity", DeleteEntity);
            _proxy.On<Message>("Notify", Notify);

            // When offline, the connection exists but is not started; its Disconnected state lets
            // the connectivity handler start it later.
            if (!CrossConnectivity.Current.IsConnected) return;

            await Connect();

        }

        private async void Connection_Closed()
        {
            if (!CrossConnectivity.Current.IsConnected) return;
            await Connect();
        }

        private async void Connection_StateChanged(StateChange obj)
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected) return;

                // After this Connect call the state is still not Connected, so the next check
                // returns.
                if (obj.NewState == ConnectionState.Disconnected)
                {
                    await Connect();
                }

                // Groups are joined on every entry into Connected, so each reconnect requests
                // membership again.
                if (obj.NewState != ConnectionState.Connected) return;

                //If we are a parent app, join the group, otherwise join the device group
                if (DeviceSettings.Instance.IsParentApp)
                {
                    var uid = DeviceSettings.Instance.SignalRPartitionId;
                    if (uid != null && uid != Guid.Empty)
                    {
                        await _proxy.Invoke("JoinUserGroup", uid);
                    }
                }
                else
                {
                    var deviceId = DeviceSettings.Instance.DeviceId;
                    if (deviceId != Guid.Empty)
                    {
                        await _proxy.Invoke("JoinGroup", deviceId);
                    }
                }
            } catch (Exception)
            {
            }
        }

        public async Task Connect()
        {
            try
            {
                // Probes the sync host on port 80 with a 5000 ms timeout; on failure nothing
                // retries until a later event calls Connect.
                if (!CrossConnectivity.Current.IsConnected ||
                    !await CrossConnectivity.Current.IsRemoteReachable(new Uri(_syncUrl).Host, 80, 5000))
                    return;


                // Start calls Connect again, which then takes the retry branch with a non-null
                // connection.
                if (_connection == null)
                {
                    await Start();
                    return;
                }
                
                //Reconnect with an endless retry policy
                if (!_reconnecting)
                {
                    _reconnecting = true;
                    // The four listed exception types are retried after a fixed 5 second wait with
                    // no limit. A null _connection awaits a null task, which throws
                    // NullReferenceException and is also retried.
                    await Policy.Handle<HttpRequestException>().Or<HttpClientException>().Or<NullReferenceException>().Or<InvalidOperationException>()
                        .WaitAndRetryForeverAsync(attempt => TimeSpan.FromSeconds(5))
                        .ExecuteAsync(async () =>
                        {
                            try
                            {
                                await _connection?.Start();
                            }
                            catch (Exception ex) when (!(ex is HttpRequestException || ex is HttpClientException || ex is NullReferenceException || ex is InvalidOperationException))
                            {
                            }
                        });
                    _reconnecting = false;
                }
            } catch (Exception)
            {
            }
        }

        public void Disconnect()
        {
            try
            {
                // Stops only a fully connected connection that is not in the retry loop.
                if (_connection == null || _reconnecting || _connection.State != ConnectionState.Connected) return;
                _connection.Stop();
            } catch (Exception)
            {
            }
            
        }

        private async void DeleteEntity(Message msg)
        {
            try
            {
                Guid uid;
                // The payload must parse as a non-empty Guid; otherwise the message is dropped and
                // its change id is not recorded.
                if (Guid.TryParse(msg.Payload.ToString(), out uid) && uid != Guid.Empty)
                {
                    Message outMsg = new Message(null, msg.PayloadType, msg.ChangeId, uid);
                    await _syncService.UpdateFromMessage(outMsg, true);
                    // The change id is recorded only after the update completes without throwing.
                    await _syncService.UpdateLastChange(msg.ChangeId);
                }
            }
            catch (Exception)
            {
            }
        }

        private async void UpdateEntity(Message msg)
        {
            try
            {
                // Unlike DeleteEntity, the recorded change id comes from UpdateFromMessage's
                // return value, not from msg.
                string changeId = await _syncService.UpdateFromMessage(msg);
                await _syncService.UpdateLastChange(changeId);
            }
            catch (Exception)
            {
            }
        }

        private async void Notify(Message msg)
        {
            try
            {
                // No change id is recorded for notifications.
                await _syncService.UpdateFromMessage(msg);
            }
            catch (Exception)
            {
            }
        }
    }
}
