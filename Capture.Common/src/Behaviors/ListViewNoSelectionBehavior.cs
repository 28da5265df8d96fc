namespace Capture.Common.Behaviors
{
    using Xamarin.Forms;

    /// <summary>
    /// Attach to a ListView so taps still raise ItemSelected but no row stays selected.
    /// </summary>
    public class ListViewNoSelectionBehavior : Behavior<ListView>
    {
        /// <summary>When overridden in a derived class, allows additional behaviors to attach event handlers, if needed.</summary>
        protected override void OnAttachedTo(ListView listview)
        {
            listview.ItemSelected += this.OnItemSelected;
            base.OnAttachedTo(listview);
        }

        /// <summary>When overridden in a derived class, allows additional behaviors to remove event handlers.</summary>
        protected override void OnDetachingFrom(ListView listview)
        {
            // Unsubscribe here so the ListView keeps no reference to this behavior after
            // detaching.
            listview.ItemSelected -= this.OnItemSelected;
            base.OnDetachingFrom(listview);
        }

        /// <summary>
        /// Clearing SelectedItem raises ItemSelected again with a null item. Setting null a second
        /// time changes nothing, so it does not loop.
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
