using System.Collections.Generic;
using System.Threading.Tasks;
using Capture.Mobile.Common;

namespace Capture.Mobile.Views
{
    public class AdminPageModel : CaptureBasePageModel
    {
        private List<string> adminItems;

        public List<string> AdminItems
        {
            get => adminItems;
            set
            {
                if (Equals(adminItems, value))
                    return;
                adminItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Init adds the entry to the existing list without checking, so a second call would list
        /// "Reset Pins" twice; a List raises no change notification for items it adds.
        /// </summary>
        internal override Task Init()
        {
            if (AdminItems == null)
                AdminItems = new List<string>();
            AdminItems.Add("Reset Pins");
            return base.Init();
        }
    }
}
