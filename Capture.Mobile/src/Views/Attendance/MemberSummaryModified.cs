/*
 * Adds per-row attendance state (present, departed and an absence reason) to a member summary read
 * model and raises PropertyChanged so bound views refresh. Each setter returns early when the new
 * value equals the stored one, so repeated assignments raise no event. A change to Reason may also
 * populate Reasons, which raises its own notification before the Reason one.
 */
namespace Capture.Mobile.Views.Attendance
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using Capture.Mobile.Shared.ReadModels;

    public class MemberSummaryModified : MemberSummary, INotifyPropertyChanged
    {
        private bool _isPresent;

        private bool _hasDeparted;

        private string _reason;

        public bool IsPresent
        {
            get => this._isPresent;

            set
            {
                if (this._isPresent == value)
                {
                    return;
                }

                this._isPresent = value;
                OnPropertyChanged(nameof(IsPresent));
            }
        }

        public bool HasDeparted
        {
            get => this._hasDeparted;

            set
            {
                if (this._hasDeparted == value)
                {
                    return;
                }

                this._hasDeparted = value;
                OnPropertyChanged(nameof(HasDeparted));
            }
        }

        public string Reason
        {
            get => this._reason;

            set
            {
                // Ordinal comparison treats a case-only difference as a change; null against null
                // counts as equal, so assigning null before any reason is set leaves Reasons null.
                if (string.Equals(this._reason, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._reason = value;

                // Reasons stays null until Reason is first set, and is kept after that: a new
                // collection would reset the row's picker while its pick sets Reason, and the
                // picker and SelectedReason would then swing between the reasons without end.
                this.Reasons = this.Reasons ?? new ObservableCollection<string>
                                    {
                                     "Sickness",
                                     "Holiday",
                                     "Other"
                                    };
                OnPropertyChanged(nameof(Reason));
            }
        }

        private ObservableCollection<string> _reasons;
        public ObservableCollection<string> Reasons
        {
            get => this._reasons;

            set
            {
                // ObservableCollection does not override Equals, so this is a reference check: the
                // same instance or two nulls skip the event, while a new collection with identical
                // items still raises it.
                if (object.Equals(this._reasons, value))
                {
                    return;
                }

                this._reasons = value;
                this.OnPropertyChanged(nameof(Reasons));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the null-conditional call does nothing.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
