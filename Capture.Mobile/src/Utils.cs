/*
 * Gathers stateless helpers used across the app's pages: aspect-ratio sizing, arrow images and
 * curriculum colours, a one-line post summary built from Xamarin.Forms spans, enum names turned
 * into spaced labels, artifact file paths and their deletion, rotation messages, message-type
 * badges and analytics events. The post summary is assembled from small private formatters whose
 * outputs each start with a space, so they can be concatenated directly. Artifact paths and
 * deletion both go through the IImageHelper dependency service. The analytics call reads its key
 * from app settings and its organisation from App.State.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Capture.Common.Common;
using Capture.Mobile.Common;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Transport;
using Capture.Mobile.State;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.Sync;
using Xamarin.Forms;

namespace Capture.Mobile
{
    public static class Utils
    {
        /// <summary>
        /// Scales the height to keep the image's aspect ratio at a given width: a display width of
        /// 300 for a 600×400 image gives 300·400/600 = 200. A zero imageWidth gives infinity or NaN
        /// under double division rather than an exception.
        /// </summary>
        public static double GetRelativeHeight(double displayWidth, double imageWidth, double imageHeight)
        {
            return (displayWidth * imageHeight) / imageWidth;
        }
        /// <summary>
        /// Mirror of GetRelativeHeight: a display height of 200 for a 600×400 image gives
        /// 200·600/400 = 300.
        /// </summary>
        public static double GetRelativeWidth(double displayHeight, double imageWidth, double imageHeight)
        {
            return (displayHeight * imageWidth) / imageHeight;
        }

        /// <summary>
        /// Reuses the right-arrow resource and flips it 180 degrees around the vertical axis so it
        /// points left.
        /// </summary>
        public static Image GetLeftArrowImage()
        {
            return new Image { Source = ResourceImage.ArrowRight, RotationY = 180 };
        }

        /// <summary>
        /// Finds the target with this id in App.State's flattened targets and picks a colour by its
        /// Order modulo 10, so Order 23 selects index 3; with no state or no match, index 0 is
        /// used.
        /// </summary>
        public static string GetColourForCurriculumId(Guid curriculumId)
        {
            var t = App.State?.FlattenedTargets?.FirstOrDefault(t1 => t1?.TargetId == curriculumId);
            if (t != null)
            {
                return ViewModels.Colours.Select(t.Order % 10);

            }
            return ViewModels.Colours.Select(0);

        }

        #region GetFormattedPostSummaryText

        /// <summary>
        /// Drafts and posts shared with no employees read as created; everything else reads as
        /// shared.
        /// </summary>
        private static string FormatPostActionText(EmployeePublishOption publishOption, PostWorkflowStatus workflowStatus)
        {
            string action;
            if ((workflowStatus == PostWorkflowStatus.Draft)
                || (publishOption == EmployeePublishOption.NoEmployees))
            {
                action = " created";
            }
            else
            {
                action = " shared";
            }

            return action;
        }

        /// <summary>
        /// Builds a qualifier that can be empty, " private", " draft" or " private draft"; the
        /// draft part is appended, so both can combine.
        /// </summary>
        private static string FormatPostStatusText(EmployeePublishOption publishOption, PostWorkflowStatus workflowStatus)
        {
            string result = string.Empty;

            if (publishOption == EmployeePublishOption.NoEmployees)
            {
                result = " private";
            }

            if (workflowStatus == PostWorkflowStatus.Draft)
            {
                result += " draft";
            }

            return result;
        }

        /// <summary>
        /// A post tagged with at least one member is called an observation.
        /// </summary>
        private static string FormatPostTypeText(int memberCount)
        {
            var result = " post";
            if (memberCount > 0)
            {
                result = " observation";
            }

            return result;
        }

        /// <summary>
        /// Uses " an" only when the word observation follows directly; the status words private and
        /// draft, and the word post, all start with a consonant.
        /// </summary>
        private static string FormatPostPrefixText(string type, string status)
        {
            var result = " a";
            if (string.IsNullOrEmpty(status) && type == " observation")
            {
                result = " an";
            }

            return result;
        }

        /// <summary>
        /// Counts the members after the first: two members give " and 1 other", three give " and 2
        /// others", and one or none give an empty string.
        /// </summary>
        private static string FormatPostExtraMembersTaggedCount(List<MemberSummary> members)
        {
            var extraMembersText = string.Empty;

            if (members.Count > 1)
            {
                extraMembersText += $" and {members.Count - 1} other";
            }
            if (members.Count > 2)
            {
                extraMembersText += "s";
            }

            return extraMembersText;
        }

        /// <summary>
        /// Produces text such as "Jo shared an observation about Sam and 2 others". For a non-draft
        /// post shared with employees and tagged with three members, action is " shared", status is
        /// empty and type is " observation", so the prefix becomes " an". Names are bold,
        /// link-coloured spans; the rest are plain spans at the same idiom-dependent size.
        /// </summary>
        public static FormattedString GetFormattedPostSummaryText(List<MemberSummary> members, string createdByUserDisplayName, EmployeePublishOption publishOption, PostWorkflowStatus workflowStatus, bool displayOtherMembersIndividually = false)
        {
            // Without a member list or an author name there is nothing to describe, so an empty
            // FormattedString is returned.
            if (members != null && !string.IsNullOrEmpty(createdByUserDisplayName))
            {
                // Filtering happens before counting, so the type word, the prefix and the
                // other-member count all ignore null and deleted members.
                members = members.Where(m => m != null && !m.IsDeleted).ToList();

                var action = FormatPostActionText(publishOption, workflowStatus);

                var type = FormatPostTypeText(members.Count);

                var status = FormatPostStatusText(publishOption, workflowStatus);

                var prefix = FormatPostPrefixText(type, status);

                var formattedString = new FormattedString();

                // Font size follows the device idiom: 11 on phones, 14 on tablets and desktop.
                var fontSize = new OnIdiom<double>
                {
                    Tablet = 14,
                    Phone = 11,
                    Desktop = 14
                };

                var linkColor = Color.FromHex("#0198ff");

                formattedString.Spans.Add(
                    new Span
                    {
                        FontSize = fontSize,
                        Text = createdByUserDisplayName.Trim(),
                        FontAttributes = FontAttributes.Bold,
                        ForegroundColor = linkColor

                    });

                formattedString.Spans.Add(new Span
                {
                    FontSize = fontSize,
                    Text = $"{action}{prefix}{status}{type}"
                });

                if (members.Count > 0)
                {
                    var firstMember = members.First();

                    formattedString.Spans.Add(new Span
                    {
                        FontSize = fontSize,
                        Text = " about "
                    });

                    formattedString.Spans.Add(new Span
                    {
                        FontSize = fontSize,
                        Text = firstMember.FullName?.Trim() ?? string.Empty,
                        FontAttributes = FontAttributes.Bold,
                        ForegroundColor = linkColor
                    });

                    // Other members are either collapsed into a count or listed one by one, comma
                    // separated, depending on displayOtherMembersIndividually.
                    if (members.Count > 1)
                    {
                        if (!displayOtherMembersIndividually)
                        {
                            var extraMembers = FormatPostExtraMembersTaggedCount(members);

                            formattedString.Spans.Add(new Span
                            {
                                FontSize = fontSize,
                                Text = extraMembers

                            });
                        }
                        else
                        {
                            foreach (var extraMember in members.Skip(1))
                            {
                                formattedString.Spans.Add(new Span
                                {
                                    FontSize = fontSize,
                                    Text = ", "
                                });

                                formattedString.Spans.Add(new Span
                                {
                                    FontSize = fontSize,
                                    Text = extraMember.FullName?.Trim() ?? string.Empty,
                                    FontAttributes = FontAttributes.Bold,
                                    ForegroundColor = Color.FromHex("#0198ff")
                                });
                            }
                        }
                    }
                }

                return formattedString;
            }

            return new FormattedString();
        }
        #endregion

        #region EnumsToList

        /// <summary>
        /// Returns each value's name in the order Enum.GetValues yields them, which follows the
        /// underlying values.
        /// </summary>
        public static List<string> ConvertEnumToList<T>() where T : struct
        {
            var enums = Enum.GetValues(typeof(T));
            var list = new List<string>();
            foreach (var enumEnumValue in enums)
            {
                list.Add(enumEnumValue.ToString());
            }

            return list;
        }

        public static List<string> ConvertEnumToReadableList<T>() where T : struct
        {
            var list = new List<string>();

            // Matches the empty position before each capital letter except at the start, so
            // replacing it with a space turns PaymentRequest into "Payment Request"; runs of
            // capitals are split letter by letter.
            var regEx = new Regex("(?!^)(?=[A-Z])");

            var enumList = Enum.GetValues(typeof(T)).Cast<T>().Select(r => r.ToString()).ToList();

            foreach (var enumEnumValue in enumList)
            {
                list.Add(regEx.Replace(enumEnumValue, " "));
            }
            return list;
        }

        /// <summary>
        /// Same split as ConvertEnumToReadableList, applied to one string: "EmployeesInGroup"
        /// becomes "Employees In Group".
        /// </summary>
        public static string AsReadable(string initial)
        {
            var regEx = new Regex("(?!^)(?=[A-Z])");
            
            return regEx.Replace(initial, " ");
        }

        #endregion

        #region GetFileName
        /// <summary>
        /// Takes the text after the last slash, so "posts/a/photo.jpg" gives "photo.jpg". A string
        /// with no slash is returned whole because LastIndexOf gives -1, a trailing slash gives an
        /// empty string, and null or empty input gives null.
        /// </summary>
        public static string GetFileNameFromPathOrUrl(string pathOrUrl)
        {
            string fileName = null;
            if (!string.IsNullOrEmpty(pathOrUrl))
            {
                var fileNamIndex = pathOrUrl.LastIndexOf('/');
                fileName = pathOrUrl.Substring(fileNamIndex + 1);
            }
            return fileName;
        }
        #endregion

        #region GetArtifact

        /// <summary>
        /// Builds the images base directory, then a folder named by postId, then artifactId plus
        /// the extension. A leading dot is added when missing, so "jpg" and ".jpg" give the same
        /// path. Returns null when no IImageHelper is registered.
        /// </summary>
        public static string GetArtifactFilePath(Guid artifactId, Guid postId, string fileExtension)
        {
            var imageHelper = DependencyService.Get<IImageHelper>();

            if(imageHelper != null)
            {
                if (!fileExtension.StartsWith("."))
                {
                    fileExtension = "." + fileExtension;
                }
                var baseDirectory = imageHelper.GetImagesBaseDirectory();

                return Path.Combine(baseDirectory, postId.ToString(), artifactId.ToString() + fileExtension);
            }

            return null; 
        }

        #endregion

        #region RotationControl
        /// <summary>
        /// Broadcasts a parameterless message named EnableRotation with a throwaway sender;
        /// whichever code subscribed under that name acts on it.
        /// </summary>
        public static void EnableRotation()
        {
            MessagingCenter.Send<object>(new object(), "EnableRotation");

        }
        public static void DisableRotation()
        {
            MessagingCenter.Send<object>(new object(), "DisableRotation");
        }
        #endregion

        #region DeleteLocalPostArtifacts

        /// <summary>
        /// Artifacts without a Url are skipped, since the local file's extension is taken from the
        /// Url.
        /// </summary>
        public static async Task DeleteLocalPostArtifacts(PostDetail post)
        {
            foreach (var artifact in post.Artifacts)
            {
                if (!string.IsNullOrEmpty(artifact.Url))
                {
                    await DeleteLocalArtifact(post.Id, artifact);
                }
            }
        }

        /// <summary>
        /// Locates the file with the same postId/artifactId path scheme as GetArtifactFilePath,
        /// taking the extension from the Url, and asks the image helper to delete it.
        /// </summary>
        public static async Task DeleteLocalArtifact(Guid postId, ArtifactSummary artifactSummary)
        {
            var path = GetArtifactFilePath(artifactSummary.Id, postId, Path.GetExtension(artifactSummary.Url));
            var imageHelper = DependencyService.Get<IImageHelper>();
            await imageHelper?.DeleteFile(path);
        }

        #endregion

        #region MessageFormatting

        /// <summary>
        /// Starts with a bold uppercase badge on a light grey background, whose text colour depends
        /// on the message type, then appends the summary as plain text. A type not listed in the
        /// switch gets no badge.
        /// </summary>
        public static FormattedString GetFormatedMessageText(MessageType messageType, string summaryText = null)
        {
            var formattedText = new FormattedString();
            // These sizes are larger than the post summary's: 15 on phones, 20 on tablets, 30 on
            // desktop.
            var fontSize = new OnIdiom<double>
            {
                Tablet = 20,
                Phone = 15,
                Desktop = 30
            };

            switch (messageType)
            {
                case MessageType.Message:
                    formattedText.Spans.Add(new Span
                    {
                        FontSize = fontSize,
                        Text = "MESSAGE",
                        FontAttributes = FontAttributes.Bold,
                        BackgroundColor = Color.FromHex("#E1E1E1"),
                        ForegroundColor = Color.FromHex("#292367")
                    });
                    break;
                case MessageType.Question:
                    formattedText.Spans.Add(new Span
                    {
                        FontSize = fontSize,
                        Text = "QUESTION",
                        FontAttributes = FontAttributes.Bold,
                        BackgroundColor = Color.FromHex("#E1E1E1"),
                        ForegroundColor = Color.FromHex("#A31961")

                    });
                    break;
                case MessageType.Alert:
                    formattedText.Spans.Add(new Span
                    {
                        FontSize = fontSize,
                        Text = "ALERT",
                        FontAttributes = FontAttributes.Bold,
                        BackgroundColor = Color.FromHex("#E1E1E1"),
                        ForegroundColor = Color.FromHex("#E30613")
                    });
                    break;
                case MessageType.Announcement:
                    formattedText.Spans.Add(new Span
                    {
                        FontSize = fontSize,
                        Text = "ANNOUNCEMENT",
                        FontAttributes = FontAttributes.Bold,
                        BackgroundColor = Color.FromHex("#E1E1E1"),
                        ForegroundColor = Color.FromHex("#3AAA35")
                    });
                    break;
                case MessageType.Event:
                    formattedText.Spans.Add(new Span
                    {
                        FontSize = fontSize,
                        Text = "EVENT",
                        FontAttributes = FontAttributes.Bold,
                        BackgroundColor = Color.FromHex("#E1E1E1"),
                        ForegroundColor = Color.FromHex("#E94E1B")
                    });
                    break;
                case MessageType.PaymentRequest:
                    formattedText.Spans.Add(new Span
                    {
                        FontSize = fontSize,
                        Text = "PAYMENTREQUEST",
                        FontAttributes = FontAttributes.Bold,
                        BackgroundColor = Color.FromHex("#E1E1E1"),
                        ForegroundColor = Color.FromHex("#662483")
                    });
                    break;
            }
            // Only null is skipped; an empty summary still adds an empty span.
            if (summaryText != null)
            {
                formattedText.Spans.Add(new Span
                {
                    FontSize = fontSize,
                    Text = summaryText
                });
            }
            return formattedText;
        }


        #endregion

        #region AmplitudeServices

        /// <summary>
        /// Sends an analytics event tagged with the first organisation's id and type. Nothing is
        /// sent when the app setting holds no key or the state has no organisation. Any exception
        /// is swallowed, so callers can fire this without handling failures.
        /// </summary>
        public static async Task SendDataToAmplitude(string eventType)
        {
            try
            {
                var amplitudeApplicationKey = await DataUtils.GetAppSettingValue("AmplitudeApplicationKey");

                if (!string.IsNullOrEmpty(amplitudeApplicationKey))
                {
                    var organisation = App.State?.Organisations?.GetState()?.FirstOrDefault();

                    if (organisation != null)
                    {
                        var eventProperties = new Dictionary<string, string>();
                        eventProperties.Add("OrganisationId", organisation.Id.ToString());
                        eventProperties.Add("OrganisationType", organisation.Type.ToString());

                        await Capture.Common.Common.Utils.SendDataToAmplitude(eventType, eventProperties,
                            amplitudeApplicationKey, TypedAppConfig.Current.AmplitudeUrl);
                    }
                }
            }
            catch { }
        }

        #endregion


    }
}
