/*
 * Plain data holder pairing a category name with its parent's name.
 */
namespace Capture.Mobile.Views
{
    public class TargetCategory
    {
        public string Name { get; set; }
        public string ParentName { get; set; }
    }
}
