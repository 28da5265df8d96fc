/*
 * Turns post read models into the view models for a post detail page (Post) and a dashboard card
 * (PostSummary), and patches those view models when a post event arrives. Both builders first
 * replace null collections on the incoming read model. Achievements then go through
 * FormatAchievements, and artifacts go through FormatArtifacts, which awaits
 * MapArtifactReadModelToViewModel for each item to pick image URLs and, when needed, a local video
 * thumbnail. The dashboard path then fits the results into two achievement slots and a three-cell
 * artifact grid with EnumerateAchievements and EnumerateArtifacts. Both builders read shared app
 * state (employees, member and group summaries, the logged-in user) and catch every exception,
 * returning whatever object they hold at that point. UpdateItem copies only the event-relevant
 * fields from a freshly built view model, Compare reports field mismatches as text, and
 * ToUploadInfo copies a PostDetail into the upload-info shape.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Capture.Common.Common;
using Capture.Mobile.Common;
using Capture.Mobile.Exceptions;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.State.Employees;
using Capture.Mobile.State.Employees.Events;
using Capture.Mobile.State.Posts;
using Capture.Mobile.State.Posts.Events;
using Xamarin.Forms;
using Plugin.DeviceInfo;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.Extensions;
using Capture.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AsNum.XFControls;
using Capture.Mobile.Extensions;
using Capture.Mobile.Shared;

namespace Capture.Mobile.ViewModels.Extensions
{
	public static class PostExtensions
	{
        /// <summary>
        /// Keeps the input order and maps each summary on its own, so a null entry becomes a null
        /// Achievement. A null list makes LINQ's Select throw, which is why both callers replace a
        /// null Achievements with an empty list first.
        /// </summary>
        public static List<Achievement> FormatAchievements(this List<AchievementSummary> achievementSummaries)
        {
            return achievementSummaries.Select(a => MapAchievementReadModelToViewModel(a)).ToList();
        }

		/// <summary>
		/// Every mapped achievement is Enabled. The target colour comes from the category id:
		/// Utils.GetColourForCurriculumId returns a hex string, which Color.FromHex parses.
		/// </summary>
		public static Achievement MapAchievementReadModelToViewModel(AchievementSummary achievement)
		{
			if (achievement == null) return null;
            return new Achievement()
			{
				AchievementId = achievement.Id,
                Enabled = true,
                Level = achievement.Level,
				Target = new SimpleTarget
				{
					TargetId = achievement.TargetId,
					CategoryTargetId = achievement.TargetCategoryId,
					Heading = achievement.TargetHeading,
					Category = achievement.TargetSummary,
					Subcategory = achievement.TargetSubcategory,
					Tag = achievement.TargetTag,
					Colour = Color.FromHex(Utils.GetColourForCurriculumId(achievement.TargetCategoryId))
				}
			};
		}

		/// <summary>
		/// Task.WhenAll starts every mapping at once and returns the results in input order, so
		/// artifact order is kept even when the video thumbnails finish in a different order.
		/// </summary>
		public static async Task<List<Artifact>> FormatArtifacts(List<Capture.Mobile.Shared.ReadModels.ArtifactSummary> artifactSummaries, IImageHelper imageHelper)
        {
            return (await Task.WhenAll(
                        artifactSummaries.Select(
                        async a => await MapArtifactReadModelToViewModel(a, imageHelper)
                        ))).ToList();
        }
		
		public static async Task<Artifact> MapArtifactReadModelToViewModel(this Capture.Mobile.Shared.ReadModels.ArtifactSummary artifact, IImageHelper imageHelper)
		{
			// A null summary yields a null Artifact rather than throwing, so the lists built from
			// it can hold nulls.
			if (artifact == null) return null;

			var mediumUrl = artifact.Url;
			// The thumbnail rule depends on how many reduced images there are. With two or more,
			// only a PostViewOrg entry counts, giving null if none exists. With exactly one, that
			// entry is used whatever its type. With none, the result is null. Example: an image
			// with [PostViewOrg A, PlaybackPortrait B] gets thumbnail A.
			var thumbnailUrl = artifact.ReducedImages.Count > 1 ? artifact.ReducedImages.FirstOrDefault(i => i.ImageType == ReducedImageType.PostViewOrg)?.Url : artifact.ReducedImages.FirstOrDefault()?.Url;
			var highUrl = artifact.ReducedImages.FirstOrDefault(i => i.ImageType == ReducedImageType.PlaybackPortrait)?.Url;
			// The high-quality URL falls back to the thumbnail, so in the example above it is B,
			// and it would be A if no PlaybackPortrait entry existed.
			if (string.IsNullOrEmpty(highUrl)) highUrl = thumbnailUrl;
			// For images, the display URL is replaced by the Video-typed reduced image if one
			// exists, otherwise by the thumbnail. For other file types the display URL stays as
			// artifact.Url.
			if (artifact.FileType == FileType.Image)
			{
				var media = artifact.ReducedImages.FirstOrDefault(i => i.ImageType == ReducedImageType.Video);
				if (media != null) mediumUrl = media.Url;
				else mediumUrl = thumbnailUrl;
			}
			// The empty string means no local thumbnail, and GetThumbnail skips empty paths. Only
			// videos with no thumbnail URL get a locally generated one.
			var thumbnailLocalPath = string.Empty;
			if(string.IsNullOrEmpty(thumbnailUrl) && artifact.FileType == FileType.Video)
            {
                // iOS uses the synchronous helper and other platforms await the async one. Both
                // derive a Medium-size frame from the video's own URL.
                if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS)
                {
                    thumbnailLocalPath = imageHelper.GetVideoThumbnail(mediumUrl, WELVOTO.Mobile.Core.Enums.ImageSize.Medium);

                }
                else
				{
					thumbnailLocalPath = await imageHelper.GetVideoThumbnailAsync(mediumUrl, WELVOTO.Mobile.Core.Enums.ImageSize.Medium);
				}
            }

			return new Artifact
			{
				FileType = artifact.FileType,
                Id = artifact.Id,
				Url = mediumUrl,
				HighQualityUrl = highUrl,
				ThumbnailUrl = thumbnailUrl,
				ThumbnailLocalPath = thumbnailLocalPath
			};
		}
		
		/// <summary>
        /// Converts a post read-model to &quot;PostView&quot; page ViewModel post. Includes information about the members and employees that are tagged in the post.
        /// </summary>
        /// <param name="post">Read-model post.</param>
        public static async Task<Post> PostDetailReadModelToPostViewModel(this PostDetailWithUploadInfo post, EmployeeStore employeeStore = null, IImageHelper imageHelper = null)
        {
			// A null post returns null. Otherwise p starts as an empty Post and is replaced only
			// by the full object initializer below, so any exception leaves the caller with that
			// empty Post rather than a half-filled one.
			if (post == null) return null;
			var p = new Post();
            try
			{
				// The optional dependencies default to the app-wide employee store and the
				// Xamarin.Forms DependencyService, which lets callers inject their own for tests
				// or reuse.
				if (employeeStore is null)
					employeeStore = App.State.Employees;
				if (imageHelper is null)
					imageHelper = DependencyService.Get<IImageHelper>();

				// The null checks write new lists onto the caller's read model itself, so that
				// object is changed after the call.
				if (post.Artifacts == null)
					post.Artifacts = new List<Capture.Mobile.Shared.ReadModels.ArtifactSummary>();
				if (post.Comments == null)
					post.Comments = new List<Capture.Mobile.Shared.ReadModels.Comment>();
				if (post.Achievements == null)
					post.Achievements = new List<AchievementSummary>();
				if (post.Members == null)
					post.Members = new Dictionary<Guid, string>();
				if (post.EmployeesToShareWith == null)
					post.EmployeesToShareWith = new List<Guid>();

				// Each tagged member id is looked up at the same time. Only the dictionary keys
				// are used, and lookups that return null are dropped on the next line.
				var ff = await Task.WhenAll(post.Members.Keys.Select(async (id) => await MemberUtils.GetMemberSummary(id)));
				var members = ff.Where(m => m != null).ToList();

				var employees = employeeStore.GetState();
				// The creator is matched by UserId, not employee Id. If no employee matches, a
				// blank summary is used, so the avatar helper receives null fields instead of
				// throwing.
				var e = employees.FirstOrDefault(x => x.UserId == post.CreatedByUserId) ?? new EmployeeSummary();
				Avatar profileAvatar = null;
				string initals = null;
				// The helper writes its results through the two ref parameters, which is why both
				// are declared as null just above.
				Capture.Common.Common.Utils.GetAvatarInitialsToProfile(e.Avatar,e.FirstName,e.LastName,ref profileAvatar,ref initals);

				// Uses the employee's own background colour when set, and otherwise the hex of the
				// "Primary" colour from the shared Styles dictionary.
				var teacherDefaultColour = e?.AvatarBackgroundColor ?? ((Color)new Capture.Common.Styles()["Primary"]).GetHexString();
				// Only when no avatar and no initials could be built locally is the user queried
				// by id. That branch always resets the colour to Primary, whatever the employee
				// record held.
				if (profileAvatar == null && string.IsNullOrEmpty(initals))
				{
					var resp = await new UserAvatarInitial().GetUserAvatarInitialsFromUserId(post.CreatedByUserId);
					profileAvatar = resp.Avatar;
					initals = resp.Initials;
					teacherDefaultColour = ((Color)new Capture.Common.Styles()["Primary"]).GetHexString();
				}

				// Shared employees are the cached employees whose Id is in EmployeesToShareWith. A
				// null group list matches no groups because of the == true test. LikeIcon is the
				// liked image only when the logged-in user's id is in UserLikes.
				p = new Post
				{
					FormattedSummaryText = Utils.GetFormattedPostSummaryText(members, post.CreatedByUserDisplayName, post.EmployeePublishOption, post.WorkflowStatus, false),
					Achievements = FormatAchievements(post.Achievements),
					CreatedByUserDisplayName = post.CreatedByUserDisplayName,
					CreatedByUserId = post.CreatedByUserId,
					CreatedByProxy = post.CreatedByProxy,
					ConvertedToEmployeePostByUserId = post.ConvertedToEmployeePostByUserId,
					Artifacts = new ObservableCollection<Artifact>((await FormatArtifacts(post.Artifacts,imageHelper))),
					DateCreated = post.DateCreated,
					DateRecorded = post.DateRecorded,
					Title = post.Title,
					Id = post.Id,
					Notes = post.Notes,
					Comments = new ObservableCollection<Capture.Mobile.Shared.ReadModels.Comment>(post.Comments),
					NextSteps = post.NextSteps,
					WorkflowStatus = post.WorkflowStatus,
					SelectedEmployeePublishOption = post.EmployeePublishOption,
					ProxyPublishOptions = post.ProxyPublishOptions,
					LinkedPostGuids = post.LinkedObservations,
					Members = members,
					ProfileAvatar = profileAvatar,
					Initials = initals,
					AvatarBackground = teacherDefaultColour,
					SharedEmployeeSummaries = employees.Where(x => post.EmployeesToShareWith.Contains(x.Id)).ToList(),
					SharedWithEmployeesGroups = App.State.GroupSummaries.Where(x => post.EmployeeGroupsToShareWith?.Contains(x.Id) == true).ToList(),
					PendingOperations = post.PendingOperations,
					PendingUploads = post.PendingUploads,
					UploadProgress = post.UploadProgress,
					UserLikes = post.UserLikes ?? new List<Guid>(),
					LikeIcon = post.UserLikes != null && post.UserLikes.Contains(CaptureSettings.Instance.LoggedInUser.UserId) ? ResourceImage.LikedIcon : ResourceImage.LikeIcon
				};
			}
			catch (Exception)
			{
			}
			return p;
        }

		/// <summary>
		/// Always returns exactly two entries for the two dashboard slots, filling missing ones
		/// with a blank Achievement whose empty SimpleTarget keeps bindings from hitting null.
		/// Example: one achievement gives [a0, blank], and five give the first two, with the other
		/// three counted in AchievementMoreCount.
		/// </summary>
		private static Achievement[] EnumerateAchievements(List<Achievement> postAchievements)
		{
			var achievements = new Achievement[2];
			for (var i = 0;
				 i < achievements.Length;
				 i++)
			{
				var achievement = postAchievements.Count <= i
					? new Achievement
					{
						Target = new SimpleTarget()
					}
					: postAchievements[i];

				achievements[i] = achievement;
			}
			return achievements;
		}

		/// <summary>
		/// Lays out artifacts for a three-cell row and returns how many cells are shown. The flag
		/// is true when the post has achievements, and a null list gives an empty array with a
		/// count of 0.
		/// </summary>
		public static (ArtifactSummary[] artifacts, int artifactCount) EnumerateArtifacts(List<Artifact> artifacts,bool enabled)
		{
			if (artifacts == null) return (new ArtifactSummary[0], 0);
			// The counter is captured by the Select lambda and depends on ToArray running that
			// lambda once per item, in order.
			var artifactIndex = 0;
			var artifactSummaries = artifacts.Select(a =>
			{
				// Inside the lambda the index is always below Count, so the first artifact is
				// always enabled and each later one is enabled only when the flag is false. With
				// achievements present, just the first artifact is shown.
				var summary = new ArtifactSummary
				{
					Path = string.IsNullOrEmpty(a.Url) ? a.LocalPath : a.Url,
					Enabled = (artifactIndex == 0 && artifacts.Any()) || (artifacts.Count > artifactIndex && !enabled),
					Colspan = 1,
					ThumbnailImage = GetThumbnail(a),
					MediumImage = a.Url,
					LargeImage = a.HighQualityUrl,
					FileType = a.FileType,
				};
				artifactIndex++;
				return summary;
			}).ToArray();
			var defaultArray = new ArtifactSummary[]
			{
				new ArtifactSummary()
				{
					Colspan = 1
				},
				new ArtifactSummary()
				{
					Colspan = 1
				},
				new ArtifactSummary()
				{
					Colspan = 1
				}
			};
			// An empty list falls back to three disabled cells. None of them is enabled, so the
			// else branch below runs and reports a count of 1.
			if (artifactSummaries.Length == 0) artifactSummaries = defaultArray;
			var artifactCount = 0;
			// Example without achievements: three or more artifacts are all enabled, so the count
			// is 3 and every cell spans 1. Two artifacts give spans 1 and 2 with a count of 2. One
			// artifact spans all 3 cells.
			if (artifactSummaries.Count(a => a.Enabled) >= 3 && artifactSummaries[2].Enabled)
			{
				artifactSummaries[0].Colspan = 1;
				artifactSummaries[1].Colspan = 1;
				artifactCount = 3;
			}
			else if (artifactSummaries.Count(a => a.Enabled) >= 2 && artifactSummaries[1].Enabled)
			{
				artifactSummaries[0].Colspan = 1;
				artifactSummaries[1].Colspan = 2;
				artifactCount = 2;
			}
			else
			{
				// With achievements present the single artifact takes one cell. Without them it
				// stretches across all three.
				artifactSummaries[0].Colspan = (enabled ? 1 : 3);
				artifactCount = 1;
			}
			// When fewer than three cells are shown, the result is copied into exactly three
			// slots, padding with disabled empty-path entries and dropping anything past the
			// third. When the count is 3 the full array is returned, and it may hold more than
			// three entries.
			if (artifactCount < 3)
			{
				for (var i = 0; i < 3; i++)
				{
					if (artifactSummaries.Length > i)
					{
						defaultArray[i] = artifactSummaries[i];
					}
					else
					{
						defaultArray[i] = new ArtifactSummary()
						{
							Enabled = false,
							Path = string.Empty,
							Colspan = 1
						};
					}
				}
				artifactSummaries = defaultArray;
			}
			return (artifactSummaries.ToArray(), artifactCount);
		}
		
		/// <summary>
        /// Converts a post read-model to &quot;Dashboard&quot; page ViewModel post.
        /// </summary>
        /// <param name="post">Read-model post.</param>
        public static async Task<PostSummary> PrepareAsVM(this PostDetailWithUploadInfo post, IImageHelper imageHelper = null)
        {
			// Nothing guards a null post here. The first member access throws inside the try, so a
			// null post yields an empty PostSummary instead of null.
			var p = new PostSummary();
            try
			{
				if(post.Members == null) post.Members = new Dictionary<Guid, string>();
				if(post.Artifacts == null) post.Artifacts = new List<Capture.Mobile.Shared.ReadModels.ArtifactSummary>();
				if(post.Comments == null) post.Comments = new List<Capture.Mobile.Shared.ReadModels.Comment>();
				if(post.Achievements == null) post.Achievements = new List<AchievementSummary>();
				if (post.EmployeesToShareWith == null) post.EmployeesToShareWith = new List<Guid>();

				// Unlike the detail converter, members come only from the cached
				// App.State.MemberSummaries, with no fetch. Unknown or deleted members are
				// dropped, and a null cache makes every lookup null.
				var members = post.Members.Select(x => App.State.MemberSummaries?.FirstOrDefault(n => n?.Id == x.Key))
								 ?.Where(x => x != null && !x.IsDeleted)
								 .ToList();

				// A post that tags members who are all gone from the cache is hidden by returning
				// null. This return is not an exception, so the catch below does not replace it.
				if (post.Members.Count > 0 && members.Count == 0)
				{
					return null;
				}
				// Proxy-created posts skip this check. For others, a missing or deleted creator
				// has the display name overwritten on the read model before the summary text is
				// built, so the text shows the deleted-employee wording.
				if(!post.CreatedByProxy)
                {
					var creatorEmployee = App.State.Employees.GetItem(x => x.UserId == post.CreatedByUserId);
					if (creatorEmployee == null || creatorEmployee.IsDeleted)
					{
						post.CreatedByUserDisplayName = AppResources.DeletedEmployeeDisplayName;
					}
				}
				p.FormattedSummaryText = Utils.GetFormattedPostSummaryText(members, post.CreatedByUserDisplayName,
						post.EmployeePublishOption, post.WorkflowStatus, false);
				// Example: five achievements give two slots, AchievementsEnabled true and
				// AchievementMoreCount 3. Two or fewer give a more-count of 0.
				p.Achievements = EnumerateAchievements(FormatAchievements(post.Achievements));
				p.AchievementsEnabled = post.Achievements.Count > 0;
				p.AchievementMoreCount = post.Achievements.Count > 2
                                               ? post.Achievements.Count - 2
                                               : 0;
                // The artifact layout takes AchievementsEnabled as its flag, so achievements limit
                // the row to one artifact.
                var (artifacts, artifactCount) = EnumerateArtifacts(await FormatArtifacts(post.Artifacts,imageHelper),p.AchievementsEnabled);
                p.Artifacts = artifacts;
				var artifactTotalCount = post.Artifacts.Count;

                // Example: five artifacts on a post with achievements show one cell, so 4 are
                // reported as more. An empty list reports a count of 1 against a total of 0, and
                // the more-count stays 0.
                p.ArtifactMoreCount = artifactTotalCount > artifactCount
                                              ? artifactTotalCount - artifactCount
                                              : 0;
				p.Id = post.Id;
				p.Notes = post.Notes;
				// A creation time of exactly midnight is treated as a date without a time. If the
				// recorded date falls on the same day, DateRecorded is shown instead because it
				// carries a time. Otherwise DateCreated is kept as is.
				if(post.DateCreated.TimeOfDay.Ticks == 0)
				{
					p.Created = post.DateCreated.Date == post.DateRecorded.Date ? post.DateRecorded : post.DateCreated;
				}
				else
				{
					p.Created = post.DateCreated;
				}
				p.DateRecorded = post.DateRecorded;
				p.CommentCount = post.Comments.Count;
				p.CreatedByUserId = post.CreatedByUserId;
				p.WorkflowStatus = post.WorkflowStatus;
				p.NextSteps = post.NextSteps;
				p.ConvertedToEmployeePostByUserId = post.ConvertedToEmployeePostByUserId;
                p.CreatedByProxy = post.CreatedByProxy;
                // In Xamarin.Forms, -1 is the default HeightRequest and lets the row size itself.
                // A value of 0 collapses it when there are no achievements and no artifacts.
                p.ArtifactsAndAchievementsHeightRequest = p.AchievementsEnabled || artifactTotalCount > 0 ? -1 : 0;
				p.MemberSummaries = members;
				p.UserLikes = post.UserLikes != null ? new ObservableCollection<Guid>(post.UserLikes) : new ObservableCollection<Guid>();
				// Same creator lookup and avatar fallback as the detail converter, except the
				// employee store is read from App.State directly and may be null.
				var e = App.State.Employees?.GetItem(x => x.UserId == post.CreatedByUserId) ?? new EmployeeSummary();
				Avatar profileAvatar = null;
				string initals = null;
				Capture.Common.Common.Utils.GetAvatarInitialsToProfile(e.Avatar,e.FirstName,e.LastName,ref profileAvatar,ref initals);

				var teacherDefaultColour = e?.AvatarBackgroundColor ?? ((Color)new Capture.Common.Styles()["Primary"]).GetHexString();
				if (profileAvatar == null && string.IsNullOrEmpty(initals))
				{
					var resp = await new UserAvatarInitial().GetUserAvatarInitialsFromUserId(post.CreatedByUserId);
					profileAvatar = resp.Avatar;
					initals = resp.Initials;
					teacherDefaultColour = ((Color)new Capture.Common.Styles()["Primary"]).GetHexString();
				}
				p.ProfileAvatar = profileAvatar;
				p.Initials = initals;
				p.AvatarBackground = teacherDefaultColour;
				// The extra-info line is shown when achievements are hidden beyond the two slots
				// or when there are comments. The artifact more-count does not affect it.
				p.ExtraInfo = p.AchievementMoreCount > 0 || p.CommentCount > 0;
				p.PendingOperations = post.PendingOperations;
				p.PendingUploads = post.PendingUploads;
				p.UploadProgress = post.UploadProgress;
				// The action bar is shown only for published posts.
				p.DisplayActionBar = post.WorkflowStatus == PostWorkflowStatus.Published;
				// LikeIcon is set only for the liked case. If nobody is logged in, or the user has
				// not liked the post, it keeps the value PostSummary gives it.
				if (CaptureSettings.Instance.LoggedInUser != null)
				{
					var loggedInUserId = CaptureSettings.Instance.LoggedInUser.UserId;
					if (p.UserLikes != null && p.UserLikes.Contains(CaptureSettings.Instance.LoggedInUser.UserId))
					{
						p.LikeIcon = ResourceImage.LikedIcon;
					}
				}
			}
			catch (Exception)
			{
			}
			return p;
		}

		/// <summary>
		/// Picks a thumbnail in a fixed order: a local file, then the remote thumbnail URL, then a
		/// bundled image chosen by file type. Images and unknown types end at the placeholder,
		/// which Android loads from its drawable folder.
		/// </summary>
		public static ImageSource GetThumbnail(this Artifact a)
		{
			if(!string.IsNullOrEmpty(a.ThumbnailLocalPath))
			{
				return ImageSource.FromFile(a.ThumbnailLocalPath);
			}
			else if(!string.IsNullOrEmpty(a.ThumbnailUrl))
			{
				return ImageSource.FromUri(new Uri(a.ThumbnailUrl));
			}
			if (a.FileType == FileType.Video)
			{
				return ResourceImage.VideoThumbnail;
			}
			else if (a.FileType == FileType.Audio)
			{
				return ResourceImage.AudioThumbnail;
			}
			else if (a.FileType == FileType.Document)
			{
				return ResourceImage.DocumentThumbnail;
			}
			else
			{
				if (Device.RuntimePlatform == Device.Android.ToString())
					return ImageSource.FromFile("drawable/placeholder.png");
				return ResourceImage.PlaceholderImage;
			}
		}

		/// <summary>
		/// Builds one CRLF-terminated line per differing field, with this post's value first and
		/// the other post's second. An empty result means no difference was found.
		/// </summary>
		public static string Compare(this PostDetail post, Capture.Mobile.Shared.ReadModels.PostDetail other)
		{
			string difference = string.Empty;
			try
			{
				// Collections are compared only by Count, and a null list on the other post skips
				// that check. A null list on this post throws, and the catch then returns the
				// lines gathered so far.
				if (other.Achievements != null 
					&& post.Achievements.Count != other.Achievements.Count)
				{
					difference += $"Device Achievements: {post.Achievements.Count}, Capture Achievements: {other.Achievements.Count}\r\n";
				}
				if (other.Artifacts != null
					&& post.Artifacts.Count != other.Artifacts.Count)
				{
					difference += $"Device Photo/Videos: {post.Artifacts.Count}, Capture Photo/Videos: {other.Artifacts.Count}\r\n";
				}
				if (other.Comments != null 
					&& post.Comments.Count != other.Comments.Count)
				{
					difference += $"Device Comments: {post.Comments.Count}, Capture Comments: {other.Comments.Count}\r\n";
				}
				if (post.EmployeeGroupsToShareWith != null 
					&& other.EmployeeGroupsToShareWith != null 
					&& post.EmployeeGroupsToShareWith.Count != other.EmployeeGroupsToShareWith.Count)
                    {
					difference += $"Device Group Count: {post.EmployeeGroupsToShareWith.Count}, Capture Group Count: {other.EmployeeGroupsToShareWith.Count}\r\n";
				}
				if (post.EmployeePublishOption != other.EmployeePublishOption)
				{
					difference += $"Device Comments: {post.EmployeePublishOption}, Capture Comments: {other.EmployeePublishOption}\r\n";
				}
				if (other.EmployeesToShareWith != null 
					&& post.EmployeesToShareWith.Count != other.EmployeesToShareWith.Count)
				{
					difference += $"Device Employee Count: {post.EmployeesToShareWith.Count}, Capture Employee Count: {other.EmployeesToShareWith.Count}\r\n";
				}
				if (post.ExcludeFromReports != other.ExcludeFromReports)
				{
					difference += $"Device Exclude from Report: {post.ExcludeFromReports}, Capture Exclude from Report: {other.ExcludeFromReports}\r\n";
				}
                if (post.LinkedObservations != null 
					&& other.LinkedObservations != null 
					&& post.LinkedObservations.Count != other.LinkedObservations.Count)
                {
					difference += $"Device Linked Ob Count: {post.LinkedObservations.Count}, Capture Linked Ob Count: {other.LinkedObservations.Count}\r\n";
				}
				if (other.Members != null 
					&& post.Members.Count != other.Members.Count)
				{
					difference += $"Device Tagged Members: {post.Members.Count}, Capture Tagged Members: {other.Members.Count}\r\n";
				}
				// Notes, NextSteps and Title use string ==, which is an ordinal comparison, so a
				// null and an empty string count as different.
				if (post.Notes != other.Notes)
				{
					difference += $"Device Notes: {post.Notes}, Capture Notes: {other.Notes}\r\n";
				}
				if (post.NextSteps != other.NextSteps)
				{
					difference += $"Device Next Steps: {post.NextSteps}, Capture Tagged Members: {other.NextSteps}\r\n";
				}
				// Only the first proxy publish option of each post is compared.
				if (post.ProxyPublishOptions.FirstOrDefault() != other.ProxyPublishOptions.FirstOrDefault())
				{
					difference += $"Device Share Parent: {post.ProxyPublishOptions.FirstOrDefault()}, Capture Share Parent: {other.ProxyPublishOptions.FirstOrDefault()}\r\n";
				}
				if (post.Title != other.Title)
				{
					difference += $"Device Title: {post.Title}, Capture Title: {other.Title}\r\n";
				}
				if (post.WorkflowStatus != other.WorkflowStatus)
				{
					difference += $"Device Workflow: {post.WorkflowStatus}, Capture Workflow: {other.WorkflowStatus}\r\n";
				}
			}
			catch(Exception)
			{

			}
			return difference;
		}

        /// <summary>
        /// Copies from a freshly built summary only the properties that the event can change, so
        /// bound controls are not refreshed needlessly. Properties are assigned by reference, so
        /// target and source then share the same arrays and collections.
        /// </summary>
        public static void UpdateItem(this PostSummary target, PostSummary source, Event ev)
        {
            switch (ev)
            {
				case AchievementAdded _:
				case AchievementRemoved _:
					// ExtraInfo and the row height are copied along with the achievements because
					// PrepareAsVM derives both partly from the achievement count.
					target.Achievements = source.Achievements;
					target.AchievementMoreCount = source.AchievementMoreCount;
                    target.AchievementsEnabled = source.AchievementsEnabled;
                    target.ArtifactsAndAchievementsHeightRequest = source.ArtifactsAndAchievementsHeightRequest;
                    target.ExtraInfo = source.ExtraInfo;
                    break;

				case ArtifactAdded _:
				case ArtifactRemoved _:
					// Artifacts and the more-count travel together because the more-count was
					// computed from the layout's shown count.
					target.Artifacts = source.Artifacts;
					target.ArtifactMoreCount = source.ArtifactMoreCount;
                    target.ArtifactsAndAchievementsHeightRequest = source.ArtifactsAndAchievementsHeightRequest;
                    break;

				case CommentAdded _:
				case CommentRemoved _:
					// ExtraInfo is derived partly from CommentCount, so it is refreshed with it.
					target.CommentCount = source.CommentCount;
                    target.ExtraInfo = source.ExtraInfo;
                    break;

				case ConvertedToEmployeePost _:
					target.ConvertedToEmployeePostByUserId = source.ConvertedToEmployeePostByUserId;
					target.FormattedSummaryText = source.FormattedSummaryText;
					break;

				case DateRecordedUpdated _:
					// The card shows Created, which PrepareAsVM may take from DateRecorded, so a
					// recorded-date change refreshes Created.
					target.Created = source.Created;
					break;

				case EmployeePublishOptionUpdated _:
				case MemberAdded _:
				case MemberRemoved _:
					// Publish option and member changes reach the card only through the summary
					// text.
					target.FormattedSummaryText = source.FormattedSummaryText;
					break;

				case NextStepsUpdated _:
					target.NextSteps = source.NextSteps;
					break;

				case NotesUpdated _:
					target.Notes = source.Notes;
					break;

				case PendingOperationStarted _:
				case PendingOperationCompleted _:
					target.PendingOperationCount = source.PendingOperationCount;
                    target.PendingOperations = source.PendingOperations;
                    target.PendingUploads = source.PendingUploads;
                    target.UploadProgress = source.UploadProgress;
                    break;

				case PostLinked _:
				case PostUnlinked _:
					target.LinkedPosts = source.LinkedPosts;
					break;

				case ShareWithEmployee _:
				case UnShareWithEmployee _:
				case ShareWithEmployeesInGroup _:
				case UnShareWithEmployeesInGroup _:
					target.FormattedSummaryText = source.FormattedSummaryText;
					break;

                case UploadProgressed _:
				case UploadStarted _:
				case UploadFailed _:
					target.PendingOperationCount = source.PendingOperationCount;
                    target.PendingOperations = source.PendingOperations;
                    target.PendingUploads = source.PendingUploads;
                    target.UploadProgress = source.UploadProgress;
                    break;

				// A null like list is replaced so bindings always get a collection.
				case UpdateUserLikes _:
					target.LikeIcon = source.LikeIcon;
					target.UserLikes = source.UserLikes ?? new ObservableCollection<Guid>();
					break;

				// Any event without its own case, including title and workflow-status updates,
				// refreshes the full set of card properties listed here.
				default:
				   target.Achievements = source.Achievements;
				   target.Artifacts = source.Artifacts;
				   target.CommentCount = source.CommentCount;
				   target.ConvertedToEmployeePostByUserId = source.ConvertedToEmployeePostByUserId;
				   target.FormattedSummaryText = source.FormattedSummaryText;
				   target.Created = source.Created;
				   target.FormattedSummaryText = source.FormattedSummaryText;
				   target.FormattedSummaryText = source.FormattedSummaryText;
				   target.FormattedSummaryText = source.FormattedSummaryText;
				   target.NextSteps = source.NextSteps;
				   target.Notes = source.Notes;
				   target.PendingOperationCount = source.PendingOperationCount;
				   target.PendingOperations = source.PendingOperations;
				   target.LinkedPosts = source.LinkedPosts;
				   target.FormattedSummaryText = source.FormattedSummaryText;
				   target.FormattedSummaryText = source.FormattedSummaryText;
				   target.PendingUploads = source.PendingUploads;
				   target.UploadProgress = source.UploadProgress;
				   target.AchievementMoreCount = source.AchievementMoreCount;
				   target.AchievementsEnabled = source.AchievementsEnabled;
				   target.ArtifactMoreCount = source.ArtifactMoreCount;
				   target.ArtifactsAndAchievementsHeightRequest = source.ArtifactsAndAchievementsHeightRequest;
				   target.AvatarBackground = source.AvatarBackground;
				   target.BackgroundColor = source.BackgroundColor;
				   target.CreatedByProxy = source.CreatedByProxy;
				   target.CreatedByUserId = source.CreatedByUserId;
				   target.ExtraInfo = source.ExtraInfo;
				   target.WorkflowStatus = source.WorkflowStatus;
				   target.LikeIcon = source.LikeIcon;
				   target.UserLikes = source.UserLikes ?? new ObservableCollection<Guid>();
				   break;
			}
        }

		/// <summary>
		/// The detail-page version has no default branch, so an event not listed leaves the target
		/// unchanged.
		/// </summary>
		public static void UpdateItem(this Post target, Post source, Event ev)
		{
			switch (ev)
			{
				case AchievementAdded _:
				case AchievementRemoved _:
					target.Achievements = source.Achievements;
					break;

				case ArtifactAdded _:
				case ArtifactRemoved _:
					target.Artifacts = source.Artifacts;
					break;

				case CommentAdded _:
				case CommentRemoved _:
				case CommentUpdated _:
					// Comment edits also replace the list, because the detail page shows comment
					// text, while the card shows only a count.
					target.Comments = source.Comments;
					break;

				case ConvertedToEmployeePost _:
					target.ConvertedToEmployeePostByUserId = source.ConvertedToEmployeePostByUserId;
					target.FormattedSummaryText = source.FormattedSummaryText;
					break;

				case DateRecordedUpdated _:
					target.DateRecorded = source.DateRecorded;
					break;

				case EmployeePublishOptionUpdated _:
				case MemberAdded _:
				case MemberRemoved _:
					target.FormattedSummaryText = source.FormattedSummaryText;
					break;

				case NextStepsUpdated _:
					target.NextSteps = source.NextSteps;
					break;

				case NotesUpdated _:
					target.Notes = source.Notes;
					break;

				case PendingOperationStarted _:
				case PendingOperationCompleted _:
					target.PendingOperations = source.PendingOperations;
                    break;

				case PostAdded _:
				case PostRemoved _:
					target = source;
					break;

				case PostLinked _:
				case PostUnlinked _:
					target.LinkedPostGuids = source.LinkedPostGuids;
					break;
				
				case PostShareWithProxiesUpdated _:
					target.ProxyPublishOptions = source.ProxyPublishOptions;
					break;

				case ShareWithEmployee _:
				case UnShareWithEmployee _:
					target.FormattedSummaryText = source.FormattedSummaryText;
                    // Sharing changes update both the summary text and the list of shared
                    // employees or groups that the page shows.
                    target.SharedEmployeeSummaries = source.SharedEmployeeSummaries;
					break;
				
                case ShareWithEmployeesInGroup _:
				case UnShareWithEmployeesInGroup _:
					target.FormattedSummaryText = source.FormattedSummaryText;
                    target.SharedWithEmployeesGroups = source.SharedWithEmployeesGroups;
					break;

				case TitleUpdated _:
					target.Title = source.Title;
					break;

                case UploadProgressed _:
				case UploadStarted _:
				case UploadFailed _:
					target.PendingUploads = source.PendingUploads;
                    target.UploadProgress = source.UploadProgress;
                    break;

				case UpdateUserLikes _:
					target.LikeIcon = source.LikeIcon;
					// The detail Post keeps likes in a List, so the null fallback here is a List
					// rather than an ObservableCollection.
					target.UserLikes = source.UserLikes ?? new List<Guid>();
					break;

				case WorkflowStatusUpdated _:
					target.WorkflowStatus = source.WorkflowStatus;
					break;
			}
		}

        /// <summary>
        /// A null item returns null. Otherwise it makes a field-by-field copy in which the
        /// collections are the same instances as the source's. Upload-only fields such as
        /// PendingUploads and UploadProgress keep their defaults.
        /// </summary>
        public static PostDetailWithUploadInfo ToUploadInfo(this PostDetail item)
        {
            return item == null ? null : new PostDetailWithUploadInfo()
            {
                Id = item.Id,
                Achievements = item.Achievements,
                Artifacts = item.Artifacts,
                Comments = item.Comments,
                ConvertedToEmployeePostByUserId = item.ConvertedToEmployeePostByUserId,
                ConvertedToTeacher = item.ConvertedToTeacher,
                CreatedByProxy = item.CreatedByProxy,
                CreatedByUserDisplayName = item.CreatedByUserDisplayName,
                CreatedByUserId = item.CreatedByUserId,
                DateCreated = item.DateCreated,
                DateRecorded = item.DateRecorded,
                EmployeeGroupsToShareWith = item.EmployeeGroupsToShareWith,
                EmployeePublishOption = item.EmployeePublishOption,
                EmployeesToShareWith = item.EmployeesToShareWith,
                ExcludeFromReports = item.ExcludeFromReports,
                Groups = item.Groups,
                LinkedObservations = item.LinkedObservations,
                Members = item.Members,
                NextSteps = item.NextSteps,
                Notes = item.Notes,
                OrganisationId = item.OrganisationId,
                ProxyPublishOptions = item.ProxyPublishOptions,
                SharedWith = item.SharedWith,
                ShareWithAllEmployees = item.ShareWithAllEmployees,
                ShareWithAllProxies = item.ShareWithAllProxies,
                Targets = item.Targets,
                Title = item.Title,
                Type = item.Type,
                UserLikes = item.UserLikes,
                UserSummary = item.UserSummary,
                WorkflowStatus = item.WorkflowStatus
            };
        }
	}
}
