/*
 * Shows REST task records as display strings and lets the user reload or retry failed ones. The
 * constructor maps the given tasks through Map into RestTaskInfoSimple rows. Refresh replaces them
 * with the incomplete, previously failed tasks from RestTaskProcessor.Instance and recomputes
 * FailedListEmpty. RetryAll asks for confirmation, then resets failed tasks on the same processor
 * and starts processing.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using WELVOTO.Mobile.Core.Services;
using WELVOTO.Mobile.Core.Services.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.Views
{
    /// <summary>
    /// Display-only projection built by Map, where every field is a preformatted string and most
    /// already carry a label prefix such as "TryCount: ".
    /// </summary>
    public class RestTaskInfoSimple
    {
        public string RestUrl { get; set; }
        public string Values { get; set; }
        public string Method { get; set; }
        public string Id { get; set; }
        public string DependentTaskId { get; set; }
        public string Completed { get; set; }
        public string InProcess { get; set; }
        public string ErrorMessages { get; set; }
        public string TryCount { get; set; }
        public string FilePaths { get; set; }
        public string FailedCount { get; set; }
        public string Data { get; set; }
    }

	public class TaskInfoPageModel : CaptureBasePageModel
	{
		private bool _isRefreshing;

        private ObservableCollection<RestTaskInfoSimple> _tasks;

		public ObservableCollection<RestTaskInfoSimple> Tasks
        {
            get
            {
                return _tasks;
            }
            private set
            {
                // PropertyChanged fires only when a different collection instance is assigned, so
                // Refresh has to assign a new collection rather than edit items for bindings to
                // update.
                if (Equals(_tasks, value))
                    return;
                _tasks = value;
                OnPropertyChanged();
            }
        }

        private bool _failedListEmpty;

        /// <summary>
        /// True when the current list has no rows; it is recomputed after each assignment of Tasks
        /// in the constructor and in Refresh.
        /// </summary>
        public bool FailedListEmpty
        {
            get
            {
                return _failedListEmpty;
            }
            private set 
            { 
                if (_failedListEmpty == value)
                    return;
                _failedListEmpty = value;
                OnPropertyChanged();
            }
        }

        public bool IsRefreshing
		{
			get { return _isRefreshing; }
			set
			{
				if (_isRefreshing == value)
					return;
				_isRefreshing = value;
				OnPropertyChanged();
			}
		}

        private ICommand _viewError;

		public ICommand ViewError
        {
            get { return _viewError; }
            private set
            {
                if (Equals(_viewError, value))
                    return;
                _viewError = value;
                OnPropertyChanged();
            }
        }

        private ICommand _refresh;

		public ICommand Refresh
        {
            get { return _refresh; }
            private set
            {
                if (Equals(_refresh, value))
                    return;
                _refresh = value;
                OnPropertyChanged();
            }
        }

        private ICommand _retryAll;

		public ICommand RetryAll
        {
            get { return _retryAll; }
            private set
            {
                if (Equals(_retryAll, value))
                    return;
                _retryAll = value;
                OnPropertyChanged();
            }
        }

		public TaskInfoPageModel(IList<RestTaskInfo> tasks)
		{
            Tasks = new ObservableCollection<RestTaskInfoSimple>(tasks.Select(t => Map(t)));
            FailedListEmpty = Tasks.Count == 0;
            // A non-string parameter is ignored, so nothing opens; a string is wrapped in
            // ViewErrorModel and passed to SafeNavigate.
            ViewError = new BaseCommand(async param => { if (param is string s) await SafeNavigate<ViewErrorModel>(new ViewErrorModel(s)); });
            Refresh = new Command(async () =>
            {
                IsRefreshing = true;
                var failedTasks = await GetFailedTasks();
                // This replaces the constructor's original input, so after a refresh only failed,
                // incomplete tasks are listed.
                Tasks = new ObservableCollection<RestTaskInfoSimple>(failedTasks.Select(t => Map(t)));
                FailedListEmpty = Tasks.Count == 0;
                IsRefreshing = false;
            });
            RetryAll = new BaseCommand(async param =>
            {
                // The retry runs only when the user picks the Yes button in the alert.
                if (await DisplayAlert(AppResources.FailedTasks, AppResources.RetryFailedTasks, AppResources.YesButton, AppResources.NoButton))
                    await RetryFailedTasks();
            });
        }

        private async Task<IEnumerable<RestTaskInfo>> GetFailedTasks()
        {
            // For example, a task with Completed false and FailedCount 2 is included, while a
            // completed task or one with FailedCount 0 is not.
            return await RestTaskProcessor.Instance.GetTasks(t => !t.Completed && t.FailedCount > 0);
        }

        private async Task RetryFailedTasks()
        {
            var failed = RestTaskProcessor.Instance;
            // Process is called only after the awaited reset has finished.
            await failed.ResetFailedTasks();
            failed.Process();
        }

        private RestTaskInfoSimple Map (RestTaskInfo task)
        {
            var t = new RestTaskInfoSimple();
            t.Id = task.Id.ToString();
            t.Completed = "Completed: " + task.Completed.ToString();
            t.Data = "Data: " + task.Data;
            // Null collections fall back to empty ones because string.Join throws on a null
            // sequence; two ids give "DependentTaskIds: id1,id2".
            t.DependentTaskId = "DependentTaskIds: " + string.Join(",", task.DependentTaskIds ?? new List<Guid>());
            // Unlike most fields, error text gets no label prefix.
            t.ErrorMessages = string.Join("\r\n\r\n", task.ErrorMessages ?? string.Empty);
            t.TryCount = "TryCount: " + task.TryCount.ToString();
            t.FailedCount = "FailCount: " + task.FailedCount.ToString();
            // Entries are separated by two CRLF pairs, so each path or value shows as its own
            // paragraph.
            t.FilePaths = "Files: " + string.Join("\r\n\r\n", task.FilePaths ?? new List<string>());
            t.InProcess = "In Process: " + task.InProcess.ToString();
            // For example, URL /api/items with method M gives "Url: /api/items (M)".
            t.RestUrl = "Url: " + task.RestUrl + " (" + task.Method.ToString() + ")";
            t.Values = "Values: " + string.Join("\r\n\r\n", task.Values ?? new string[] { });
            return t;
        }
    }
}
