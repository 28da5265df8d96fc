// Stand-in for the app's REST backend (https://api.../api/) and its SignalR 2 sync hub, which can't be had:
// an ASP.NET Core minimal-API program on loopback that does the real work for every endpoint the app calls,
// in memory, seeded from seed.json beside it. Start: dotnet run --project stubs/CaptureApi -- --urls http://127.0.0.1:80
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CaptureApi
{
    public enum Access { None, Device, User }

    /// <summary>One call: the organisation and user it comes from, its route values and body.</summary>
    public class Call
    {
        public Store S;
        public Org O;
        public Capture.Mobile.Shared.ReadModels.EmployeeSummary U;
        public HttpContext H;
        public string Body;
        public IFormFileCollection Files;
        public Guid G(string name) => Guid.Parse((string)H.GetRouteValue(name));
        public string R(string name) => (string)H.GetRouteValue(name);
        public string Q(string name) => H.Request.Query[name].FirstOrDefault();
        public T B<T>() => JsonConvert.DeserializeObject<T>(Body);
        public JObject J => JObject.Parse(Body);
        public Guid UserId => Guid.TryParse(H.Request.Headers["user-Id"].FirstOrDefault(), out var u) ? u : Guid.Empty;
        public Guid DeviceId => Guid.TryParse(H.Request.Headers["device-Id"].FirstOrDefault(), out var d) ? d : Guid.Empty;
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var urls = args.SkipWhile(a => a != "--urls").Skip(1).FirstOrDefault() ?? "http://127.0.0.1:80";
            Start(urls, Path.Combine(AppContext.BaseDirectory, "seed.json")).WaitForShutdown();
        }

        /// <summary>Builds and starts a server with its own state (or, after a stop, again with the state it had); dispose it to stop.</summary>
        public static WebApplication Start(string urls, string seedFile, Store state = null)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(urls);
            builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
            builder.Services.Configure<Microsoft.AspNetCore.Http.Features.FormOptions>(f => f.MultipartBodyLengthLimit = long.MaxValue);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var store = state ?? Store.Load(seedFile, urls.Split(';')[0]);
            Directory.CreateDirectory(store.FilesDir);
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            app.Lifetime.ApplicationStopped.Register(() => Directory.Delete(store.FilesDir, true));
            var hub = new SyncHub(store);
            foreach (var o in store.Organisations) o.Notify = hub.Push;
            app.MapGet("/files/{name}", (string name) =>
            {
                var path = Path.Combine(store.FilesDir, Path.GetFileName(name));
                return File.Exists(path) ? Results.File(path, "application/octet-stream") : Results.NotFound();
            });
            hub.Map(app);
            Api.Map(app, store, hub);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static IResult Json(object o) => Results.Content(JsonConvert.SerializeObject(o), "application/json");
        public static IResult Error(string message, int status = 400) => Results.Content(JsonConvert.SerializeObject(new { Message = message }), "application/json", null, status);

        /// <summary>Maps one API route: checks the caller, then runs the handler under the store's lock. A null
        /// result is an empty 200; anything else goes back as JSON.</summary>
        public static void On(this WebApplication app, Store s, string verbs, string route, Func<Call, object> handler, Access access = Access.User)
        {
            app.MapMethods("/api/" + route, verbs.Split(','), async (HttpContext h) =>
            {
                var c = new Call { S = s, H = h };
                if (h.Request.HasFormContentType) c.Files = (await h.Request.ReadFormAsync()).Files;
                else c.Body = await new StreamReader(h.Request.Body).ReadToEndAsync();
                lock (s)
                {
                    s.Served.Add(h.Request.Method + " " + route);
                    if (access != Access.None)
                    {
                        var token = h.Request.Headers["auth-token"].FirstOrDefault();
                        if (access == Access.User && token != null && s.Tokens.TryGetValue(token, out var userId))
                        {
                            c.O = s.Organisations.First(o => o.Employee(userId) != null);
                            c.U = c.O.Employee(userId);
                        }
                        else if (access == Access.Device) c.O = s.OrgOfDevice(c.DeviceId);
                        if (c.O == null) return Error("Authorization has been denied for this request.", 401);
                    }
                    try
                    {
                        var result = handler(c);
                        return result as IResult ?? (result == null ? Results.Ok() : Json(result));
                    }
                    catch (Fail f) { return Error(f.Message, f.Status); }
                }
            });
        }
    }
}
