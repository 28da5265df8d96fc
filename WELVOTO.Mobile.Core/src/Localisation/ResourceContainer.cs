/*
 * Looks up localized strings by key in a named resource set inside the assembly of a given type,
 * and falls back to the key itself when no entry exists.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Text;
using WELVOTO.Mobile.Core.DependencyServices;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Xamarin.Forms;

namespace WELVOTO.Mobile.Core.Localisation
{
    public class ResourceContainer : IResourceContainer
    {
        public string ResourceId { get; private set; }

        private readonly System.Globalization.CultureInfo ci;

        private readonly ResourceManager _resourceManager;

        public ResourceContainer(Type assemblyHook, string resourceId)
        { 
            ResourceId = resourceId;

            // A device culture is fetched only on Android and iOS; elsewhere ci stays null and
            // ResourceManager uses the current UI culture.
            if (CrossDeviceInfo.Current.Platform == Platform.Android || CrossDeviceInfo.Current.Platform == Platform.iOS)
            {
                ci = DependencyService.Get<ILocalise>().GetCurrentCultureInfo();
            }

            _resourceManager = new ResourceManager(ResourceId, assemblyHook.GetTypeInfo().Assembly);
        }

        public string GetString(string key)
        {
            if (String.IsNullOrEmpty(key)) return "";

            string ret = _resourceManager.GetString(key, ci);

            // A missing entry yields the key, so an untranslated label still shows text.
            if (ret == null) ret = key;

            return ret;
        }
    }
}
