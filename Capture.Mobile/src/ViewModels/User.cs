/*
 * Bindable user profile built on BaseViewModel; each setter raises a change notification by name
 * once the value actually differs. Setting Forename or Surname also rebuilds the stored Fullname.
 * ArtifactId doubles as the resource name from which UserAvatar loads an SVG image. Property names
 * are passed as literal strings, so renaming a property means updating its string as well.
 */
using System;
using Capture.Mobile.Shared.Enums;
using WELVOTO.Mobile.Models.BaseClasses;
using Xamarin.Forms;
using SvgImageSource = FFImageLoading.Svg.Forms.SvgImageSource;

namespace Capture.Mobile.ViewModels
{
	public class User : BaseViewModel
	{
		private string _fullname;
		private string _forename;
		private string _surname;
		private Guid _userId;
		private Gender _gender;
		private string _organisationId;
		private string _email;
		private string _displayName;
		private bool _isEnabled;
		private string _artifactId;
		private SalutationType _salutation;
		private DateTime _creationDate;
		private string _intercomUserHash;
		private SubscriptionType _subscriptionType;
		private string _userName;
		private bool _approved;

		public Guid UserId
		{
			get => _userId;
			set
			{
				if (_userId == value)
					return;

				_userId = value;
				RaisePropertyChanged("UserId");
			}
		}

		/// <summary>
		/// Stored rather than computed; it changes only when Forename or Surname is set, and no
		/// notification names it.
		/// </summary>
		public string Fullname => _fullname;

		public string Forename
		{
			get => _forename;
			set
			{
				// string.Equals is ordinal and case-sensitive, so changing only the letter case
				// still counts as a change.
				if (string.Equals(_forename, value))
					return;

				_forename = value;
				RaisePropertyChanged("Forename");
				// Concatenation treats null as empty, so Forename "Ann" with no surname yet gives
				// "Ann " with a trailing space.
				_fullname = _forename + " " + _surname;
			}
		}

		public Gender Gender
		{
			get => _gender;
			set
			{
				if (_gender == value)
					return;

				_gender = value;
				RaisePropertyChanged("Gender");
			}
		}

		public string OrganisationId
		{
			get => _organisationId;
			set
			{
				if (string.Equals(_organisationId, value))
					return;

				_organisationId = value;
				RaisePropertyChanged("OrganisationId");
			}
		}

		public string Surname
		{
			get => _surname;
			set
			{
				if (string.Equals(_surname, value))
					return;

				_surname = value;
				RaisePropertyChanged("Surname");
				_fullname = _forename + " " + _surname;
			}
		}

		public string Email
		{
			get => _email;
			set
			{
				if (string.Equals(_email, value))
					return;

				_email = value;
				RaisePropertyChanged("Email");
			}
		}

		public string DisplayName
		{
			get => _displayName;
			set
			{
				if (string.Equals(_displayName, value))
					return;

				_displayName = value;
				RaisePropertyChanged("DisplayName");
			}
		}

		public bool IsEnabled
		{
			get => _isEnabled;
			set
			{
				if (_isEnabled == value)
					return;

				_isEnabled = value;
				RaisePropertyChanged("IsEnabled");
			}
		}


		public string ArtifactId
		{
			get => _artifactId;
			set
			{
				if (string.Equals(_artifactId, value))
					return;

				_artifactId = value;
				// UserAvatar is derived from ArtifactId, so its binding is told to reload first.
				RaisePropertyChanged("UserAvatar");
				RaisePropertyChanged("ArtifactId");
			}
		}

		public ImageSource UserAvatar
		{
			get
			{
				// A new SVG source is created on every read, and ArtifactId is used as an embedded
				// resource name, not as a URL.
				return SvgImageSource.FromResource(ArtifactId);
			}
		}

		public SalutationType Salutation
		{
			get => _salutation;
			set
			{
				if (_salutation == value)
					return;

				_salutation = value;
				RaisePropertyChanged("Salutation");
			}
		}

		public DateTime CreationDate
		{
			get => _creationDate;
			set
			{
				// DateTime.Equals compares ticks only, so two times that differ only in Kind count
				// as equal and raise nothing.
				if (DateTime.Equals(_creationDate, value))
					return;

				_creationDate = value;
				RaisePropertyChanged("CreationDate");
			}
		}

		public string IntercomUserHash
		{
			get => _intercomUserHash;
			set
			{
				if (string.Equals(_intercomUserHash, value))
					return;

				_intercomUserHash = value;
				RaisePropertyChanged("IntercomUserHash");
			}
		}

		public SubscriptionType SubscriptionType
		{
			get => _subscriptionType;
			set
			{
				if (_subscriptionType == value)
					return;

				_subscriptionType = value;
				RaisePropertyChanged("SubscriptionType");
			}
		}

		public string UserName
		{
			get => _userName;
			set
			{
				if (string.Equals(_userName, value))
					return;

				_userName = value;
				RaisePropertyChanged("UserName");
			}
		}

		public bool Approved
		{
			get => _approved;
			set
			{
				if (_approved == value)
					return;

				_approved = value;
				RaisePropertyChanged("Approved");
			}
		}
	}
}
