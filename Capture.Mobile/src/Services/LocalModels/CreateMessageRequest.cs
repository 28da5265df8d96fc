/*
 * Holds a message's identifier, type and creation time as plain settable properties, without the
 * change notification that the address, registration, email and SMS models in this namespace
 * raise.
 */
using System;
using System.Reactive.Linq;
using WELVOTO.Mobile.Models;
using Capture.Mobile.Services.LocalModels;
using Newtonsoft.Json;
using Plugin.FilePicker;
using PCLStorage;
using Plugin.FilePicker.Abstractions;
using System.Net.Http;
using Akavache;
using WELVOTO.Mobile.Models.Constants;
using Plugin.Connectivity;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions;
using Plugin.MediaManager.Abstractions.Enums;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Plugin.Connectivity.Abstractions;
using Plugin.Media.Abstractions;
using Plugin.Media;

namespace Capture.Mobile.Services.LocalModels {
	public class CreateMessageRequest {
		public Guid MessageId {
			get;
			set;
		}

		public Capture.Mobile.Shared.Enums.MessageType MessageType {
			get;
			set;
		}

		/// <summary>
		/// Nothing here sets this, so a caller that never assigns it sends default(DateTime).
		/// </summary>
		public DateTime DateCreated {
			get;
			set;
		}
	}
}
