// Stand-in for the app's backend: the REST routes under /api/ that the app calls, with their real work.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Capture.Common.Models;
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Services.LocalModels.Payments;
using Capture.Mobile.Services.LocalModels.PhotoBook;
using Capture.Mobile.Shared;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Transport;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WELVOTO.Mobile.Models.Transport;

namespace CaptureApi
{
    /// <summary>
    /// Map registers the app's routes, each through a local On helper that hands the Store, verbs,
    /// route, handler and access level (Access.User unless given) to app.On, and handlers reject
    /// bad input by throwing Fail with an error key and sometimes a status code. The Post and
    /// Message helpers share one lookup of the item named by the route's id: they throw Fail when
    /// it is missing, run the change, then pass the item to Changed. Upload writes each file under
    /// the store's files folder, named by artifact id and file index, and keeps the artifact in
    /// Artifacts; the portal login, speed-test file and /api/ fallback are mapped straight on the
    /// app.
    /// </summary>
    public static class Api
    {
        static readonly object Empty = new JObject();

        public static void Map(WebApplication app, Store s, SyncHub hub)
        {
            void On(string verbs, string route, Func<Call, object> f, Access a = Access.User) => app.On(s, verbs, route, f, a);

            // Start-up, registration and login
            On("GET", "config", c =>
            {
                var o = s.OrgOfDevice(c.DeviceId);
                var d = s.Config;
                var trees = new TargetTrees();
                trees.AddRange(o?.TargetTreeIds ?? new List<Guid>());
                return new Config(d.BaseUrl, o?.OrganisationType ?? d.OrganisationType, o?.Market ?? d.Market, o?.Features ?? d.Features, trees,
                    d.AppSettings, d.RegularExpressions, d.CommissionPercent, d.CommissionAdditionalFixedAmount, d.VatPercentage, d.PlayStoreVersion, d.AppStoreVersion);
            }, Access.None);
            On("GET", "organisation/details", c => c.O.Details, Access.Device);
            On("GET", "config/listsubscriptionoptions", c =>
                s.Plans.TryGetValue(((Market)int.Parse(c.Q("market"))).ToString(), out var plans) ? plans : new List<MemberSubscriptionOption>(), Access.None);
            On("GET", "config/stripeapipublickey", c => new BaseResponse { Data = s.StripePublicKey, Success = s.StripePublicKey != null }, Access.None);
            On("POST", "organisation/registration/{code}", c =>
            {
                var org = s.Organisations.FirstOrDefault(o => string.Equals(o.RegistrationCode, c.R("code"), StringComparison.OrdinalIgnoreCase))
                    ?? throw new Fail("DeviceRegistration.UnknownRegistrationCode");
                s.Register(c.DeviceId, org);
                s.DeviceInfos[c.DeviceId] = c.J;
                return c.DeviceId.ToString();
            }, Access.None);
            Func<Call, object> createOrganisation = c =>
            {
                var r = c.J;
                if (string.IsNullOrWhiteSpace((string)r["OrganisationName"])) throw new Fail("Organisation.OrganisationNameIsBlank");
                if (string.IsNullOrWhiteSpace((string)r["Email"])) throw new Fail("Organisation.EmailIsBlank");
                if (string.IsNullOrWhiteSpace((string)r["FirstName"])) throw new Fail("Organisation.ForenameIsBlank");
                if (string.IsNullOrWhiteSpace((string)r["LastName"])) throw new Fail("Organisation.SurnameIsBlank");
                if (string.IsNullOrEmpty((string)r["Password"])) throw new Fail("User.PasswordIsBlank");
                if (s.Organisations.Any(o => string.Equals(o.Details.Url, (string)r["Url"], StringComparison.OrdinalIgnoreCase))) throw new Fail("Organisation.UrlAlreadyRegistered");
                var org = new Org
                {
                    Id = Guid.NewGuid(), OrganisationType = s.Config.OrganisationType, Market = r["Market"].ToObject<Market>(), Features = s.Config.Features, Notify = hub.Push,
                    Details = new OrganisationDetails { OrganisationName = (string)r["OrganisationName"], Url = (string)r["Url"], Email = (string)r["Email"], Telephone = (string)r["Telephone"], PostCode = (string)r["PostCode"], Reference = (string)r["Reference"] },
                };
                if (r["CardToken"] != null) org.PaymentCard = new PaymentCard { Id = (string)r["CardToken"] };
                s.Register(c.DeviceId, org);
                s.DeviceInfos[c.DeviceId] = (JObject)r["DeviceInfo"];
                s.Organisations.Add(org);
                var admin = new EmployeeSummary
                {
                    Id = Guid.NewGuid(), UserId = Guid.NewGuid(), FirstName = (string)r["FirstName"], LastName = (string)r["LastName"], Email = (string)r["Email"],
                    Username = (string)r["Email"], IsEnabled = true, IsApproved = true, Roles = { OrganisationRole.Admin }
                };
                org.Employees.Add(admin);
                s.Passwords[admin.UserId] = (string)r["Password"];
                org.Changed(admin);
                return new { OrganisationId = org.Id, UserId = admin.UserId };
            };
            On("POST", "organisation", createOrganisation, Access.None);
            On("POST", "organisation/createwithstripe", createOrganisation, Access.None);
            On("POST", "organisation/createsubscription", c =>
            {
                var org = s.Organisations.FirstOrDefault(o => o.Id == Guid.Parse(c.Q("organisationid"))) ?? throw new Fail("Organisation.NotFound");
                org.Subscription = new JObject { ["Reference"] = c.Q("subscriptiontype"), ["MemberCount"] = int.Parse(c.Q("membercount")) };
                return true;
            }, Access.None);
            On("POST", "account/Login", c =>
            {
                var pin = c.Q("pin");
                var e = c.O.Employee(c.UserId) ?? c.O.Employees.FirstOrDefault(x => s.Pins.TryGetValue(x.UserId, out var p) && p == pin);
                if (e == null || !s.Pins.TryGetValue(e.UserId, out var set) || set != pin) return new { AuthToken = (string)null, ErrorMessage = "Incorrect PIN." };
                return new { AuthToken = s.NewToken(e.UserId), e.Roles, ErrorMessage = (string)null };
            }, Access.Device);
            On("POST", "account/SetPin", c =>
            {
                var e = c.O.Employee(c.UserId) ?? c.O.Employees.SingleOrDefault(x => !x.PINSet) ?? throw new Fail("User.InvalidUserIdInHeaders");
                if (e.PINSet) throw new Fail("User.PermissionDenied");
                s.Pins[e.UserId] = c.Q("pin");
                e.PINSet = true;
                c.O.Changed(e);
                return new { AuthToken = s.NewToken(e.UserId), e.Roles, ErrorMessage = (string)null };
            }, Access.Device);
            On("POST", "account/ResetPin/{id}", c =>
            {
                var e = c.O.Employee(c.G("id")) ?? throw new Fail("User.NotFound");
                s.Pins.Remove(e.UserId);
                e.PINSet = false;
                c.O.Changed(e);
                return true;
            });
            On("GET", "organisation/employees", c => c.O.Employees.Where(e => !e.IsDeleted), Access.Device);
            On("POST", "organisation/employees/request", c =>
            {
                var r = c.J;
                if (string.IsNullOrWhiteSpace((string)r["Email"])) throw new Fail("User.EmailIsBlank");
                if (!((string)r["Email"]).Contains('@')) throw new Fail("User.EmailIsInvalid");
                if (string.IsNullOrWhiteSpace((string)r["Forename"])) throw new Fail("User.ForenameIsBlank");
                if (string.IsNullOrWhiteSpace((string)r["Surname"])) throw new Fail("User.SurnameIsBlank");
                var e = new EmployeeSummary
                {
                    Id = Guid.NewGuid(), UserId = Guid.NewGuid(), FirstName = (string)r["Forename"], LastName = (string)r["Surname"], Email = (string)r["Email"],
                    Username = (string)r["UserName"], IsEnabled = (bool)r["IsEnabled"], IsApproved = true, Salutation = r["Salutation"].ToObject<SalutationType>(),
                    Roles = r["Roles"].ToObject<List<OrganisationRole>>() ?? new List<OrganisationRole>()
                };
                c.O.Employees.Add(e);
                c.O.Changed(e);
                return e.Id;
            }, Access.Device);
            On("GET", "organisation/roles/{role:int}/employees", c => c.O.Employees.Where(e => e.Roles.Contains((OrganisationRole)int.Parse(c.R("role")))));
            On("GET", "user/{id}", c =>
            {
                var p = c.O.Parents.FirstOrDefault(x => x.UserId == c.G("id"));
                if (p != null) return new UserSummary { Id = p.UserId, OrganisationId = c.O.Id, ProxyId = p.Id, Forename = p.Forename, Surname = p.Surname, Email = p.Email, IsEnabled = true };
                var e = c.O.Employee(c.G("id")) ?? throw new Fail("User.NotFound", 404);
                return new UserSummary
                {
                    Id = e.UserId, OrganisationId = c.O.Id, EmployeeId = e.Id, Forename = e.FirstName, Surname = e.LastName, Email = e.Email, IsEnabled = e.IsEnabled,
                    IsDeleted = e.IsDeleted, PinSet = e.PINSet, Roles = e.Roles, ProfileImageArtifactId = e.Avatar?.ArtifactId
                };
            });
            On("GET", "user/{id}/profileimage", c =>
                c.O.Employee(c.G("id"))?.Avatar is Avatar a && s.Artifacts.TryGetValue(a.ArtifactId, out var art) ? art : throw new Fail("User.ProfileImageNotSet"), Access.Device);
            On("PUT", "user/acceptedTermsAndConditionsVersion", c =>
            {
                c.U.AcceptedTermsAndConditionsVersion = c.Body.Trim().Trim('"');
                c.O.Changed(c.U);
                return c.U.AcceptedTermsAndConditionsVersion;
            });
            On("PUT", "user/avatarBackgroundColor/{color}", c =>
            {
                c.U.AvatarBackgroundColor = c.R("color");
                c.O.Changed(c.U);
                return c.U.AvatarBackgroundColor;
            });

            // Organisation data and curricula
            On("GET", "organisation/members", c => c.O.Members);
            On("GET", "organisation/groups", c => c.O.Groups);
            On("GET", "groups/{id}/members", c => c.O.Members.Where(m => m.GroupIds.Contains(c.G("id"))));
            On("GET", "groups/{id}/employees", c => c.O.Employees.Where(e => e.GroupIds.Contains(c.G("id"))));
            On("GET", "member/{id}", c => c.O.Member(c.G("id")));
            On("GET", "member/{id}/achievements/{tree}", c =>
            {
                var targets = Nodes(s.Tree(c.G("tree")).Root).Select(n => n.TargetId).ToList();
                return c.O.Posts.Where(p => p.Members.ContainsKey(c.G("id"))).SelectMany(p => p.Achievements).Where(a => targets.Contains(a.TargetId));
            });
            On("GET", "documents/organisation/{id}", c => c.G("id") == c.O.Id ? c.O.Documents.Where(d => !d.IsDeleted) : throw new Fail("Organisation.PermissionDenied", 403));
            On("GET", "organisation/targettreeids", c => c.O.TargetTreeIds);
            On("GET", "organisation/targetnodes", c => c.O.TargetTreeIds.Select(id => s.Tree(id).Root));
            On("GET", "target/{id}/summary", c => s.Tree(c.G("id")).Info);
            On("GET", "target/AttainmentLevels/{id}", c => s.Tree(c.G("id")).Info.AttainmentLevels);
            On("GET", "target/defaults", c => s.Trees.Select(t => t.Root));
            On("POST", "organisation/targettree/{id}", c =>
            {
                if (!c.O.TargetTreeIds.Contains(s.Tree(c.G("id")).Id)) c.O.TargetTreeIds.Add(c.G("id"));
                return null;
            });
            On("DELETE", "organisation/targettree/{id}", c => c.O.TargetTreeIds.Remove(c.G("id")) ? null : throw new Fail("Organisation.TargetTreeNotFound"));

            // Posts
            On("GET", "organisation/listpagedposts", c =>
            {
                var desc = bool.Parse(c.Q("sortDirectionDescending"));
                var all = (desc ? c.O.Posts.OrderByDescending(p => p.DateCreated) : c.O.Posts.OrderBy(p => p.DateCreated)).ToList();
                var after = string.IsNullOrEmpty(c.Q("lastPostId")) ? 0 : all.FindIndex(p => p.Id == Guid.Parse(c.Q("lastPostId"))) + 1;
                var page = all.Skip(after).Take(int.Parse(c.Q("pageSize"))).ToList();
                return new PaginatedPostsDetail { Posts = page, TotalPostCount = all.Count, HasMore = after + page.Count < all.Count };
            });
            On("GET", "post/{id}", c => c.O.Posts.FirstOrDefault(p => p.Id == c.G("id")) ?? throw new Fail("Post.NotFound", 404));
            On("GET", "artifact/{id}", c => s.Artifacts.TryGetValue(c.G("id"), out var a) ? a : throw new Fail("Artifact.NotFound", 404));
            On("POST", "post/{id}", c =>
            {
                if (c.O.Posts.Any(p => p.Id == c.G("id"))) throw new Fail("Post.AlreadyCreated");
                var post = new PostDetail
                {
                    Id = c.G("id"), OrganisationId = c.O.Id, DateCreated = DateTime.UtcNow, CreatedByUserId = c.U.UserId, CreatedByUserDisplayName = c.U.DisplayName,
                    CreatedByUserAvatar = c.U.Avatar, Type = PostType.Observation, Artifacts = new List<ArtifactSummary>(), Members = new Dictionary<Guid, string>(),
                    Groups = new Dictionary<Guid, string>(), Comments = new List<Comment>(), LinkedObservations = new List<Guid>(), SharedWith = new List<string>(),
                    ProxyPublishOptions = new List<ProxyPublishOption>(), EmployeesToShareWith = new List<Guid>(), EmployeeGroupsToShareWith = new List<Guid>(),
                    Achievements = new List<AchievementSummary>(), UserLikes = new List<Guid>(), EmployeePublishOption = EmployeePublishOption.AllEmployees
                };
                c.O.Posts.Add(post);
                c.O.Changed(post);
                return null;
            });
            On("DELETE", "post/{id}", c =>
            {
                var post = c.O.Posts.FirstOrDefault(p => p.Id == c.G("id")) ?? throw new Fail("Post.NotCreated");
                c.O.Posts.Remove(post);
                post.WorkflowStatus = PostWorkflowStatus.NoLongerRequired;
                c.O.Changed(post);
                return null;
            });
            void Post(string verbs, string route, Action<Call, PostDetail> act) => On(verbs, "post/{id}/" + route, c =>
            {
                var post = c.O.Posts.FirstOrDefault(p => p.Id == c.G("id")) ?? throw new Fail("Post.NotCreated");
                act(c, post);
                c.O.Changed(post);
                return null;
            });
            Post("PUT", "title", (c, p) => p.Title = c.B<string>());
            Post("PUT", "notes", (c, p) => p.Notes = c.B<string>());
            Post("PUT", "nextSteps", (c, p) => p.NextSteps = c.B<string>());
            Post("PUT", "dateRecorded", (c, p) => p.DateRecorded = c.B<DateTime>().ToUniversalTime());
            Post("PUT", "workflowstatus/{status:int}", (c, p) => p.WorkflowStatus = (PostWorkflowStatus)int.Parse(c.R("status")));
            foreach (var kind in new[] { FileType.Image, FileType.Video, FileType.Audio, FileType.Document })
            {
                var route = kind.ToString().ToLower() + "artifact/{aid}";
                Post("POST", route, (c, p) =>
                {
                    if (p.Artifacts.Any(a => a.Id == c.G("aid"))) throw new Fail("Post.ArtifactAlreadyAssigned");
                    p.Artifacts.Add(Upload(c, c.G("aid"), kind));
                });
                Post("DELETE", route, (c, p) => { if (p.Artifacts.RemoveAll(a => a.Id == c.G("aid")) == 0) throw new Fail("Post.ArtifactNotAssigned"); });
            }
            Post("POST", "members/{mid}", (c, p) =>
            {
                var m = c.O.Member(c.G("mid"));
                p.Members[m.Id] = m.FullName;
                p.Groups = c.O.Groups.Where(g => p.Members.Keys.Any(g.Members.Contains)).ToDictionary(g => g.Id, g => g.GroupName);
            });
            Post("DELETE", "members/{mid}", (c, p) =>
            {
                p.Members.Remove(c.G("mid"));
                p.Groups = c.O.Groups.Where(g => p.Members.Keys.Any(g.Members.Contains)).ToDictionary(g => g.Id, g => g.GroupName);
            });
            // The app names the post's own author (PostDetailModel.ConvertToEmployeePost) and shares the post with all staff.
            Post("PUT", "employeeUserId/{uid}/ConvertToEmployeePost", (c, p) =>
            {
                if (p.ConvertedToTeacher) throw new Fail("Post.PostAlreadyConverted");
                (p.ConvertedToEmployeePostByUserId, p.ConvertedToTeacher, p.EmployeePublishOption) = (c.G("uid"), true, EmployeePublishOption.AllEmployees);
            });
            Post("POST", "LinkPost/{other}", (c, p) => { if (!p.LinkedObservations.Contains(c.G("other"))) p.LinkedObservations.Add(c.G("other")); });
            Post("DELETE", "LinkPost/{other}", (c, p) => p.LinkedObservations.Remove(c.G("other")));
            Post("POST", "comment/{cid}", (c, p) =>
            {
                if (p.Comments.Any(x => x.Id == c.G("cid"))) throw new Fail("Post.CommentAlreadyCreated");
                var comment = c.B<Comment>();
                if (string.IsNullOrWhiteSpace(comment.Body)) throw new Fail("Post.CommentBodyIsBlank");
                (comment.Id, comment.UserId, comment.UserDisplayName, comment.CreatedByUserAvatar) = (c.G("cid"), c.U.UserId, c.U.DisplayName, c.U.Avatar);
                comment.DateCreated = comment.DateUpdated = DateTime.UtcNow;
                p.Comments.Add(comment);
                Notify(c, p, p.CreatedByUserId, NotificationType.Commented);
            });
            Post("PUT", "comment/{cid}", (c, p) =>
            {
                var comment = p.Comments.FirstOrDefault(x => x.Id == c.G("cid")) ?? throw new Fail("Post.CommentNotFound");
                if (comment.UserId != c.U.UserId && p.CreatedByUserId != c.U.UserId) throw new Fail("Post.PermissionDeniedToUpdateComment");
                (comment.Body, comment.DateUpdated) = (c.B<Comment>().Body, DateTime.UtcNow);
            });
            Post("DELETE", "comment/{cid}", (c, p) => { if (p.Comments.RemoveAll(x => x.Id == c.G("cid")) == 0) throw new Fail("Post.CommentNotFound"); });
            Post("POST", "achievement/{target}/{level}", (c, p) =>
            {
                var (tree, node, parent) = s.Trees.SelectMany(t => Nodes(t.Root, null).Select(n => (t, n.node, n.parent))).FirstOrDefault(x => x.node.TargetId == c.G("target"));
                var level = tree?.Info.AttainmentLevels.FirstOrDefault(l => l.AttainmentLevelId == c.G("level")) ?? throw new Fail("Target.AttainmentLevelDoesNotExists");
                p.Achievements.RemoveAll(a => a.TargetId == node.TargetId);
                p.Achievements.Add(new AchievementSummary
                {
                    Id = Guid.NewGuid(), TargetId = node.TargetId.Value, TargetCategoryId = parent?.TargetId ?? tree.Id, TargetHeading = parent?.Name,
                    TargetSummary = node.Name, TargetSubcategory = parent?.Name, TargetTag = tree.Root.Name, Level = level
                });
            });
            Post("DELETE", "achievements/target/{target}", (c, p) => p.Achievements.RemoveAll(a => a.TargetId == c.G("target")));
            Post("POST", "sharewithemployees/employees/{eid}", (c, p) =>
            {
                var e = c.O.Employees.FirstOrDefault(x => x.Id == c.G("eid")) ?? throw new Fail("Post.EmployeeNotFound");
                if (p.EmployeesToShareWith.Contains(e.Id)) throw new Fail("Post.EmployeeShareAlreadyAssigned");
                p.EmployeesToShareWith.Add(e.Id);
                p.EmployeePublishOption = p.EmployeePublishOption & ~EmployeePublishOption.AllEmployees | EmployeePublishOption.IndividualEmployees;
                Notify(c, p, e.UserId, NotificationType.Shared);
            });
            Post("DELETE", "sharewithemployees/employees/{eid}", (c, p) =>
            {
                p.EmployeesToShareWith.Remove(c.G("eid"));
                if (p.EmployeesToShareWith.Count == 0) p.EmployeePublishOption &= ~EmployeePublishOption.IndividualEmployees;
            });
            Post("POST", "sharewithemployees/groups/{gid}", (c, p) =>
            {
                if (p.EmployeeGroupsToShareWith.Contains(c.G("gid"))) throw new Fail("Post.GroupShareAlreadyAssigned");
                p.EmployeeGroupsToShareWith.Add(c.G("gid"));
                p.EmployeePublishOption = p.EmployeePublishOption & ~EmployeePublishOption.AllEmployees | EmployeePublishOption.EmployeesInGroup;
                foreach (var e in c.O.Employees.Where(e => e.GroupIds.Contains(c.G("gid")))) Notify(c, p, e.UserId, NotificationType.Shared);
            });
            Post("DELETE", "sharewithemployees/groups/{gid}", (c, p) =>
            {
                p.EmployeeGroupsToShareWith.Remove(c.G("gid"));
                if (p.EmployeeGroupsToShareWith.Count == 0) p.EmployeePublishOption &= ~EmployeePublishOption.EmployeesInGroup;
            });
            Post("POST", "sharewithemployees/allemployees", (c, p) => p.EmployeePublishOption = EmployeePublishOption.AllEmployees);
            Post("PUT", "sharewithproxies", (c, p) => p.ShareWithAllProxies = true);
            Post("DELETE", "sharewithproxies", (c, p) => p.ShareWithAllProxies = false);
            On("PUT", "user/{like}UserLike/{id}/{type:int}", c =>
            {
                var post = c.O.Posts.FirstOrDefault(p => p.Id == c.G("id")) ?? throw new Fail("Post.NotCreated");
                c.U.Likes ??= new Dictionary<Guid, ItemType>();
                post.UserLikes.Remove(c.U.UserId);
                c.U.Likes.Remove(post.Id);
                if (c.R("like") == "Add")
                {
                    post.UserLikes.Add(c.U.UserId);
                    c.U.Likes[post.Id] = (ItemType)int.Parse(c.R("type"));
                }
                c.O.Changed(post);
                c.O.Changed(c.U);
                return null;
            });

            // Daily diary
            DiaryEntryBase Entry(Call c) => c.O.Diary.FirstOrDefault(d => d.Id == c.G("e") && d.OrganisationMemberId == c.G("m") && !d.IsDeleted) ?? throw new Fail("Diary.Entry.NotCreated");
            On("GET", "diary/{m}/entries", c => c.O.Diary.Where(d => d.OrganisationMemberId == c.G("m") && !d.IsDeleted));
            On("GET", "diary/{m}/entries/dateRange", c =>
            {
                DateTime from = DateTime.Parse(c.Q("startDate")), to = DateTime.Parse(c.Q("endDate")).AddDays(1);
                return c.O.Diary.Where(d => d.OrganisationMemberId == c.G("m") && !d.IsDeleted && d.DateRecorded >= from && d.DateRecorded < to).OrderBy(d => d.DateRecorded);
            });
            foreach (var type in new[] { typeof(DiaryGeneralEntry), typeof(DiaryArrivalEntry), typeof(DiaryDepartureEntry), typeof(DiaryFoodEntry), typeof(DiarySleepEntry), typeof(DiaryNappyEntry) })
                On("POST", "diary/{m}/entries/" + type.Name.Substring(5, type.Name.Length - 10).ToLower(), c =>
                {
                    var entry = (DiaryEntryBase)Activator.CreateInstance(type);
                    JsonConvert.PopulateObject(c.Body, entry);
                    (entry.Id, entry.OrganisationMemberId, entry.CreatedByUserId, entry.DateCreated) = ((Guid)c.J["EntryId"], c.O.Member(c.G("m")).Id, c.U.UserId, DateTime.UtcNow);
                    if (entry.Id == Guid.Empty) throw new Fail("Diary.Entry.EntryIdNotValid");
                    if (c.O.Diary.Any(d => d.Id == entry.Id)) throw new Fail("Diary.Entry.AlreadyCreated");
                    entry.DateRecorded = entry.DateRecorded.ToUniversalTime();
                    c.O.Diary.Add(entry);
                    return Empty;
                });
            foreach (var (route, property) in new[] { ("general/{e}/description", "Description"), ("food/{e}/quantity", "FoodQuantity"), ("food/{e}/description", "Description"),
                ("sleep/{e}/duration", "DurationMinutes"), ("nappy/{e}/state", "NappyState"), ("{e}/dateRecorded", "DateRecorded") })
                On("PUT", "diary/{m}/entries/" + route, c =>
                {
                    var entry = Entry(c);
                    var pi = entry.GetType().GetProperty(property) ?? throw new Fail("Diary.Entry.EntryIdNotValid");
                    var value = JsonConvert.DeserializeObject(c.Body, pi.PropertyType);
                    pi.SetValue(entry, value is DateTime t ? t.ToUniversalTime() : value);
                    return route.StartsWith("general") ? value : Empty;
                });
            On("DELETE", "diary/{m}/entries/{e}", c => { Entry(c).IsDeleted = true; return Empty; });
            On("POST", "diary/{m}/entries/general/{e}/attachments/{aid}", c =>
            {
                var entry = Entry(c) as DiaryGeneralEntry ?? throw new Fail("Diary.Entry.EntryIdNotValid");
                entry.Attachments.Add(Upload(c, c.G("aid"), FileType.Unknown));
                return null;
            });
            On("DELETE", "diary/{m}/entries/general/{e}/attachments/{aid}", c =>
            {
                ((DiaryGeneralEntry)Entry(c)).Attachments.RemoveAll(a => a.Id == c.G("aid"));
                return Empty;
            });

            // Messaging
            On("GET", "message", c => c.O.Messages.Where(m => !m.IsDeleted && (m.AuthorUserId == c.U.UserId || m.Recipients.Any(r => r.UserId == c.U.UserId))));
            On("GET", "message/organisation", c => c.O.Messages.Where(m => !m.IsDeleted));
            MessageDetail NewMessage(Call c, Guid id, MessageType type)
            {
                if (c.O.Messages.Any(m => m.Id == id)) throw new Fail("Message.AlreadyCreated");
                var m = new MessageDetail
                {
                    Id = id, MessageType = type, AuthorUserId = c.U.UserId, AuthorUserDisplayName = c.U.DisplayName, AuthorUserType = MessageUserType.Employee,
                    SourceOrganisationId = c.O.Id, SourceOrganisationDisplayName = c.O.Details.OrganisationName, DateCreated = DateTime.UtcNow,
                    Questionset = new QuestionSet(), Attachments = new List<ArtifactSummary>()
                };
                c.O.Messages.Add(m);
                c.O.Changed(m);
                return m;
            }
            On("POST", "message", c => { var r = c.J; NewMessage(c, (Guid)r["MessageId"], r["MessageType"].ToObject<MessageType>()); return null; });
            On("POST", "message/{id}/reply/{rid}", c =>
            {
                var original = c.O.Messages.FirstOrDefault(m => m.Id == c.G("id")) ?? throw new Fail("Message.NotCreated");
                var reply = NewMessage(c, c.G("rid"), MessageType.Message);
                reply.OriginalMessageId = original.Id;
                reply.SubjectText = original.SubjectText;
                reply.Recipients.Add(new MessageRecipient { UserId = original.AuthorUserId, IsEmployee = original.AuthorUserType != MessageUserType.Proxy });
                foreach (var r in original.Recipients.Where(r => r.UserId == c.U.UserId)) r.RepliedId = reply.Id;
                c.O.Changed(original);
                return null;
            });
            void Message(string verbs, string route, Action<Call, MessageDetail> act) => On(verbs, "message/{id}" + route, c =>
            {
                var m = c.O.Messages.FirstOrDefault(x => x.Id == c.G("id")) ?? throw new Fail("Message.NotCreated");
                act(c, m);
                c.O.Changed(m);
                return null;
            });
            Message("PUT", "/subject", (c, m) => m.SubjectText = c.B<string>());
            Message("PUT", "/body", (c, m) => m.BodyText = c.B<string>());
            Message("PUT", "/messagetype", (c, m) => m.MessageType = c.B<MessageType>());
            Message("POST", "/employee/{eid}", (c, m) =>
            {
                var e = c.O.Employees.FirstOrDefault(x => x.Id == c.G("eid")) ?? throw new Fail("Message.EmployeeNotFound");
                if (!m.Employees.Contains(e.Id)) m.Employees.Add(e.Id);
            });
            Message("DELETE", "/employee/{eid}", (c, m) => m.Employees.Remove(c.G("eid")));
            Message("PUT", "/member/{mid}", (c, m) => { if (!m.Members.Contains(c.G("mid"))) m.Members.Add(c.O.Member(c.G("mid")).Id); });
            Message("DELETE", "/member/{mid}", (c, m) => m.Members.Remove(c.G("mid")));
            foreach (var (kind, type) in new[] { ("freeform", typeof(Question_Freeform)), ("numeric", typeof(Question_Numeric)), ("multiplechoice", typeof(Question_MultipleChoice)),
                ("multipleselect", typeof(Question_MultipleSelect)), ("yesno", typeof(Question_YesNo)) })
            {
                Message("PUT", "/" + kind + "question", (c, m) =>
                {
                    var q = (IQuestion)JsonConvert.DeserializeObject(c.Body, type);
                    if (m.Questionset.QuestionList.Any(x => x.Key == q.QuestionId)) m.Questionset.Remove(q.QuestionId);
                    m.Questionset.Add(q);
                });
            }
            Message("DELETE", "/question/{qid}", (c, m) =>
            {
                if (!m.Questionset.QuestionList.Any(x => x.Key == c.G("qid"))) throw new Fail("Message.NotFound");
                m.Questionset.Remove(c.G("qid"));
            });
            Message("PUT", "/send", (c, m) =>
            {
                var users = c.O.Employees.Where(e => m.Employees.Contains(e.Id)).Select(e => (e.UserId, true))
                    .Concat(c.O.Parents.Where(p => p.ProxyMembers.Any(m.Members.Contains)).Select(p => (p.UserId, false)));
                foreach (var (user, employee) in users.Distinct().Where(u => !m.Recipients.Any(r => r.UserId == u.UserId)))
                    m.Recipients.Add(new MessageRecipient { UserId = user, IsEmployee = employee });
                if (m.Recipients.Count == 0) throw new Fail("Message.NoRecipientsSpecified");
                (m.DateSent, m.ReadOnly) = (DateTime.UtcNow, true);
            });
            Message("PUT", "/read", (c, m) => { foreach (var r in m.Recipients.Where(r => r.UserId == c.U.UserId)) r.Read = true; });
            Message("POST", "/attachment/{aid}/{type:int}", (c, m) => m.Attachments.Add(Upload(c, c.G("aid"), (FileType)int.Parse(c.R("type")))));
            Message("DELETE", "", (c, m) => m.IsDeleted = true);
            Message("PUT", "/{kind}question/{qid}/answer", (c, m) =>
            {
                var question = m.Questionset.QuestionList.FirstOrDefault(q => q.Key == c.G("qid"));
                if (question.Key != c.G("qid")) throw new Fail("Message.NotFound");
                T Answer<T>(T a) where T : QuestionResponse_Base
                {
                    (a.UserId, a.ReplyId, a.QuestionId, a.QuestionType) = (c.U.UserId, m.Id, question.Key, question.Value);
                    return a;
                }
                switch (c.R("kind").ToLower())
                {
                    case "freeform": m.Responses_Freeform.Add(Answer(new QuestionResponse_Freeform { ResponseText = c.B<string>() })); break;
                    case "multiplechoice": m.Responses_MultipleChoice.Add(Answer(new QuestionResponse_MultipleChoice { ResponseId = c.B<Guid>() })); break;
                    case "multipleselect": m.Responses_MultipleSelect.Add(Answer(new QuestionResponse_MultipleSelect { Responses = c.B<List<Guid>>() })); break;
                    case "yesno": m.Responses_YesNo.Add(Answer(new QuestionResponse_YesNo { ResponseValue = c.B<bool>() })); break;
                    case "numeric": m.Responses_Numeric.Add(Answer(new QuestionResponse_Numeric { ResponseValue = c.B<int>() })); break;
                    default: throw new Fail("Message.NotFound");
                }
            });

            // SMS and e-mail to parents and staff
            On("POST", "smsemail/SendEmail", c =>
            {
                var r = c.B<EmailMessage>();
                var to = Parents(c.O, r.AllStudents, r.Members, r.Groups).Select(p => p.Email)
                    .Concat(c.O.Employees.Where(e => r.AllTeachers || (r.Teachers ?? new List<Guid>()).Contains(e.Id)).Select(e => e.Email)).Where(a => !string.IsNullOrEmpty(a)).Distinct().ToList();
                if (to.Count == 0) return new EmailResponse { Message = "No recipients with an e-mail address." };
                c.O.SentEmails.Add(new JObject { ["Request"] = c.J, ["To"] = JArray.FromObject(to), ["Date"] = DateTime.UtcNow, ["UserId"] = c.U.UserId });
                return new EmailResponse { Message = "Email sent successfully..!" };
            });
            On("POST", "smsemail/SendSms", c =>
            {
                var r = c.B<SmsMessage>();
                var members = c.O.Members.Where(m => r.AllStudents || (r.Members ?? new List<Guid>()).Contains(m.Id) || m.GroupIds.Any((r.Groups ?? new List<Guid>()).Contains));
                var numbers = members.Select(m => (id: m.Id, number: c.O.Parents.FirstOrDefault(p => p.ProxyMembers.Contains(m.Id))?.MobileNumber))
                    .Concat(c.O.Employees.Where(e => r.AllTeachers || (r.Teachers ?? new List<Guid>()).Contains(e.Id)).Select(e => (id: e.Id, number: s.StaffMobileNumbers.GetValueOrDefault(e.Id)))).ToList();
                var errors = numbers.Where(n => !Regex.IsMatch(n.number ?? "", @"^\+?\d{10,15}$") || s.DoNotDisturb.Contains(n.number))
                    .GroupBy(n => s.DoNotDisturb.Contains(n.number) ? SmsError.DoNotDisturb : SmsError.InvalidNumber).ToDictionary(g => g.Key, g => g.Select(n => n.id).ToList());
                var to = numbers.Where(n => !errors.Values.Any(ids => ids.Contains(n.id))).Select(n => n.number).Distinct().ToList();
                if (to.Count > 0) c.O.SentSms.Add(new JObject { ["Request"] = c.J, ["To"] = JArray.FromObject(to), ["Date"] = DateTime.UtcNow, ["UserId"] = c.U.UserId });
                return new SmsResponse { Success = to.Count > 0, Message = to.Count > 0 ? $"SMS sent to {to.Count} numbers." : "No recipients with a mobile number.", Errors = errors };
            });

            // Payments
            object Request(Call c, List<Guid> memberIds, Func<int, DateTime> due, int count, CreatePaymentRequest r)
            {
                var failed = new List<Guid>();
                foreach (var id in memberIds)
                {
                    if (!c.O.Members.Any(m => m.Id == id) || !c.O.Parents.Any(p => p.ProxyMembers.Contains(id))) { failed.Add(id); continue; }
                    for (int i = 0; i < count; i++)
                        c.O.PaymentRequests.Add(new PaymentRequestSummaryItem
                        {
                            Id = Guid.NewGuid(), PersonaType = PaymentPersona.OrganisationMember, PersonaId = id, Description = r.Description, DateCreated = DateTime.UtcNow,
                            DatePaymentDue = due(i), Amount = r.Amount, Notes = r.Notes, PaymentRequestStatus = PaymentRequestStatus.Pending, ItemisedCosts = r.ItemisedCosts,
                            Message = r.Message, InclusiveOfTransactionFees = c.O.TransactionFeesInclusive, CommissionPercent = s.Config.CommissionPercent,
                            CommissionAdditionalFixedAmount = s.Config.CommissionAdditionalFixedAmount
                        });
                }
                return new Response { Message = failed.Count == 0 ? null : string.Join(",", failed) };
            }
            On("POST", "paymentrequest/members", c =>
            {
                var r = c.B<CreatePaymentRequestForMembers>();
                return Request(c, r.OrganisationMemberIds, i => r.DatePaymentDue, 1, r);
            });
            On("POST", "paymentrequest/members/recurring", c =>
            {
                var r = c.B<CreateRecurringPaymentRequestForMembers>();
                c.O.RecurringPaymentRequests.Add(c.J);
                Func<int, DateTime> due = r.RecurringPaymentInterval switch
                {
                    PaymentInterval.Weekly => i => r.DatePaymentDue.AddDays(7 * i),
                    PaymentInterval.Quarterly => i => r.DatePaymentDue.AddMonths(3 * i),
                    PaymentInterval.Annually => i => r.DatePaymentDue.AddYears(i),
                    _ => i => r.DatePaymentDue.AddMonths(i)
                };
                return Request(c, r.OrganisationMemberIds, due, Math.Max(1, r.NumberofRecurringPayments), r);
            });
            On("GET", "paymentrequest/organisation", c => c.O.PaymentRequests);
            On("POST", "payment/memberManualPayment", c =>
            {
                var r = c.J;
                var request = c.O.PaymentRequests.FirstOrDefault(p => p.Id == (Guid)r["PaymentRequestId"]) ?? throw new Fail("PaymentRequest.NotFound");
                if (request.PersonaId != (Guid)r["OrganisationMemberId"]) throw new Fail("PaymentRequest.PaymentNotFoundForMember");
                if (request.PaymentRequestStatus == PaymentRequestStatus.Paid) throw new Fail("PaymentRequest.NotAwaitingPayment");
                if (string.IsNullOrWhiteSpace((string)r["Reference"])) throw new Fail("PaymentRequest.ReferenceIsBlank");
                request.PaymentRequestStatus = PaymentRequestStatus.Paid;
                c.O.Payments.Add(r);
                return null;
            });
            On("GET", "organisation/PaymentProviderInfo", c => c.O.PaymentProviderInfo);
            On("GET", "organisation/istransactionfeesinclusive", c => Program.Json(c.O.TransactionFeesInclusive));
            On("GET", "organisation/getpaymentproviderpaymentcard", c => c.O.PaymentCard);
            On("GET", "organisation/getpaymentproviderpaymentcardSca", c => c.O.PaymentCard);
            On("POST", "organisation/setpaymentproviderpaymentCard/{token}", c => { c.O.PaymentCard = new PaymentCard { Id = c.R("token") }; return null; });
            On("POST", "organisation/setpaymentproviderpaymentMethod/{pm}", c => { c.O.PaymentCard = new PaymentCard { Id = c.R("pm") }; return null; });

            // Photo books and orders
            On("POST", "photobook/createphotobook", c =>
            {
                var r = c.B<CreateNewPhotoBook>();
                if (!c.U.Roles.Contains(OrganisationRole.PhotoBook)) throw new Fail("PhotoBook.PermissionDenied", 403);
                if (r.MembersPhotoBookIds == null || r.MembersPhotoBookIds.Count == 0) throw new Fail("PhotoBook.NoMemberAdded");
                foreach (var m in r.MembersPhotoBookIds.Keys) c.O.Member(m);
                if (string.IsNullOrWhiteSpace(r.Title)) throw new Fail("PhotoBook.TitleIsBlank");
                if (r.DateTo < r.DateFrom) throw new Fail("PhotoBook.DateRangeIsNotValid");
                return r.MembersPhotoBookIds.Select(pair =>
                {
                    var images = c.O.Posts.Where(p => p.Members.ContainsKey(pair.Key) && p.DateRecorded >= r.DateFrom && p.DateRecorded < r.DateTo.Date.AddDays(1))
                        .SelectMany(p => p.Artifacts).Where(a => a.FileType == FileType.Image).ToList();
                    if (images.Count == 0) return new CreatePhotoBookResponse { MemberIds = new List<Guid> { pair.Key }, Success = false, Message = "PhotoBook.NoAvailablePosts" };
                    var book = c.O.PhotoBooks.FirstOrDefault(b => b.Id == pair.Value) ?? new PhotoBookDetail { Id = pair.Value ?? Guid.NewGuid(), DateCreated = DateTime.UtcNow, CreatedByUserId = c.U.UserId };
                    (book.Title, book.MemberIds, book.DateFrom, book.DateTo, book.IncludeObservationTitle, book.IncludeObservationNotes) =
                        (r.Title, new List<Guid> { pair.Key }, r.DateFrom, r.DateTo, r.IncludeObservationTitle, r.IncludeObservationNotes);
                    (book.PdfPageCount, book.BookPrice, book.ExtraPagesPrice, book.IsEditable, book.IsModifiable) = (images.Count, s.PhotoBookPrice, Math.Max(0, images.Count - s.PhotoBookPages) * s.PhotoBookExtraPagePrice, true, true);
                    book.PreviewImageArtifacts = images.Select((a, i) => new KeyValuePair<int, ArtifactSummary>(i + 1, a)).ToList();
                    if (!c.O.PhotoBooks.Contains(book)) c.O.PhotoBooks.Add(book);
                    c.O.Changed(book);
                    return new CreatePhotoBookResponse { MemberIds = book.MemberIds, PhotoBookId = book.Id, Success = true };
                }).ToList();
            });
            On("GET", "photobook/listorganisationphotobooks", c => c.O.PhotoBooks.Where(b => !b.IsArchived));
            On("GET", "photobook/listorderphotobooks/{id}", c => c.O.PhotoBooks.Where(b => Order(c).Products.Any(p => p.ProductId == b.Id)));
            On("GET", "order/listorders", c => c.O.Orders);
            On("POST", "order/createorder", c =>
            {
                var r = c.J;
                var id = (Guid)r["OrderId"];
                if (c.O.Orders.Any(o => o.Id == id)) throw new Fail("OrderError.AlreadyCreated");
                var type = r["ProductType"].ToObject<ProductType>();
                var books = r["ProductIds"].ToObject<List<Guid>>().Select(p => c.O.PhotoBooks.FirstOrDefault(b => b.Id == p) ?? throw new Fail("OrderError.ProductNotFound")).ToList();
                if (books.Count == 0) throw new Fail("OrderError.ProductNotSpecified");
                var price = books.Sum(b => b.BookPrice + b.ExtraPagesPrice);
                c.O.Orders.Add(new OrderDetail
                {
                    Id = id, CreatedByUserId = c.U.UserId, CreatedDate = DateTime.UtcNow, OrderStatus = OrderStatus.Created, Products = books.Select(b => new ProductItem(b.Id, type, 1)).ToList(),
                    DeliveryFee = s.DeliveryFee, PriceExcludingVat = price, Vat = Math.Round((price + s.DeliveryFee) * s.Config.VatPercentage / 100, 2)
                });
                return id;
            });
            On("POST", "order/addaddressfororder/{id}", c =>
            {
                var a = c.B<AddressDetails>();
                if (string.IsNullOrWhiteSpace(a.FirstName)) throw new Fail("OrderError.FirstNameIsBlank");
                if (string.IsNullOrWhiteSpace(a.AddressPostalCode)) throw new Fail("OrderError.AddressPostalCodeIsBlank");
                Order(c).AddressDetails = a;
                return true;
            });
            On("GET", "order/{id}/getorder", c => Order(c));
            On("POST", "order/{id}/finaliseorder", c =>
            {
                var order = Order(c);
                if (order.AddressDetails == null) throw new Fail("OrderError.AddressNotSpecified");
                var amount = order.PriceExcludingVat + order.Vat + order.DeliveryFee;
                var request = new PaymentRequestSummaryItem
                {
                    Id = Guid.NewGuid(), PersonaType = PaymentPersona.Organisation, PersonaId = c.O.Id, Description = c.Q("paymentDescription"), DateCreated = DateTime.UtcNow,
                    Amount = amount, PaymentRequestStatus = PaymentRequestStatus.Pending, OrderId = order.Id
                };
                c.O.PaymentRequests.Add(request);
                (order.PaymentRequestId, order.OrderStatus) = (request.Id, OrderStatus.Unpaid);
                // The bank sends the card's holder back to the shop's return site, which the app knows by its name.
                return new PaymentIntent("pi_" + request.Id.ToString("N"), "pi_" + request.Id.ToString("N") + "_secret", request.DateCreated, s.Currency, amount, "https://orders-return.example/orders/" + order.Id);
            });

            // Diagnostics, and the web portal's single sign-on (the portal's pages themselves are outside the app)
            On("GET", "diagnostics/sayhello", c => null, Access.None);
            On("GET", "diagnostics/test", c => s.Organisations.Select(o => new OrganisationSummary { Id = o.Id, Name = o.Details.OrganisationName, Url = o.Details.Url, Market = o.Market, IsActive = true }).First(), Access.None);
            app.MapPost("/portal/{org}/webapi/api/Account/LoginFromTokenGuid", async (HttpContext h) =>
            {
                var login = JObject.Parse(await new StreamReader(h.Request.Body).ReadToEndAsync());
                lock (s)
                {
                    s.Served.Add("POST portal/webapi/api/Account/LoginFromTokenGuid " + login["Role"]);
                    if (!s.Tokens.TryGetValue((string)login["Token"] ?? "", out var userId)) return Program.Error("Authorization has been denied for this request.", 401);
                    h.Response.Cookies.Append("PortalSession", s.NewToken(userId));
                    return Program.Json(new { Username = s.Organisations.Select(o => o.Employee(userId)).First(e => e != null).Username });
                }
            });
            app.MapGet("/files/speedtest.jpg", () => Results.Bytes(new byte[1048576], "image/jpeg"));

            // Sync
            On("POST", "sync/GetLastChangeId", c => Guid.Parse(c.O.Changes.Last().ChangeId));
            On("POST", "sync/GetChanges", c => c.O.ChangesAfter(string.IsNullOrEmpty(c.Body) ? Guid.Empty : c.B<Guid>()));
            // The backend answers an address that no route serves with its JSON error, as every other error.
            app.MapFallback("/api/{**path}", () => Program.Error("No HTTP resource was found that matches the request URI.", 404));
        }

        /// <summary>Tells a user (not the one acting) that a post was shared with them or commented on.</summary>
        static void Notify(Call c, PostDetail p, Guid userId, NotificationType type)
        {
            if (userId == c.U.UserId) return;
            c.O.Changed(new Notification
            {
                Id = Guid.NewGuid(), Origin = c.U.DisplayName, OriginId = c.U.UserId, UserId = userId, NotificationType = type, Timestamp = DateTime.UtcNow.ToString("o"),
                PostId = p.Id, EntityId = p.Id, Title = p.Title, NotificationEntityType = PushNotificationEntityType.Post
            });
        }

        static OrderDetail Order(Call c) => c.O.Orders.FirstOrDefault(o => o.Id == c.G("id")) ?? throw new Fail("OrderError.NotCreated");

        static IEnumerable<ProxySummary> Parents(Org o, bool all, List<Guid> members, List<Guid> groups) =>
            o.Parents.Where(p => p.ProxyMembers.Any(m => all || (members ?? new List<Guid>()).Contains(m) || o.Members.Any(x => x.Id == m && x.GroupIds.Any((groups ?? new List<Guid>()).Contains))));

        static IEnumerable<TargetTransportSummary> Nodes(TargetTransportSummary n) => Nodes(n, null).Select(x => x.node);

        static IEnumerable<(TargetTransportSummary node, TargetTransportSummary parent)> Nodes(TargetTransportSummary n, TargetTransportSummary parent) =>
            new[] { (n, parent) }.Concat((n.Children ?? new List<TargetTransportSummary>()).SelectMany(ch => Nodes(ch, n)));

        /// <summary>Keeps the uploaded files and serves them back: the first file is the artifact, a second one
        /// (a video's snapshot) stands for its reduced images.</summary>
        static ArtifactSummary Upload(Call c, Guid id, FileType type)
        {
            if (c.S.Artifacts.ContainsKey(id)) throw new Fail("Artifact.AlreadyCreated");
            if (c.Files == null || c.Files.Count == 0) throw new Fail("Artifact.FileEmpty");
            var urls = c.Files.Select((f, i) =>
            {
                var name = id.ToString("N") + "-" + i + Path.GetExtension(f.FileName.Trim('"'));
                using (var file = File.Create(Path.Combine(c.S.FilesDir, name))) f.CopyTo(file);
                return (url: c.S.FileUrl(name), size: f.Length);
            }).ToList();
            var reduced = urls.Last();
            var artifact = new ArtifactSummary
            {
                Id = id, FileType = type == FileType.Unknown ? TypeOf(c.Files[0].FileName) : type, Url = urls[0].url, FileSize = urls[0].size,
                ReducedImages = Enum.GetValues(typeof(ReducedImageType)).Cast<ReducedImageType>().Select(t => new ReducedImageSummary { ImageType = t, Url = reduced.url, FileSize = reduced.size }).ToList()
            };
            c.S.Artifacts[id] = artifact;
            return artifact;
        }

        static FileType TypeOf(string name)
        {
            var ext = Path.GetExtension(name.Trim('"')).ToLower();
            return ext == ".mp4" || ext == ".mov" ? FileType.Video : ext == ".jpg" || ext == ".jpeg" || ext == ".png" ? FileType.Image
                : ext == ".mp3" || ext == ".m4a" || ext == ".wav" ? FileType.Audio : FileType.Document;
        }
    }
}
