/*
 * A ListView subtype with no behaviour of its own; both constructors pass straight to ListView.
 */
using Xamarin.Forms;

namespace Capture.Common.Controls
{
    public class ListViewInCarouselView : ListView
    {
        public ListViewInCarouselView() :base()
        {
        }

        public ListViewInCarouselView(ListViewCachingStrategy strategy) : base(strategy)
        {
        }
    }
}
