/*
 * Shows a diagnostics screen and defines the result rows it lists. The page model fills fixed
 * labels once in its constructor: a post count and the earliest post date. Init then loads the
 * configured URLs and the task-queue counts, and polls connection, memory and change-ID figures
 * every five seconds until OnNavigateAway clears the shared active flag. The advanced-tests
 * command times four service calls one after another and appends a TestResult for each to an
 * observable collection. Each TestResult grades its value against two thresholds into a red,
 * orange or green colour.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Capture.Mobile.Common;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Services;
using Plugin.Connectivity;
using Xamvvm;
using Xamarin.Forms;
using Capture.Mobile.State.Posts;
using System.Reactive.Linq;
using System.Windows.Input;
using WELVOTO.Mobile.Core.Sync;
using Xamarin.Essentials;

namespace Capture.Mobile.Views
{
    /// <summary>
    /// One timed measurement with its pass/fail text, units and two thresholds that decide its
    /// display colour.
    /// </summary>
    public class TestResult
    {
        /// <summary>
        /// The raw value; it is kept unrounded so the colour is graded on the exact figure while
        /// Result shows two decimals.
        /// </summary>
        private readonly double _result;
        /// <summary>
        /// Flips the threshold comparisons so that higher values count as good, as with the speed
        /// test.
        /// </summary>
        private readonly bool _largerIsBetter;

        public string Name { get; }
        /// <summary>
        /// When smaller is better, anything above AmberThreshold is red, anything above
        /// GreenThreshold is orange, and the rest is green. For example, 700 ms against 500/1000
        /// gives orange. When larger is better, a value below AmberThreshold is red and a value
        /// below GreenThreshold is orange.
        /// </summary>
        public Color ResultColour
        {
            get
            {
                if (_largerIsBetter)
                {
                    if (_result < AmberThreshold)
                    {
                        return Color.Red;
                    }
                    else if (_result < GreenThreshold)
                    {
                        return Color.Orange;
                    }
                    return Color.Green;
                }
                
                if (_result > AmberThreshold)
                {
                    return Color.Red;
                }
                
                if (_result > GreenThreshold)
                {
                    return Color.Orange;
                }
                return Color.Green;
                
            }
        }
        public double GreenThreshold { get; }

        public double AmberThreshold { get; }
        public string Success { get; }
        public string ResultUnits { get; }

        /// <summary>
        /// Rounds to two decimal places for display only, for example 701.456 becomes 701.46.
        /// </summary>
        public double Result => Math.Round(_result,2);

        /// <summary>
        /// The success flag is turned into "Pass" or "Fail" text at construction, so callers cannot
        /// read it back as a bool.
        /// </summary>
        public TestResult(string name, double greenThreshold, double amberThreshod, double result, bool success, string units = "ms", bool largerIsBetter = false)
        {
            Name = name;
            GreenThreshold = greenThreshold;
            AmberThreshold = amberThreshod;
            _result = result;
            Success = success ? "Pass" : "Fail";
            _largerIsBetter = largerIsBetter;
            ResultUnits = units;
        }
    }

    public class DiagnosticPageModel : LoggedOutViews.SplashPageModelBase
    {
        private bool _isRefreshing;
        private string _baseUrl;
        private string _baseSyncUrl;
        private string _isConnected;
        private string _connectionType;
        private string _connectionSpeeds;
        private string _memoryUsage;
        private string _serverChangeId;
        private string _localChangeId;
        private string _postsOnDevice;
        private string _failedTasks;
        private string _tasksInQueue;
        private ICommand _viewTasks;
        private ICommand _viewAllTasks;
        private ICommand _runAdvancedTests;
        private bool _advancedTestsStarted;
        private bool _advancedTestsRunning;
        private ObservableCollection<TestResult> _advancedTestResults;
        /// <summary>
        /// The service is created directly rather than injected, so every instance of this page
        /// model has its own.
        /// </summary>
        private readonly IDiagnosticService _diagnosticService = new DiagnosticService();
        /// <summary>
        /// Each setter in this class returns early on an equal value, so bindings only get change
        /// notifications for real changes.
        /// </summary>
        public string BaseUrl
        {
            get => _baseUrl;
            private set
            {
                if (string.Equals(_baseUrl,value))
                    return;
                _baseUrl = value;
                OnPropertyChanged(nameof(BaseUrl));
            }
        }

        public string BaseSyncUrl
        {
            get => _baseSyncUrl;
            private set
            {
                if (string.Equals(_baseSyncUrl, value))
                    return;
                _baseSyncUrl = value;
                OnPropertyChanged(nameof(BaseSyncUrl));
            }
        }

        public string IsConnected
        {
            get => _isConnected;
            private set
            {
                if (string.Equals(_isConnected, value))
                    return;
                _isConnected = value;
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        public string ConnectionType
        {
            get => _connectionType;
            private set
            {
                if (string.Equals(_connectionType, value))
                    return;
                _connectionType = value;
                OnPropertyChanged(nameof(ConnectionType));
            }
        }
        public string ConnectionSpeeds
        {
            get => _connectionSpeeds;
            private set
            {
                if (string.Equals(_connectionSpeeds, value))
                    return;
                _connectionSpeeds = value;
                OnPropertyChanged(nameof(ConnectionSpeeds));
            }
        }

        public string MemoryUsage
        {
            get => _memoryUsage;
            private set
            {
                if (string.Equals(_memoryUsage, value))
                    return;
                _memoryUsage = value;
                OnPropertyChanged(nameof(MemoryUsage));
            }
        }

        public string ServerChangeId
        {
            get => _serverChangeId;
            private set
            {
                if (string.Equals(_serverChangeId, value))
                    return;
                _serverChangeId = value;
                OnPropertyChanged(nameof(ServerChangeId));
            }
        }

        public string LocalChangeId
        {
            get => _localChangeId;
            private set
            {
                if (string.Equals(_localChangeId, value))
                    return;
                _localChangeId = value;
                OnPropertyChanged(nameof(LocalChangeId));
            }
        }

        public string PostsOnDevice
        {
            get => _postsOnDevice;
            private set
            {
                if (string.Equals(_postsOnDevice, value))
                    return;
                _postsOnDevice = value;
                OnPropertyChanged(nameof(PostsOnDevice));
            }
        }

        /// <summary>
        /// Set once in the constructor and never changed, so it raises no change notification.
        /// </summary>
        public string EarliestPost { get; }

        public string FailedTasks
        {
            get => _failedTasks;
            private set
            {
                if (string.Equals(_failedTasks, value))
                    return;
                _failedTasks = value;
                OnPropertyChanged(nameof(FailedTasks));
            }
        }
        
        public string TasksInQueue
        {
            get => _tasksInQueue;
            private set
            {
                if (string.Equals(_tasksInQueue, value))
                    return;
                _tasksInQueue = value;
                OnPropertyChanged(nameof(TasksInQueue));
            }
        }

        public ICommand ViewFailedTasks
        {
            get => _viewTasks;
            private set
            {
                if (Equals(_viewTasks, value))
                    return;
                _viewTasks = value;
                OnPropertyChanged(nameof(ViewFailedTasks));
            }
        }
        public ICommand ViewAllTasks
        {
            get => _viewAllTasks;
            private set
            {
                if (Equals(_viewAllTasks, value))
                    return;
                _viewAllTasks = value;
                OnPropertyChanged(nameof(ViewAllTasks));
            }
        }

        public ICommand RunAdvancedTests
        {
            get => _runAdvancedTests;
            private set
            {
                if (Equals(_runAdvancedTests, value))
                    return;
                _runAdvancedTests = value;
                OnPropertyChanged(nameof(RunAdvancedTests));
            }
        }

        public bool AdvancedTestsStarted
        { 
            get => _advancedTestsStarted;
            private set
            {
                if (_advancedTestsStarted == value)
                    return;
                _advancedTestsStarted = value;
                OnPropertyChanged(nameof(AdvancedTestsStarted));
            }
        }

        public bool AdvancedTestsRunning
        {
            get => _advancedTestsRunning;
            private set
            {
                if (_advancedTestsRunning == value)
                    return;
                _advancedTestsRunning = value;
                OnPropertyChanged(nameof(AdvancedTestsRunning));
            }
        }

        public ObservableCollection<TestResult> AdvancedTestResults
        {
            get => _advancedTestResults;
            private set
            {
                if (Equals(_advancedTestResults, value))
                    return;
                _advancedTestResults = value;
                OnPropertyChanged(nameof(AdvancedTestResults));
            }
        }

        public DiagnosticPageModel()
        {
            // Created before the command exists, because the command appends to it rather than
            // replacing it.
            AdvancedTestResults = new ObservableCollection<TestResult>();


            // Null entries are dropped before counting and finding the earliest date.
            var posts = App.State.Posts.GetState().Where(p => p != null).ToList();

            // DefaultIfEmpty makes Min safe when there are no posts; it then yields the date
            // type's default value instead of throwing.
            var earliest = posts.Select(p => p.DateCreated).DefaultIfEmpty().Min();
            var postsOnDevice = posts.Count;

            PostsOnDevice = "Posts on device: " + postsOnDevice;
            EarliestPost = "Earliest post:" + earliest.ToLocalTime();
            // The steps run in order, each awaiting the last. Results append to the existing
            // collection, so repeated runs add more rows. AdvancedTestsStarted stays true after
            // the first run, while AdvancedTestsRunning drops back to false at the end.
            RunAdvancedTests = new BaseCommand(async param =>
            {
                AdvancedTestsStarted = true;
                AdvancedTestsRunning = true;
                var timer = new System.Diagnostics.Stopwatch();

                timer.Restart();
                await _diagnosticService.RequestHello();
                timer.Stop();
                // The ping is always reported as a pass; only its elapsed milliseconds affect the
                // colour.
                AdvancedTestResults.Add(new TestResult("/ping endpoint", 500, 1000, timer.ElapsedMilliseconds, true));

                timer.Restart();

                var org = await _diagnosticService.Get();
                timer.Stop();
                // Passes only when the call returned a non-null organisation.
                AdvancedTestResults.Add(new TestResult("organisation/my endpoint", 1500, 2000, timer.ElapsedMilliseconds, org != null));

                // The last change ID is fetched before the timer restarts, so only the
                // ChangesSince call is timed.
                var change = await SyncChangesService.GetLastChangeId();
                timer.Restart();
                await SyncChangesService.ChangesSince(change);
                timer.Stop();

                AdvancedTestResults.Add(new TestResult("sync/changes/{0}/100 endpoint"
                    , 5500
                    , 11000
                    , timer.ElapsedMilliseconds, true));

                // Worked example: if the download takes 2 s, 3799/1048576 ≈ 0.003623, divided by 2
                // ≈ 0.00181, times 8 ≈ 0.0145, which Result shows as 0.01. Pass depends on the
                // service reporting SpeedInKb above zero.
                timer.Restart();
                var speed = await _diagnosticService.DownloadSpeed();
                timer.Stop();
                AdvancedTestResults.Add(new TestResult("Speed Test"
                    , 1000
                    , 3000
                    , ((3799 / 1024d / 1024d) / timer.Elapsed.TotalSeconds) * 8
                    , speed.SpeedInKb > 0
                    , "Mb/s"
                    , true));
                AdvancedTestsRunning = false;

            });
        }
        
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                    return;

                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// Loop guard for Init's polling. It is set true on entry and cleared by OnNavigateAway.
        /// </summary>
        bool active;

        /// <summary>
        /// Refreshes the live labels, reading the local change ID from the sync store and the
        /// remote one from the sync service. It is invoked on the main thread by Init's loop, so
        /// the property-change events fire there.
        /// </summary>
        private async Task GetLiveStats()
        {
            
            LocalChangeId = "Last local change ID: " + (await SyncStore.Instance).LastChangeId;
            var lastChangeId = await SyncChangesService.GetLastChangeId();
            ServerChangeId = "Last remote change ID: " + lastChangeId;
            // Bytes to megabytes, for example 52428800 bytes gives 50.00MB. Passing false means no
            // collection is forced before measuring.
            var memoryUsage = (decimal)(GC.GetTotalMemory(false) / 1024d / 1024d);
            MemoryUsage = $"Memory (RAM) Usage {Math.Round(memoryUsage, 2)}MB"; 
            var connectionTypes = CrossConnectivity.Current.ConnectionTypes.Select(x => x.ToString()).ToList();
            IsConnected = CrossConnectivity.Current.IsConnected ? "Connected!" : "Not connected!";
            // Aggregate throws on an empty sequence, so the no-connection case is handled
            // separately.
            if (connectionTypes.Any())
            {
                ConnectionType = "Connections: " + connectionTypes.Aggregate((x, y) => x + ", " + y);
            }
            else
            {
                ConnectionType = "Connections: None (Offline)";
            }

            // A null Bandwidths list is treated as empty, which selects the "Not applicable" text
            // below.
            var bandwidths = CrossConnectivity.Current.Bandwidths?.ToList() ?? new List<ulong>();

            if (bandwidths.Any())
            {
                
                // Each bandwidth value is divided by 1024 twice, for example 104857600 shows as
                // 100Mb/s.
                ConnectionSpeeds = "Supported speeds: " + bandwidths.Select(x => $"{Math.Round(x / 1024d / 1024d, 2)}Mb/s")
                                        .Aggregate((x, y) => x + ", " + y);
            }
            else
            {
                ConnectionSpeeds = "Supported speeds: Not applicable on cellular.";
            }
        }

        /// <summary>
        /// This method does not return until the page is left. After base.Init it loops, queuing a
        /// stats refresh on the main thread and waiting five seconds. Once OnNavigateAway clears
        /// active, the loop ends after the current delay.
        /// </summary>
        internal override async Task Init()
        {
            active = true;
            BaseUrl = TypedAppConfig.Current.BaseApiUrl;
            BaseSyncUrl = TypedAppConfig.Current.SyncUrl;

            var allTask = await RestTaskProcessor.Instance.GetTasks();

            // Only incomplete tasks are considered for the failed count, but TasksInQueue below
            // counts every task returned, including completed ones.
            var tasks = allTask.Where(t => !t.Completed).ToList();
            var failed = tasks.Where(t => t.FailedCount > 0).ToList();

            TasksInQueue = "Tasks in queue: " + allTask.Count;
            FailedTasks = "Failed tasks: " + failed.Count;

            // Both commands capture the lists loaded here, so they show that snapshot even after
            // the polled stats change.
            ViewFailedTasks = new BaseCommand(async param => { await SafeNavigate(new TaskInfoPageModel(failed)); });
            ViewAllTasks = new BaseCommand(async param => { await SafeNavigate(new TaskInfoPageModel(allTask.ToList())); });

            await base.Init();

            while (active)
            {
                Device.BeginInvokeOnMainThread(async () => await GetLiveStats());
                await Task.Delay(TimeSpan.FromSeconds(5));
            }
        }

        /// <summary>
        /// Clearing active stops Init's polling loop at its next check; one more refresh may
        /// already be queued.
        /// </summary>
        internal override void OnNavigateAway()
        {
            active = false;
            base.OnNavigateAway();
        }
    }
}
