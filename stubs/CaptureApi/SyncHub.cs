// Stand-in for the backend's SignalR 2 endpoint (/signalr, hub SyncHub) that ChangeListener connects to:
// negotiate, connect over server-sent events, start, send (JoinGroup), abort and ping. Each change of an
// organisation goes to the devices of that organisation that joined, as SyncHub.UpdateEntity(Message), or
// SyncHub.Notify(Message) for a notification.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WELVOTO.Mobile.Models.Transport;

namespace CaptureApi
{
    public class SyncHub
    {
        class Connection
        {
            public Org Org;
            public int MessageId;
            public readonly Channel<object> Queue = Channel.CreateUnbounded<object>();
        }

        readonly Store _store;
        readonly ConcurrentDictionary<string, Connection> _connections = new ConcurrentDictionary<string, Connection>();

        public SyncHub(Store store) { _store = store; }

        /// <summary>Tells every device of the organisation that joined of one change.</summary>
        public void Push(Org org, Message change)
        {
            foreach (var c in _connections.Values.Where(c => c.Org == org))
                c.Queue.Writer.TryWrite(new { H = "SyncHub", M = change.PayloadType == "Notification" ? "Notify" : "UpdateEntity", A = new[] { change } });
        }

        public void Map(WebApplication app)
        {
            string[] verbs = { "GET", "POST" };
            app.MapMethods("/signalr/negotiate", verbs, (HttpContext h) =>
            {
                var token = Guid.NewGuid().ToString();
                _connections[token] = new Connection();
                return Program.Json(new
                {
                    Url = "/signalr", ConnectionToken = token, ConnectionId = token, KeepAliveTimeout = 20.0, DisconnectTimeout = 30.0,
                    ConnectionTimeout = 110.0, TryWebSockets = false, ProtocolVersion = h.Request.Query["clientProtocol"].ToString(),
                    TransportConnectTimeout = 5.0, LongPollDelay = 0.0
                });
            });
            app.MapMethods("/signalr/connect", verbs, Stream);
            // The stream's end removes the connection, so a reconnect with its token gets 400,
            // whereas a SignalR 2 server keeps a connection for the disconnect timeout.
            app.MapMethods("/signalr/reconnect", verbs, Stream);
            app.MapMethods("/signalr/start", verbs, () => Program.Json(new { Response = "started" }));
            app.MapMethods("/signalr/ping", verbs, () => Program.Json(new { Response = "pong" }));
            app.MapMethods("/signalr/abort", verbs, (HttpContext h) =>
            {
                if (_connections.TryRemove(h.Request.Query["connectionToken"].ToString(), out var c)) c.Queue.Writer.TryComplete();
                return Results.Ok();
            });
            app.MapMethods("/signalr/send", verbs, async (HttpContext h) =>
            {
                var form = QueryHelpers.ParseQuery(await new StreamReader(h.Request.Body).ReadToEndAsync());
                var call = JObject.Parse(form["data"]);
                if (!_connections.TryGetValue(h.Request.Query["connectionToken"].ToString(), out var c)) return Results.NotFound();
                // Only JoinGroup has an effect, and no hub result is returned, whereas a real hub
                // runs whichever method is named.
                if ((string)call["M"] == "JoinGroup" && Guid.TryParse((string)call["A"][0], out var deviceId))
                    lock (_store)
                    {
                        c.Org = _store.OrgOfDevice(deviceId);
                        _store.Served.Add("signalr JoinGroup");
                    }
                return Program.Json(new { I = (string)call["I"] });
            });
        }

        /// <summary>The server-sent events transport: the init frame, then each change, and a keep-alive when idle.</summary>
        async Task Stream(HttpContext h)
        {
            // Only server-sent events are served, and any other transport gets 400, whereas a
            // SignalR 2 server also offers WebSockets and long polling.
            if (h.Request.Query["transport"] != "serverSentEvents" || !_connections.TryGetValue(h.Request.Query["connectionToken"].ToString(), out var c))
            {
                h.Response.StatusCode = 400;
                return;
            }
            h.Response.ContentType = "text/event-stream";
            async Task Write(string data)
            {
                await h.Response.WriteAsync("data: " + data + "\n\n", h.RequestAborted);
                await h.Response.Body.FlushAsync(h.RequestAborted);
            }
            try
            {
                await Write("initialized");
                await Write(JsonConvert.SerializeObject(new { C = (++c.MessageId).ToString(), S = 1, M = new object[0] }));
                while (!h.RequestAborted.IsCancellationRequested)
                {
                    var wait = c.Queue.Reader.WaitToReadAsync(h.RequestAborted).AsTask();
                    if (await Task.WhenAny(wait, Task.Delay(10000, h.RequestAborted)) != wait) { await Write("{}"); continue; }
                    if (!await wait) return;
                    while (c.Queue.Reader.TryRead(out var m))
                        await Write(JsonConvert.SerializeObject(new { C = (++c.MessageId).ToString(), M = new[] { m } }));
                }
            }
            catch (OperationCanceledException) { }
            finally { _connections.TryRemove(h.Request.Query["connectionToken"].ToString(), out _); }
        }
    }
}
