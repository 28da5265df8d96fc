/*
 * Keeps the CrossCurrentActivity plugin pointed at the app's current activity by listening to the
 * lifecycle of every activity. Creation, start, resume and pause set the tracked activity.
 * Destruction clears it only if it is still the tracked one, and stopping or saving state leaves
 * it alone.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;

using Capture.Mobile;

using Plugin.CurrentActivity;

namespace Capture.Mobile.Droid
{
    /// <summary>
    /// The attribute points Android to the network security configuration resource for the whole
    /// app.
    /// </summary>
    [global::Android.App.Application(NetworkSecurityConfig = "@xml/network_security_config")]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// The runtime needs this handle constructor to create the managed object for the native
        /// Application.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer)
        {
        }
        public override void OnCreate()
        {
            base.OnCreate();
            // The plugin is initialised before callbacks are registered, so it is ready when the
            // first activity reports in.
            CrossCurrentActivity.Current.Init(this);

            RegisterActivityLifecycleCallbacks(this);
        }
        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }
        public void OnActivityCreated(Android.App.Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivityDestroyed(Android.App.Activity activity)
        {
            // When an activity is destroyed after another has already become current, the newer
            // reference is kept rather than cleared.
            if (CrossCurrentActivity.Current.Activity == activity)
                CrossCurrentActivity.Current.Activity = null;
        }
        public void OnActivityPaused(Android.App.Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivityResumed(Android.App.Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivitySaveInstanceState(Android.App.Activity activity, Bundle outState)
        {
        }
        public void OnActivityStarted(Android.App.Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivityStopped(Android.App.Activity activity)
        {
        }
    }
}
