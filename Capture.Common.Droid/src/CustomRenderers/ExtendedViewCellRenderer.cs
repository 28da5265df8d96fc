/*
 * Shows a chosen background color on an Android list cell while it is selected. GetCellCore keeps
 * the native cell view and its original background. OnCellPropertyChanged flips a local selected
 * flag on each IsSelected change. It paints the cell's SelectedBackgroundColor when the flag turns
 * on and restores the saved background when it turns off.
 */
using Android.Content;
using Android.Views;
using Capture.Common.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ExtendedViewCell = Capture.Common.Controls.ExtendedViewCell;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(ExtendedViewCell), typeof(ExtendedViewCellRenderer))]
namespace Capture.Common.Droid.CustomRenderers
{
    public class ExtendedViewCellRenderer : ViewCellRenderer
    {

        /// <summary>
        /// The native view from the last GetCellCore call, and the background it had at that time.
        /// </summary>
        View _cellCore;
        Android.Graphics.Drawables.Drawable _unselectedBackground;
        /// <summary>
        /// A local toggle, not the cell's IsSelected value. It assumes IsSelected changes
        /// alternate, starting from unselected.
        /// </summary>
        bool _selected;

        protected override View GetCellCore(Cell item, View convertView, ViewGroup parent, Context context)
        {
            _cellCore = base.GetCellCore(item, convertView, parent, context);
            // Each new cell view starts as unselected, so the first IsSelected change turns the
            // highlight on.
            _selected = false;
            _unselectedBackground = _cellCore.Background;
            return _cellCore;
        }

        protected override void OnCellPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnCellPropertyChanged(sender, args);

            if (args.PropertyName == "IsSelected")
            {
                // The flag is flipped rather than read from the cell. Two changes in a row toggle
                // the highlight on and then off again.
                _selected = !_selected;
                if (_selected)
                {
                    var extendedCell = sender as ExtendedViewCell;
                    _cellCore.SetBackgroundColor(extendedCell.SelectedBackgroundColor.ToAndroid());
                }
                else
                {
                    // The saved drawable is put back, so any background the cell had before
                    // selection returns.
                    _cellCore.SetBackground(_unselectedBackground);
                }
            }
        }
    }
}
