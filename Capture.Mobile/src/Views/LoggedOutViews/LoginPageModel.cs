using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;
using Xamvvm;

namespace Capture.Mobile.Views.LoggedOutViews
{
    /// <summary>
    /// Page model for the staff picker of a registered device: the organisation's staff as pages of
    /// avatar tiles. Tapping a tile makes that person the device's user and asks for their PIN.
    /// </summary>
    public class LoginPageModel : SplashPageModelBase
    {
        /// <summary>
        /// Three columns of three rows fill one carousel page.
        /// </summary>
        const int EmployeesPerPage = 9;

        bool loading;
        public bool Loading
        {
            get => loading;
            private set
            {
                if (loading == value)
                    return;

                loading = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<EmployeePage> pagedEmployeeSummaries;
        public ObservableCollection<EmployeePage> PagedEmployeeSummaries
        {
            get => pagedEmployeeSummaries;
            private set
            {
                if (Equals(pagedEmployeeSummaries, value))
                    return;

                pagedEmployeeSummaries = value;
                OnPropertyChanged();
            }
        }

        int position;
        public int Position
        {
            get => position;
            set
            {
                if (position == value)
                    return;

                position = value;
                OnPropertyChanged();
            }
        }

        public ICommand GoToLoginWithPinCommand { get; }

        public ICommand CreateEmployeeCommand { get; }

        public LoginPageModel()
        {
            GoToLoginWithPinCommand = new BaseCommand(async param =>
            {
                var tile = (EmployeeTile)param;
                // From here on the chosen person is the device's user: requests carry their id,
                // and the session check in App and the signed-in pages read it from DeviceSettings.
                DeviceSettings.Instance.UserId = tile.Employee.UserId;
                await SafeNavigate<LoginPinModel, LoggedOutAppModel>(new LoginPinModel
                {
                    Employee = tile.Employee,
                    DisplayName = tile.Employee.DisplayName,
                    Initials = tile.Initials,
                    ProfileAvatar = tile.ProfileAvatar,
                    AvatarBackground = tile.AvatarBackground
                });
            });

            CreateEmployeeCommand = GetNavigationCommand<RegisterEmployeeModel, LoggedOutAppModel>();
        }

        /// <summary>
        /// Fetches the staff list again on every appearance, so a person added or approved since
        /// shows up; the tiles are ordered by name.
        /// </summary>
        internal override async Task Init()
        {
            Loading = true;

            var employees = App.State.Employees;
            await employees.SynchroniseAll();
            var tiles = employees.GetItems(e => e.IsEnabled && !e.IsDeleted)
                .OrderBy(e => e.DisplayName)
                .Select(e => new EmployeeTile(e, App.State.Notifications.GetItems(n => n.UserId == e.UserId && !n.Seen).Count()))
                .ToList();

            var pages = new ObservableCollection<EmployeePage>();
            for (int i = 0; i < tiles.Count; i += EmployeesPerPage)
            {
                pages.Add(new EmployeePage { Employees = tiles.Skip(i).Take(EmployeesPerPage).ToList() });
            }
            PagedEmployeeSummaries = pages;
            Position = 0;

            Loading = false;
        }
    }

    /// <summary>
    /// One carousel page of the staff picker.
    /// </summary>
    public class EmployeePage
    {
        public List<EmployeeTile> Employees { get; set; }
    }

    /// <summary>
    /// One staff avatar of the picker, with the count of notifications the person has not seen.
    /// </summary>
    public class EmployeeTile
    {
        public EmployeeTile(EmployeeSummary employee, int notificationCount)
        {
            Employee = employee;
            AvatarBackground = employee.AvatarBackgroundColor;
            NotificationCount = notificationCount;
            Capture.Common.Common.Utils.GetInitialsAvatarDisplayNameToProfile(employee.Avatar, employee.DisplayName, out var profileAvatar, out var initials);
            ProfileAvatar = profileAvatar;
            Initials = initials;
        }

        public EmployeeSummary Employee { get; }
        public string Initials { get; }
        public Avatar ProfileAvatar { get; }
        public string AvatarBackground { get; }
        public int NotificationCount { get; }
        public bool HasNewNotification => NotificationCount > 0;
    }
}
