using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reactive.Linq;
using WELVOTO.Mobile.Models.Constants;

namespace Capture.Mobile.Services.LocalModels {
	/// <summary>
	/// Same recipient shape as SendEmailRequest but with no Subject; only Message carries text.
	/// </summary>
	public class SendSmsRequest : INotifyPropertyChanged {
		private bool _AllTeachers;
		private bool _AllStudents;
		private List<Guid> _Members;
		private List<Guid> _Groups;
		private List<Guid> _Teachers;
		private string _Message;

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
            // Re-assigning the current flag value raises nothing.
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
            // This is a reference comparison. In-place Add or Remove on the current list raises no
            // event, but a new list with the same contents does.
            set {
                // Validate its changed
                if (!object.Equals(this._Members, value)) {
					// The caller's list instance is stored, not a copy, so later changes to it go
					// unreported.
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

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Capture.Mobile.Services.LocalModels.SendSmsRequest"/> class.
		/// </summary>
		public SendSmsRequest() {
			
		}

		#region Validation Methods

		/// <summary>
		/// Raises the property changed event.
		/// </summary>
		/// <param name="eventArgs">Event arguments.</param>
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) {
			// The handler is read once into a local, so removing a subscriber concurrently cannot
			// null it between the check and the call.
			var handler = PropertyChanged;
			if (handler != null) {
				handler(this, eventArgs);
			}
		}

		#endregion
	}
}
