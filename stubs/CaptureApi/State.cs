// Stand-in for the app's backend: the state it keeps, in memory, seeded from seed.json at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Capture.Common.Models;
using Capture.Mobile.Shared;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Transport;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WELVOTO.Mobile.Models.Transport;

namespace CaptureApi
{
    /// <summary>An error the app knows, sent as 4xx {"Message":"Area.Code"}.</summary>
    public class Fail : Exception
    {
        public readonly int Status;
        public Fail(string code, int status = 400) : base(code) { Status = status; }
    }

    /// <summary>A curriculum: its node tree (the root's TargetId is the tree id) and its attainment levels.</summary>
    public class Tree
    {
        public TargetTransportSummary Root;
        public TargetTreeInfo Info;
        public Guid Id => Root.TargetTreeId.Value;
    }

    /// <summary>One organisation and everything its devices wrote.</summary>
    public class Org
    {
        public Guid Id;
        public string RegistrationCode;
        public OrganisationDetails Details;
        public OrganisationType OrganisationType;
        public Market Market;
        public Features Features = new Features();
        public List<Guid> TargetTreeIds = new List<Guid>();
        public List<EmployeeSummary> Employees = new List<EmployeeSummary>();
        public List<MemberSummary> Members = new List<MemberSummary>();
        public List<GroupSummary> Groups = new List<GroupSummary>();
        public List<ProxySummary> Parents = new List<ProxySummary>();
        public List<DocumentSummary> Documents = new List<DocumentSummary>();
        public OrganisationPaymentProviderInfo PaymentProviderInfo = new OrganisationPaymentProviderInfo();
        public bool? TransactionFeesInclusive;
        public PaymentCard PaymentCard;
        public JObject Subscription;
        public List<PostDetail> Posts = new List<PostDetail>();
        public List<DiaryEntryBase> Diary = new List<DiaryEntryBase>();
        public List<MessageDetail> Messages = new List<MessageDetail>();
        public List<PaymentRequestSummaryItem> PaymentRequests = new List<PaymentRequestSummaryItem>();
        /// <summary>Each recurring series as asked for (its interval, count and reminder days), which the requests above don't carry.</summary>
        public List<JObject> RecurringPaymentRequests = new List<JObject>();
        public List<JObject> Payments = new List<JObject>();
        public List<PhotoBookDetail> PhotoBooks = new List<PhotoBookDetail>();
        public List<OrderDetail> Orders = new List<OrderDetail>();
        public List<JObject> SentEmails = new List<JObject>();
        public List<JObject> SentSms = new List<JObject>();
        public List<Message> Changes = new List<Message>();
        /// <summary>Told of each change: the SignalR connections of this organisation's devices.</summary>
        [JsonIgnore] public Action<Org, Message> Notify;

        public EmployeeSummary Employee(Guid userId) => Employees.FirstOrDefault(e => e.UserId == userId);
        public MemberSummary Member(Guid id) => Members.FirstOrDefault(m => m.Id == id) ?? throw new Fail("Member.NotFound", 404);

        /// <summary>Appends the item's current state to the change log and tells the connected devices.</summary>
        public void Changed(object item)
        {
            var id = (Guid)item.GetType().GetProperty("Id").GetValue(item);
            var change = new Message(JToken.FromObject(item), item.GetType().Name, Guid.NewGuid().ToString(), id);
            Changes.Add(change);
            Notify?.Invoke(this, change);
        }

        /// <summary>The changes after the given one; for an unknown or empty marker, the latest state of everything.</summary>
        public List<Message> ChangesAfter(Guid last)
        {
            var i = Changes.FindIndex(c => c.ChangeId == last.ToString());
            if (i >= 0) return Changes.Skip(i + 1).ToList();
            return Changes.GroupBy(c => (c.PayloadType, c.PayloadId)).Select(g => g.Last()).OrderBy(c => Changes.IndexOf(c)).ToList();
        }
    }

    /// <summary>The server's state: organisations, curricula, plans, devices, tokens, PINs and uploads.</summary>
    public class Store
    {
        public Config Config;
        public List<Org> Organisations = new List<Org>();
        /// <summary>The routes called, in order ("GET config"), as a server's request log has them.</summary>
        [JsonIgnore] public List<string> Served = new List<string>();
        public List<Tree> Trees = new List<Tree>();
        /// <summary>Subscription options per market name; an empty list is the free plan.</summary>
        public Dictionary<string, List<MemberSubscriptionOption>> Plans = new Dictionary<string, List<MemberSubscriptionOption>>();
        public string StripePublicKey;
        /// <summary>Seeded files (name: text, or "base64:" and the bytes), served under /files/ like the uploads.</summary>
        public Dictionary<string, string> Files = new Dictionary<string, string>();
        public Dictionary<Guid, Guid> Devices = new Dictionary<Guid, Guid>();
        public Dictionary<string, Guid> Tokens = new Dictionary<string, Guid>();
        public Dictionary<Guid, string> Pins = new Dictionary<Guid, string>();
        public Dictionary<Guid, ArtifactSummary> Artifacts = new Dictionary<Guid, ArtifactSummary>();
        public Dictionary<Guid, JObject> DeviceInfos = new Dictionary<Guid, JObject>();
        public Dictionary<Guid, string> Passwords = new Dictionary<Guid, string>();
        /// <summary>A photo book's price covers PhotoBookPages pages; each page more costs PhotoBookExtraPagePrice.</summary>
        public decimal PhotoBookPrice, PhotoBookExtraPagePrice, DeliveryFee;
        public int PhotoBookPages;
        public string Currency;
        /// <summary>Mobile numbers on the do-not-disturb register: SMS to them is refused.</summary>
        public List<string> DoNotDisturb = new List<string>();
        /// <summary>Staff mobile numbers by employee id (the read model has none).</summary>
        public Dictionary<Guid, string> StaffMobileNumbers = new Dictionary<Guid, string>();
        [JsonIgnore] public string BaseUrl;
        [JsonIgnore] public string FilesDir;

        public static Store Load(string seedFile, string baseUrl)
        {
            var s = JsonConvert.DeserializeObject<Store>(File.ReadAllText(seedFile));
            s.BaseUrl = baseUrl.TrimEnd('/');
            s.FilesDir = Path.Combine(Path.GetTempPath(), "CaptureApi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(s.FilesDir);
            s.Config.BaseUrl ??= s.BaseUrl + "/portal/{0}/";
            s.Config.AppSettings.TryAdd("TandCNurseryUrl", s.FileUrl("terms.html"));
            foreach (var f in s.Files)
            {
                var path = Path.Combine(s.FilesDir, f.Key);
                if (f.Value.StartsWith("base64:")) File.WriteAllBytes(path, Convert.FromBase64String(f.Value.Substring(7)));
                else File.WriteAllText(path, f.Value);
            }
            foreach (var o in s.Organisations)
            {
                foreach (var a in o.Documents.Select(d => d.Artifact).Concat(o.Messages.SelectMany(m => m.Attachments)).Where(a => a != null))
                {
                    a.FileSize = new FileInfo(Path.Combine(s.FilesDir, a.Url)).Length;
                    a.Url = s.FileUrl(a.Url);
                    s.Artifacts[a.Id] = a;
                }
                foreach (var a in o.Posts.SelectMany(p => p.Artifacts))
                {
                    a.FileSize = new FileInfo(Path.Combine(s.FilesDir, a.Url)).Length;
                    a.Url = s.FileUrl(a.Url);
                    foreach (var r in a.ReducedImages) (r.Url, r.FileSize) = (s.FileUrl(r.Url), new FileInfo(Path.Combine(s.FilesDir, r.Url)).Length);
                    s.Artifacts[a.Id] = a;
                }
                foreach (var x in o.Employees.Cast<object>().Concat(o.Members).Concat(o.Groups).Concat(o.Posts).Concat(o.Messages)) o.Changed(x);
            }
            return s;
        }

        public string FileUrl(string name) => $"{BaseUrl}/files/{Uri.EscapeDataString(name)}";
        public Org OrgOfDevice(Guid deviceId) => Devices.TryGetValue(deviceId, out var o) ? Organisations.First(x => x.Id == o) : null;
        public Tree Tree(Guid id) => Trees.FirstOrDefault(t => t.Id == id) ?? throw new Fail("Target.NotFound", 404);

        /// <summary>Binds a device to an organisation; a device is registered once.</summary>
        public void Register(Guid deviceId, Org org)
        {
            if (deviceId == Guid.Empty) throw new Fail("DeviceRegistration.InvalidDeviceId");
            if (Devices.ContainsKey(deviceId)) throw new Fail("DeviceRegistration.DeviceAlreadyRegistered");
            Devices[deviceId] = org.Id;
        }

        public string NewToken(Guid userId)
        {
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = userId;
            return token;
        }
    }
}
