using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Linq;
using PCLStorage;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Plugin.FilePicker;
using Plugin.Media.Abstractions;
using Plugin.Media;
using WELVOTO.Mobile.Models.Constants;

namespace Capture.Mobile.Services.LocalModels
{
    /// <summary>
    /// Recipient selection for an email send. The flags and the id lists are separate fields, and
    /// nothing here reconciles AllTeachers with the contents of Teachers.
    /// </summary>
    public class SendEmailRequest : INotifyPropertyChanged {
        private bool _AllTeachers;
		private bool _AllStudents;
        /// <summary>
        /// The id lists start null, not empty, so readers must allow for null.
        /// </summary>
        private List<Guid> _Members;
        private List<Guid> _Groups;
        private List<Guid> _Teachers;
        private string _Message;
        private string _Subject;

        #region Interface Implementations

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Model Properties

        /// <summary>
        /// Gets or sets a value indicating whether all teachers are included.
        /// </summary>
        /// <value><c>true</c> if all teachers are included.</value>
        public bool AllTeachers {
            get {
                return _AllTeachers;
            }
            // Setting the same bool twice raises the event only once.
            set {
                // Validate that its changed
                if (_AllTeachers != value) {
                    _AllTeachers = value;
                    OnPropertyChanged(Api.PData.AllTeachers);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all students are included.
        /// </summary>
        /// <value><c>true</c> if all students are included.</value>
        public bool AllStudents {
            get {
                return _AllStudents;
            }
            set {
                // Validate that its changed
                if (_AllStudents != value) {
                    _AllStudents = value;
                    OnPropertyChanged(Api.PData.AllStudents);
                }
            }
        }

        /// <summary>
        /// Gets or sets the members.
        /// </summary>
        /// <value>The members.</value>
        public List<Guid> Members {
            get {
                return _Members;
            }
            // object.Equals on a List<Guid> compares references. Adding an id to the current list
            // raises no event, while assigning a new list with the same ids does. Assigning null
            // over null raises nothing.
            set {
                // Validate its changed
                if (!object.Equals(this._Members, value)) {
                    // The list is kept by reference, so later edits by the caller show up here
                    // without any notification.
                    this._Members = value;
                    OnPropertyChanged(Api.PData.Members);
                }
            }
        }

        /// <summary>
        /// Gets or sets the groups.
        /// </summary>
        /// <value>The groups.</value>
        public List<Guid> Groups {
            get {
                return _Groups;
            }
            set {
                // Validate its changed
                if (!object.Equals(this._Groups, value)) {
                    this._Groups = value;
                    OnPropertyChanged(Api.PData.Groups);
                }
            }
        }

        /// <summary>
        /// Gets or sets the teachers.
        /// </summary>
        /// <value>The teachers.</value>
        public List<Guid> Teachers {
            get {
                return _Teachers;
            }
            set {
                // Validate its changed
                if (!object.Equals(this._Teachers, value)) {
                    this._Teachers = value;
                    OnPropertyChanged(Api.PData.Teachers);
                }
            }
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message {
            get {
                return _Message;
            }
            set {
                // Validate that it has changed
                if (!string.Equals(this._Message, value, StringComparison.Ordinal)) {
                    this._Message = value;
                    OnPropertyChanged(Api.PData.Message);
                }
            }
        }

        /// <summary>
        /// Gets or sets the subject.
        /// </summary>
        /// <value>The subject.</value>
        public string Subject {
            get {
                return _Subject;
            }
            set {
                // Validate that it has changed
                if (!string.Equals(this._Subject, value, StringComparison.Ordinal)) {
                    // The subject is compared ordinally, like Message, so a case-only edit counts
                    // as a change.
                    this._Subject = value;
                    OnPropertyChanged(Api.PData.Subject);
                }
            }
        }

        /// <summary>
        /// The attachments' bytes, as EmailMessage carries them.
        /// </summary>
        public List<byte[]> upload { get; set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Capture.Mobile.Services.LocalModels.SendEmailRequest"/> class.
        /// </summary>
        public SendEmailRequest() {

        }

        #region Validation Methods

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        /// <param name="eventArgs">Event arguments.</param>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) {
            // The local copy guards against the handler list emptying between the check and the
            // call.
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, eventArgs);
            }
        }

        #endregion
    }
}
