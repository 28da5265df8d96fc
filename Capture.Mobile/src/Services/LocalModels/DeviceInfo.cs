/*
 * Holds five device description strings. Each can be set freely, with no validation and no change
 * notification, so views bound to it are not told when a value changes.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Reactive.Linq;
using Akavache;
using WELVOTO.Mobile.Models;
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Services.LocalModels.PhotoBook;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.DeviceInfo;

namespace Capture.Mobile.Services.LocalModels {
    /// <summary>
    /// This class overrides no Equals, so RegisterOrganisation compares DeviceInfo instances by
    /// reference.
    /// </summary>
    public class DeviceInfo {
    public string Description { get; set; }
    public string Platform { get; set; }
    /// <summary>
    /// Version is stored as plain text exactly as given, with no parsing or format check.
    /// </summary>
    public string Version { get; set; }
    public string Model { get; set; }
    public string Idiom { get; set; }
}
}
