using System;
using System.Reactive.Linq;
using Capture.Mobile.Services.ApiRequests.Community;
using WELVOTO.Mobile.Models;
using WELVOTO.Mobile.Services.FileManager;
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Services.ApiRequests.Common;
using Newtonsoft.Json;
using WELVOTO.Mobile.Models.ApiResponses;
using Plugin.FilePicker;
using PCLStorage;
using Plugin.FilePicker.Abstractions;
using WELVOTO.Mobile.Services.ApiRequests;
using System.Net.Http;
using WELVOTO.Mobile.Models.ApiRequests;
using Akavache;
using WELVOTO.Mobile.Models.Constants;
using Plugin.Connectivity;
using Capture.Mobile.Managers;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions;
using Plugin.MediaManager.Abstractions.Enums;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Plugin.Connectivity.Abstractions;
using Plugin.Media.Abstractions;
using Plugin.Media;

namespace Capture.Mobile.Services.LocalModels {
	/// <summary>
	/// Plain data holder that does not implement INotifyPropertyChanged, so bound views are not
	/// told of changes. DateCreated keeps whatever DateTimeKind the caller used.
	/// </summary>
	public class CreateMessageRequest {
		public Guid MessageId {
			get;
			set;
		}

		public Capture.Mobile.Shared.Enums.MessageType MessageType {
			get;
			set;
		}

		public DateTime DateCreated {
			get;
			set;
		}
	}
}
