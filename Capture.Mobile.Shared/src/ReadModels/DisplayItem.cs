/*
 * Abstract base giving subclasses a Display flag, first set through the constructor.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    public abstract class DisplayItem
    {
        public bool Display { get; set; }

        public DisplayItem(bool display)
        {
            Display = display;
        }
    }
}
