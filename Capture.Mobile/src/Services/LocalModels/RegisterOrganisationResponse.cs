/*
 * Holds an organisation identifier and a user identifier as two settable Guid properties, with no
 * checks or change notification.
 */
using System;
using Akavache;
using System.Net.Http;
using System.Reactive.Linq;
using WELVOTO.Mobile.Models;
using Capture.Mobile.Services.LocalModels;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.DeviceInfo;

namespace Capture.Mobile.Services.LocalModels {
	public class RegisterOrganisationResponse {
		public Guid OrganisationId { get; set; }
		public Guid UserId { get; set; }
	}
}
