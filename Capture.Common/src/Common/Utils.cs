using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Newtonsoft.Json;
using Plugin.DeviceInfo;

namespace Capture.Common.Common
{
    /// <summary>
    /// Helpers shared by the controls and the pages: initials and profile avatars, file types by
    /// extension, and event tracking.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// First letters of the first and last name, upper case: ("jane", "doe") gives "JD". A missing
        /// name adds nothing, so two missing names give "".
        /// </summary>
        public static string GetInitials(string first, string last)
        {
            return (Initial(first) + Initial(last)).ToUpper(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Initials of a display name from its first and last words: "Jane van Doe" gives "JD", "Jane"
        /// gives "J".
        /// </summary>
        public static string GetInitials(this string displayName)
        {
            var words = (displayName ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return words.Length == 0 ? string.Empty : GetInitials(words[0], words.Length > 1 ? words[words.Length - 1] : null);
        }

        /// <summary>"jane van doe" gives "Jane Van Doe"; the other letters are left as they are.</summary>
        public static string UppercaseWords(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            var letters = value.ToCharArray();
            for (var i = 0; i < letters.Length; i++)
                if (i == 0 || letters[i - 1] == ' ')
                    letters[i] = char.ToUpper(letters[i], CultureInfo.CurrentCulture);
            return new string(letters);
        }

        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

        /// <summary>
        /// The avatar is handed on only when it has images; the initials come from the names. An
        /// avatar without images leaves profileAvatar as it was.
        /// </summary>
        public static void GetAvatarInitialsToProfile(Avatar avatar, string firstName, string lastName, ref Avatar profileAvatar, ref string initials)
        {
            if (HasImages(avatar))
                profileAvatar = avatar;
            initials = GetInitials(firstName, lastName);
        }

        /// <summary>
        /// As GetAvatarInitialsToProfile, with the initials taken from a display name; an avatar
        /// without images gives null.
        /// </summary>
        public static void GetInitialsAvatarDisplayNameToProfile(Avatar avatar, string displayName, out Avatar profileAvatar, out string initials)
        {
            profileAvatar = HasImages(avatar) ? avatar : null;
            initials = displayName.GetInitials();
        }

        static readonly Dictionary<string, FileType> FileTypes = new Dictionary<string, FileType>(StringComparer.OrdinalIgnoreCase)
        {
            { "jpg", FileType.Image }, { "jpeg", FileType.Image }, { "png", FileType.Image }, { "gif", FileType.Image }, { "bmp", FileType.Image }, { "heic", FileType.Image },
            { "mp4", FileType.Video }, { "mov", FileType.Video }, { "3gp", FileType.Video }, { "m4v", FileType.Video }, { "avi", FileType.Video },
            { "mp3", FileType.Audio }, { "m4a", FileType.Audio }, { "wav", FileType.Audio }, { "aac", FileType.Audio },
            { "pdf", FileType.Document }, { "doc", FileType.Document }, { "docx", FileType.Document }, { "xls", FileType.Document },
            { "xlsx", FileType.Document }, { "ppt", FileType.Document }, { "pptx", FileType.Document }, { "txt", FileType.Document }, { "rtf", FileType.Document },
        };

        /// <summary>
        /// The kind of file an extension names, with or without its dot and in any case; an unknown
        /// extension gives Unknown.
        /// </summary>
        public static FileType GetFileType(string extension)
        {
            return FileTypes.TryGetValue((extension ?? string.Empty).TrimStart('.'), out var type) ? type : FileType.Unknown;
        }

        /// <summary>
        /// Posts one event with its properties to Amplitude's HTTP API at url, for this device.
        /// </summary>
        public static async Task SendDataToAmplitude(string eventType, Dictionary<string, string> properties, string appKey, string url)
        {
            var body = new
            {
                api_key = appKey,
                events = new[] { new { event_type = eventType, device_id = CrossDeviceInfo.Current.Id, event_properties = properties } }
            };
            using (var client = new HttpClient())
            {
                var response = await client.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
            }
        }

        static string Initial(string name) => string.IsNullOrWhiteSpace(name) ? string.Empty : name.Trim().Substring(0, 1);

        static bool HasImages(Avatar avatar) => avatar?.ReducedImages != null && avatar.ReducedImages.Any();
    }
}
