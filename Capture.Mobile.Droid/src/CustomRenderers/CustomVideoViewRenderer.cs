/*
 * Plays a video for the shared VideoView control on Android. OnElementChanged wires Stop, Pause
 * and Play actions on the element to a native VideoView with a MediaController inside a centred
 * RelativeLayout. When FileSource changes, OnElementPropertyChanged chooses a path, stores it as
 * the current source and calls Play. Play loads the URI, starts playback and shows the controller
 * on the UI thread. The separate VideoLoader hides its progress bar when the player reports it is
 * prepared.
 */
using System;
using Android.Content;
using Android.Media;
using Android.Widget;
using Capture.Common.Controls;
using Java.Interop;
using Xamarin.Forms.Platform.Android;
using VideoView = Capture.Common.Controls.VideoView;
using AVideoView = Android.Widget.VideoView;
using Android.OS;

namespace Capture.Mobile.Droid.CustomRenderers
{
    public class VideoViewRenderer : ViewRenderer<Capture.Common.Controls.VideoView, RelativeLayout>
    {
        /// <summary>
        /// Native video view, controller and current source shared by the element actions, the
        /// property handler and Play.
        /// </summary>
        AVideoView _videoview = null;
        MediaController _mediaController = null;
        string _currentFileSource = string.Empty;
        Capture.Common.Controls.VideoView _xfvideoView = null;
        Context _context = null;

        public VideoViewRenderer(Context context) : base(context)
        {
            // The context is kept so Play can cast it to an Activity and run on its UI thread.
            _context = context;
        }

        /// <summary>
        /// When the native control(RelativeLayout) is first created, we will need to create the Element to be displayed(VideoView).
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Capture.Common.Controls.VideoView> e)
        {
            base.OnElementChanged(e);
            // The Forms element is stored only while no native view exists yet. Later calls leave
            // it unchanged.
            if (_videoview == null)
            {
                _xfvideoView = e.NewElement;
            }

            if (e.NewElement != null)
            {
                // The lambdas read _videoview when they run, so they act on the native view
                // created most recently.
                e.NewElement.StopAction = () => { _videoview.StopPlayback(); };
                e.NewElement.PauseAction = () => { _videoview.Pause(); };
                // Play replays whatever _currentFileSource holds at the moment of the call.
                e.NewElement.PlayAction = () => { Play(_currentFileSource); };
            }

            // Each call creates a new native view, controller and layout.
            _videoview = new AVideoView(Context);
            _videoview.Error += (o, ee) =>
            {
                var what = ee.ToString();
            };

            // Passing false leaves out the rewind and fast-forward buttons.
            _mediaController = new MediaController(Context, false);
            _mediaController.SetMediaPlayer(_videoview);
            _mediaController.SetAnchorView(_videoview);
            _mediaController.SetMinimumWidth(_videoview.Width);

            // At completion the same path is loaded again. Start is not called here, so playback
            // does not resume by itself.
            _videoview.Completion += (o, completionArgs) =>
            {
                _videoview.SetVideoPath(_currentFileSource);
            };

            _videoview.SetMediaController(_mediaController);
            RelativeLayout rl = new RelativeLayout(this.Context);
            rl.SetHorizontalGravity(Android.Views.GravityFlags.CenterHorizontal);
            rl.AddView(_videoview);
            { // When we make the RelativeLayout visible, displays the VideoView in the center
                // The layout becomes the native control, and the video view is centred in it.
                SetNativeControl(rl);
                RelativeLayout.LayoutParams rllp = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent);
                rllp.AddRule(LayoutRules.CenterInParent);
                _videoview.LayoutParameters = rllp;
            }

            ProgressBar videoLoader = new ProgressBar(_videoview.Context);

            videoLoader.Visibility = Android.Views.ViewStates.Visible;
            // VideoLoader only hides the progress bar when the media is prepared.
            _videoview.SetOnPreparedListener(new VideoLoader(_videoview, videoLoader));
        }

        /// <summary>
        /// To implement publicly exposed properties or funtionality, you should subscribe to property changed event.
        /// Add your custom logic here.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Property changes that arrive before a control or element exists are ignored.
            if (Control == null || Element == null)
                return;

            Android.Util.Log.Debug(string.Empty, "VideoViewRenderer.OnElementPropertyChanged " + e.PropertyName);

            if (e.PropertyName == VideoView.FileSourceProperty.PropertyName)
            {
                var view = sender as VideoView;
                if (view != null)
                {
                    string path = view.FilePath;
                    // FilePath is used unless it is empty or FileSource differs from the current
                    // source. With FilePath "a", FileSource "b" and current "b", "a" plays; with
                    // current "c", "b" plays.
                    if (string.IsNullOrEmpty(path) || view.FileSource != _currentFileSource)
                    {
                        path = view.FileSource;
                    }

                    _currentFileSource = path;
                    Play(path);
                }
            }
        }

        /// <summary>
        /// Errors in loading or starting playback are logged and do not stop the controller from
        /// being shown. The two steps are in separate try blocks.
        /// </summary>
        private void Play(string fullPath)
        {
            try
            {
                // trigger play on the control
                _videoview.SetVideoURI(Android.Net.Uri.Parse(fullPath));

                // When the view already reports a position, it seeks there before Start.
                if (_videoview.CurrentPosition > 0)
                {
                    var position = _videoview.CurrentPosition;
                    _videoview.SeekTo(position);
                }

                // This will try to play when the control is loaded
                _videoview.Start();
            }
            catch (Exception ex)
            {
                Android.Util.Log.Debug(string.Empty, "Play Exception " + ex.Message);
            }

            try
            {
                // This will allow to move the control below the swipe screen and then
                // still allow the control on the screen
                (_context as Android.App.Activity).RunOnUiThread(() =>
                {
                    _mediaController.RequestFocus();
                    _mediaController.Show();
                });
            }
            catch (Exception ex)
            {
                Android.Util.Log.Debug(string.Empty, "Play (Show) Exception " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Prepared listener that hides the given progress bar once the media player is ready.
    /// </summary>
    public class VideoLoader : Java.Lang.Object, MediaPlayer.IOnPreparedListener
    {
        readonly AVideoView v;
        readonly ProgressBar pBar;

        public VideoLoader(AVideoView vparam, ProgressBar  pparam)
        {
            v = vparam;
            pBar = pparam;
        }

        public void OnPrepared(MediaPlayer mp)
        {
            pBar.Visibility = Android.Views.ViewStates.Invisible;
        }
    }
}
