using System;
using Xamarin.Forms;

namespace Capture.Common.Controls
{
    /// <summary>
    /// Video surface. Setting FileSource asks the platform renderer to play that file; the renderer
    /// sets the Play, Pause and Stop actions.
    /// </summary>
    public class VideoView : View
    {
        public static readonly BindableProperty FileSourceProperty =
            BindableProperty.Create("FileSource", typeof(string), typeof(VideoView), null);

        public string FileSource
        {
            get { return (string)GetValue(FileSourceProperty); }
            set { SetValue(FileSourceProperty, value); }
        }

        public string FilePath { get; set; }

        public Action StopAction { get; set; }
        public Action PauseAction { get; set; }
        public Action PlayAction { get; set; }
    }
}
