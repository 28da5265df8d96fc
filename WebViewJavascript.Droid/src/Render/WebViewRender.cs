/*
 * Sets up the Android WebView behind a WebViewer control. When a new element arrives and the
 * native control exists, OnElementChanged gives the element a RefreshCommand that reloads the
 * page. It then enables DOM storage and JavaScript, removes the minimum font size, and turns on
 * the wide viewport on devices below API level 21.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using Capture.Common.Controls;
using WebViewJavascript.Droid.Render;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using WebView = Xamarin.Forms.WebView;

[assembly: ExportRenderer(typeof(Capture.Common.Controls.WebViewer), typeof(WebViewRender))]
namespace WebViewJavascript.Droid.Render
{
    public class WebViewRender : WebViewRenderer
    {
        public WebViewRender(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            // Both checks are needed because the command and the settings act on the native
            // control and the new element.
            if (Control != null && e.NewElement != null)
            {
                // The renderer is registered for WebViewer, so the element is cast to reach
                // RefreshCommand.
                InitializeCommands((Capture.Common.Controls.WebViewer)e.NewElement);
                SetupControl();
            }
        }

        private void SetupControl()
        {
            // dom storage, use it
            Control.Settings.DomStorageEnabled = true;

            // use javascript
            Control.Settings.JavaScriptEnabled = true;

            // Zero removes the floor on font size, so small page text is not enlarged.
            Control.Settings.MinimumFontSize = 0;

            // make it fit the screen
            if ((int)Build.VERSION.SdkInt < 21)
            {
                Control.Settings.UseWideViewPort = true;
            }
        }

        private void InitializeCommands(WebViewer element)
        {
            // The null-conditional call makes the command do nothing once there is no native
            // control.
            element.RefreshCommand = new Command(() =>
            {
                Control?.Reload();
            });
        }
    }
}
