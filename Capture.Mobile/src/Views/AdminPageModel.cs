/*
 * Supplies the admin page's item list and resets the PIN of every employee held in the app state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Capture.Mobile.Common;
using Capture.Mobile.Services;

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

        internal override Task Init()
        {
            // The list is created on the first Init and kept afterwards.
            if (AdminItems == null)
                AdminItems = new List<string>();
            AdminItems.Add("Reset Pins");
            return base.Init();
        }

        /// <summary>
        /// Resets every staff member's PIN: each sets a new one at their next sign-in.
        /// </summary>
        internal async Task ResetPins()
        {
            // Employees are handled one at a time, each reset awaited before the next, so an
            // exception from one reset stops those after it.
            foreach (var employee in App.State.Employees.GetState())
                await new UserService().ResetPIN(employee.UserId);
        }
    }
}
