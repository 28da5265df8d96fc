/*
 * Backs an account-editing page that offers a fixed palette of named colours and a command to
 * apply one as the current user's avatar background. The constructor fills ColorsList and takes
 * the employee store from app state. Init must run before ApplyColorCommand is usable, since the
 * command is only created there. Running the command dispatches an AvatarBackgroundUpdated event
 * for the employee whose UserId matches the device's user, then drops this page from the cache and
 * goes back.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Threading.Tasks;
using Capture.Mobile.ViewModels;
using Xamarin.Forms;
using Capture.Mobile.Shared.ReadModels;
using Xamvvm;
using Capture.Mobile.Common;
using WELVOTO.Mobile.Core;
using WELVOTO.Mobile.Core.State;
using Capture.Mobile.State.Employees;
using Capture.Mobile.State.Employees.Events;

namespace Capture.Mobile.Views
{
    
	public class EditAccountPageModel : CaptureBasePageModel
	{
        /// <summary>
        /// Set only by the constructor, so the palette is fixed for the life of this model.
        /// </summary>
        private ObservableCollection<Colours> colorslist;
        public ObservableCollection<Colours> ColorsList
        {
            get => colorslist;
            private set
            {
                // ObservableCollection does not override Equals, so this is a reference check:
                // assigning the same instance raises no change notification.
                if (Equals(colorslist, value))
                {
                    return;
                }
                colorslist = value;
                OnPropertyChanged(nameof(ColorsList));
            }
        }

        /// <summary>
        /// Stays null until Init runs, so a binding read before then sees no command.
        /// </summary>
        private ICommand applycolorcommand;
        public ICommand ApplyColorCommand
        {
            get => applycolorcommand;
            private set
            {
                if (Equals(applycolorcommand, value))
                {
                    return;
                }
                applycolorcommand = value;
                OnPropertyChanged(nameof(ApplyColorCommand));
            }
        }

        /// <summary>
        /// Read once from App.State in the constructor; every dispatch goes through this store.
        /// </summary>
        private readonly EmployeeStore _employeeStore;
        public EditAccountPageModel()
        {
            _employeeStore = App.State.Employees;
            // Thirty-two entries, shown in the order they are added; each ColorCode is a "#rrggbb"
            // hex string, and that string is what the command passes into the event.
            ObservableCollection<Colours> coloursRange = new ObservableCollection<Colours>();
            coloursRange.Add(new Colours(){Name = "Summer Sky", ColorCode = "#25c5db"});
            coloursRange.Add(new Colours(){Name = "Bondi Blue", ColorCode = "#0098a6"});
            coloursRange.Add(new Colours(){Name = "Egyptian Blue", ColorCode = "#0e47a1"});
            coloursRange.Add(new Colours(){Name = "Denim", ColorCode = "#1665c1"});
            coloursRange.Add(new Colours(){Name = "Pacific Blue", ColorCode = "#039be6"});
            coloursRange.Add(new Colours(){Name = "Malibu Blue", ColorCode = "#64b5f6"});
            coloursRange.Add(new Colours(){Name = "Blaze Orange", ColorCode = "#ff7000"});
            coloursRange.Add(new Colours(){Name = "Orange Peel", ColorCode = "#ff9f00"});
            coloursRange.Add(new Colours(){Name = "Selective Yellow", ColorCode = "#ffb200"});
            coloursRange.Add(new Colours(){Name = "Dark Goldenrod", ColorCode = "#cf9702"});
            coloursRange.Add(new Colours(){Name = "Ferra", ColorCode = "#8c6e63"});
            coloursRange.Add(new Colours(){Name = "Spice", ColorCode = "#6e4c42"});
            coloursRange.Add(new Colours(){Name = "Persian Red", ColorCode = "#d52f31"});
            coloursRange.Add(new Colours(){Name = "Torch Red", ColorCode = "#ff1643"});
            coloursRange.Add(new Colours(){Name = "Red Orange", ColorCode = "#f44236"});
            coloursRange.Add(new Colours(){Name = "Dark Pink", ColorCode = "#ec407a"});
            coloursRange.Add(new Colours(){Name = "Jazzberry Jam", ColorCode = "#ad1457"});
            coloursRange.Add(new Colours(){Name = "Purple Heart", ColorCode = "#6a1b9a"});
            coloursRange.Add(new Colours(){Name = "Deep Lilac", ColorCode = "#ab48bf"});
            coloursRange.Add(new Colours(){Name = "Amethyst", ColorCode = "#b968c7"});
            coloursRange.Add(new Colours(){Name = "Tropical Rain Forest", ColorCode = "#00695b"});
            coloursRange.Add(new Colours(){Name = "Teal", ColorCode = "#00887a"});
            coloursRange.Add(new Colours(){Name = "Fountain Blue", ColorCode = "#4cb6ac"});
            coloursRange.Add(new Colours(){Name = "Japanese Laurel", ColorCode = "#2e7e31"});
            coloursRange.Add(new Colours(){Name = "Fruit Salad", ColorCode = "#43a047"});
            coloursRange.Add(new Colours(){Name = "Lima", ColorCode = "#64d316"});
            coloursRange.Add(new Colours(){Name = "Mine Shaft", ColorCode = "#222222"});
            coloursRange.Add(new Colours(){Name = "Hoki", ColorCode = "#5f7c8c"});
            coloursRange.Add(new Colours(){Name = "Heather", ColorCode = "#b1bec6"});
            coloursRange.Add(new Colours(){Name = "Fiord", ColorCode = "#465a65"});
            coloursRange.Add(new Colours(){Name = "Horizon", ColorCode = "#607d8d"});
            coloursRange.Add(new Colours(){Name = "Gull Gray", ColorCode = "#91a5ae"});
            ColorsList = coloursRange;
        }

        internal override async Task Init()
        {
            // The bound parameter must be a string colour code; any other type, or null, makes the
            // command do nothing.
            ApplyColorCommand = new BaseCommand(async(param) => {
                    if (param is string colour) {
                    // Matches the employee by the UserId held in DeviceSettings; if none matches,
                    // nothing is dispatched and the page stays open.
                    var employee = _employeeStore.GetItem((e) => e.UserId == DeviceSettings.Instance.UserId);
                    if(employee != null) {
                        // The dispatch runs on a thread-pool thread and is awaited, so the page
                        // only leaves once the store has handled the event.
                        await Task.Run(() => {
                            _employeeStore.Dispatch(new WELVOTO.Mobile.Core.State.Event[] { new AvatarBackgroundUpdated(employee.Id, colour) });
                        });
                        // Removes the cached page for this model type before going back, so a
                        // later visit does not reuse this instance.
                        this.RemovePageTypeFromCache<EditAccountPageModel>();
                        ((EditAccount)this.GetCurrentPage<EditAccountPageModel>()).SendBackButtonPressed();
                    }                
                }
            }); 

            // Base initialisation runs after the command exists, so the command is already
            // assigned when it does.
            await base.Init();
        }
    }

    /// <summary>
    /// Plain data for one palette entry: Name is the display label and ColorCode the hex value
    /// applied.
    /// </summary>
    public class Colours
    {
        public string Name { get; set; }
        public string ColorCode { get; set; }
    }
}
