/*
 * Backs a page for creating, editing or deleting one diary entry for a member, where the entry
 * type decides which inputs are shown and which service calls are made on save. The constructor
 * fixes the type, entry id and defaults, and Init then loads any existing entry's values into the
 * bindable properties and builds the commands. Saving reads those properties, validates the
 * type-specific input, then either sends one create request or separate update requests for each
 * changed field through the diary service. General entries can also carry one file, picked from
 * the gallery or the file picker and copied to a per-entry local path before it is uploaded as an
 * attachment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Common.Common;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.WriteModels;
using Capture.Mobile.ViewModels;
using Capture.Mobile.ViewModels.Extensions;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.Enums;
using WELVOTO.Mobile.Core.Utils;
using WELVOTO.Mobile.Models;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using static Capture.Mobile.Utils;
using AppResources = Capture.Mobile.Resx.AppResources;
using IDiaryEntry = Capture.Mobile.Shared.ReadModels.IDiaryEntry;
using DiaryEntryBase = Capture.Mobile.Shared.ReadModels.DiaryEntryBase;
using DiaryEntryType = Capture.Mobile.Shared.Enums.DiaryEntryType;
using DiaryArrivalEntry = Capture.Mobile.Shared.ReadModels.DiaryArrivalEntry;
using DiaryDepartureEntry = Capture.Mobile.Shared.ReadModels.DiaryDepartureEntry;
using DiaryGeneralEntry = Capture.Mobile.Shared.ReadModels.DiaryGeneralEntry;
using DiaryFoodEntry = Capture.Mobile.Shared.ReadModels.DiaryFoodEntry;
using DiarySleepEntry = Capture.Mobile.Shared.ReadModels.DiarySleepEntry;
using DiaryNappyEntry = Capture.Mobile.Shared.ReadModels.DiaryNappyEntry;
using MemberSummary = Capture.Mobile.Shared.ReadModels.MemberSummary;
using ArtifactSummary = Capture.Mobile.Shared.ReadModels.ArtifactSummary;
using Xamvvm;

namespace Capture.Mobile.Views.DailyDiary
{
	/// <summary>
	/// View model bound by the diary entry page; every setter raises a property change only when
	/// the value really differs, so repeated assignments cause no extra UI updates.
	/// </summary>
	public class DiaryEntryModel : CaptureBasePageModel
	{
		#region Fields

		private readonly IDiaryService _diaryService;
		private readonly IImageHelper _imageHelper;
		/// <summary>
		/// Either the existing entry's id or a new Guid; it is the id sent when creating, the id
		/// used for attachment calls, and part of every local artifact file path.
		/// </summary>
		private readonly Guid _entryId;
		/// <summary>
		/// Null means the page is creating a new entry; the save methods branch on this.
		/// </summary>
		private readonly IDiaryEntry _existingEntry;

		/// <summary>
		/// Set once the existing entry's values have been copied into the properties, so a later
		/// Init run does not overwrite what the user has since edited.
		/// </summary>
		private bool isModelSetForExistingEntry;
		private DateTime _entryDate;
		private TimeSpan _entryTime;
		private ImageSource _entryTypeIcon;
		private string _entryTypeName;
		private int _sleepDuration;
		private string _description;
		private string _nappyState;
		private string _foodQuantity;
		private ICommand _saveEntryCommand;
		private ICommand _deleteEntryCommand;
		private ICommand _removeAttachmentCommand;
		private ICommand _viewAttachmentCommand;
		private ICommand _fileUploadCommand;
		private Artifact _selectedAttachment;
		private bool _isNappyStateVisible;
		private bool _isFoodQuantityVisible;
		private bool _isSleepDurationVisible;
		private bool _isDescriptionVisible;
		private bool _isDeleteVisible;
		private bool _loading;

		private ObservableCollection<string> _nappyStates = new ObservableCollection<string>();
		private ObservableCollection<string> _foodQuantities = new ObservableCollection<string>();
		private ObservableCollection<ActionItem> _actionItems = new ObservableCollection<ActionItem>();

		#endregion

		#region Properties

		public DiaryEntryType EntryType { get; }

		public DateTime EntryDate
		{
			get => _entryDate;

			private set
			{
				if (DateTime.Equals(_entryDate, value))
				{
					return;
				}

				_entryDate = value;
				OnPropertyChanged();
			}
		}

		public TimeSpan EntryTime
		{
			get => _entryTime;

			set
			{
				if (TimeSpan.Equals(_entryTime, value))
				{
					return;
				}

				_entryTime = value;
				OnPropertyChanged();
			}
		}

		public MemberSummary Member { get; }

		public ImageSource EntryTypeIcon
		{
			get => _entryTypeIcon;

			private set
			{
				if (Equals(_entryTypeIcon, value))
				{
					return;
				}

				_entryTypeIcon = value;
				OnPropertyChanged();
			}
		}

		public string EntryTypeName
		{
			get => _entryTypeName;

			private set
			{
				if (string.Equals(_entryTypeName, value))
				{
					return;
				}

				_entryTypeName = value;
				OnPropertyChanged();
			}
		}

		public int SleepDuration
		{
			get => _sleepDuration;

			set
			{
				if (_sleepDuration == value)
				{
					return;
				}

				_sleepDuration = value;
				OnPropertyChanged();
			}
		}

		public string Description
		{
			get => _description;

			set
			{
				if (string.Equals(_description, value))
				{
					return;
				}

				_description = value;
				OnPropertyChanged();
			}
		}

		public string NappyState
		{
			get => _nappyState;

			set
			{
				if (string.Equals(_nappyState, value))
				{
					return;
				}

				_nappyState = value;
				OnPropertyChanged();
			}
		}

		public string FoodQuantity
		{
			get => _foodQuantity;

			set
			{
				if (string.Equals(_foodQuantity, value))
				{
					return;
				}

				_foodQuantity = value;
				OnPropertyChanged();
			}
		}

		public ICommand SaveEntryCommand
		{
			get => _saveEntryCommand;

			private set
			{
				if (Equals(_saveEntryCommand, value))
				{
					return;
				}

				_saveEntryCommand = value;
				OnPropertyChanged();
			}
		}

		public ICommand DeleteEntryCommand
		{
			get => _deleteEntryCommand;

			private set
			{
				if (Equals(_deleteEntryCommand, value))
				{
					return;
				}

				_deleteEntryCommand = value;
				OnPropertyChanged();
			}
		}

		public ICommand RemoveAttachmentCommand
		{
			get => _removeAttachmentCommand;

			private set
			{
				if (Equals(_removeAttachmentCommand, value))
				{
					return;
				}

				_removeAttachmentCommand = value;
				OnPropertyChanged();
			}
		}

		public ICommand ViewAttachmentCommand
		{
			get => _viewAttachmentCommand;

			private set
			{
				if (Equals(_viewAttachmentCommand, value))
				{
					return;
				}

				_viewAttachmentCommand = value;
				OnPropertyChanged();
			}
		}

		public ICommand FileUploadCommand
		{
			get => _fileUploadCommand;

			private set
			{
				if (Equals(_fileUploadCommand, value))
				{
					return;
				}

				_fileUploadCommand = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Holds at most one attachment; null means none is chosen or the user removed it.
		/// </summary>
		public Artifact SelectedAttachment
		{
			get => _selectedAttachment;

			private set
			{
				if (Equals(_selectedAttachment, value))
				{
					return;
				}

				_selectedAttachment = value;
				// The two visibility properties are computed from this value and raise no change
				// of their own, so they are refreshed here.
				OnPropertyChanged("IsUploadAttachmentVisible");
				OnPropertyChanged("IsViewAttachmentVisible");
				OnPropertyChanged();
			}
		}

		public ObservableCollection<string> NappyStates
		{
			get => _nappyStates;

			private set
			{
				if (Equals(_nappyStates, value))
				{
					return;
				}

				_nappyStates = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<string> FoodQuantities
		{
			get => _foodQuantities;

			private set
			{
				if (Equals(_foodQuantities, value))
				{
					return;
				}

				_foodQuantities = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<ActionItem> ActionItems
		{
			get => _actionItems;

			private set
			{
				if (Equals(_actionItems, value))
				{
					return;
				}

				_actionItems = value;
				OnPropertyChanged();
			}
		}

		public bool IsNappyStateVisible
		{
			get => _isNappyStateVisible;

			private set
			{
				if (_isNappyStateVisible == value)
				{
					return;
				}

				_isNappyStateVisible = value;
				OnPropertyChanged();
			}
		}

		public bool IsFoodQuantityVisible
		{
			get => _isFoodQuantityVisible;

			private set
			{
				if (_isFoodQuantityVisible == value)
				{
					return;
				}

				_isFoodQuantityVisible = value;
				OnPropertyChanged();
			}
		}

		public bool IsSleepDurationVisible
		{
			get => _isSleepDurationVisible;

			private set
			{
				if (_isSleepDurationVisible == value)
				{
					return;
				}

				_isSleepDurationVisible = value;
				OnPropertyChanged();
			}
		}

		public bool IsDescriptionVisible
		{
			get => _isDescriptionVisible;

			private set
			{
				if (_isDescriptionVisible == value)
				{
					return;
				}

				_isDescriptionVisible = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The upload option appears only for General entries that have no attachment yet; choosing
		/// a file hides it again through the setter above.
		/// </summary>
		public bool IsUploadAttachmentVisible => EntryType == DiaryEntryType.General && SelectedAttachment == null;

		public bool IsViewAttachmentVisible => SelectedAttachment != null;

		public bool IsDeleteVisible
		{
			get => _isDeleteVisible;

			private set
			{
				if (_isDeleteVisible == value)
				{
					return;
				}

				_isDeleteVisible = value;
				OnPropertyChanged();
			}
		}

		public bool IsAndroid { get; }

		public bool IsiOS { get; }

		/// <summary>
		/// Busy flag for the page, switched on around save work and file handling.
		/// </summary>
		public bool Loading
		{
			get => _loading;

			set
			{
				if (_loading == value)
				{
					return;
				}

				_loading = value;
				OnPropertyChanged();
			}
		}

		#endregion

		/// <summary>
		/// Member and type cannot change after construction. Passing an entry puts the page into
		/// edit mode, which shows delete and reuses the entry's id; its field values are loaded
		/// later in Init, not here.
		/// </summary>
		public DiaryEntryModel(MemberSummary member, DiaryEntryType entryType, DateTime date, IDiaryEntry entry = null)
		{
			Member = member;
			EntryType = entryType;
			_entryId = entry != null ? entry.Id : Guid.NewGuid();
			_existingEntry = entry;

			EntryDate = date;
			// New entries default to the current local time of day, matching how saving treats
			// EntryTime as local time.
			EntryTime = DateTime.Now.TimeOfDay;
			IsDeleteVisible = entry != null;

			_diaryService = new DiaryService();
			_imageHelper = DependencyService.Get<IImageHelper>();

			IsAndroid = CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android;
			IsiOS = CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS;

			// Runs after EntryDate and EntryTime are set, so only type-specific visibility, labels
			// and pick lists are set up here.
			SetDefaultsForEntryType(entryType);
		}

		/// <summary>
		/// Copies the existing entry once, then (re)creates all five commands before calling the
		/// base Init.
		/// </summary>
		internal override async Task Init()
		{
			Loading = true;

			if (_existingEntry != null && !isModelSetForExistingEntry)
			{
				await SetModelValuesForEntry(_existingEntry);

				isModelSetForExistingEntry = true;
			}

			// Save checks connectivity first, then validates per type; a validation alert leaves
			// success false, so the page stays open for correction.
			SaveEntryCommand = new Command(async () =>
			{
				if (!CrossConnectivity.Current.IsConnected)
				{
					await DisplayAlert(AppResources.NoInternet, AppResources.InternetConnectionErrorMsg, AppResources.OkButton);
					return;
				}

				var success = false;

				Loading = true;

				switch (EntryType)
				{
					case DiaryEntryType.Arrival:
						success = await SaveArrivalEntry();
						break;
					case DiaryEntryType.Nappy:
						// The picker value is a string and has to parse back into the enum; empty
						// or unparsable text is treated the same as no choice.
						if (string.IsNullOrEmpty(NappyState) || !Enum.TryParse(NappyState, out DiaryNappyState nappyState))
						{
							await DisplayErrorAlert(AppResources.NappyStateRequired);
						}
						else
						{
							success = await SaveNappyChangeEntry(nappyState);
						}

						break;
					case DiaryEntryType.Food:
						if (string.IsNullOrEmpty(FoodQuantity) || !Enum.TryParse(FoodQuantity, out DiaryFoodQuantity foodQuantity))
						{
							await DisplayErrorAlert(AppResources.FoodQuantityRequired);
						}
						else
						{
							success = await SaveFoodEntry(foodQuantity);
						}

						break;
					case DiaryEntryType.General:
						if (string.IsNullOrWhiteSpace(Description))
						{
							await DisplayErrorAlert(AppResources.DescriptionRequired);
						}
						else
						{
							success = await SaveGeneralEntry();
						}

						break;
					case DiaryEntryType.Sleep:
						// Zero or negative minutes are rejected, which also makes the uint cast
						// below safe.
						if (SleepDuration <= 0)
						{
							await DisplayErrorAlert(AppResources.SleepDurationRequired);
						}
						else
						{
							success = await SaveSleepEntry((uint)SleepDuration);
						}

						break;
					case DiaryEntryType.Departure:
						success = await SaveDepartureEntry();
						break;
				}

				Loading = false;

				// A save method returning true closes the page, and this also happens when nothing
				// changed and no request was sent.
				if (success)
				{
					await this.PopPageAsync();
				}
			});

			// Deleting asks for confirmation and closes the page only when the service reports
			// success; otherwise the service's message is shown.
			DeleteEntryCommand = new Command(async () =>
			{
				string question = AppResources.ConfirmEntryDelete;

				bool yes = await DisplayAlert(AppResources.Delete, question, AppResources.YesButton, AppResources.NoButton);

				if (yes)
				{
					ApiResponse response = await _diaryService.DeleteEntry(Member.Id, _entryId);
					if (response.Success)
					{
						await this.PopPageAsync();
					}
					else
					{
						await DisplayErrorAlert(response.Message);
					}
				}
			});

			// Only clears the selection locally; the server attachment is removed later by
			// SaveGeneralEntry once it sees the selection differs from the stored one.
			RemoveAttachmentCommand = new Command((param) =>
			{
				if (param is Artifact)
				{
					SelectedAttachment = null;
				}
			});

			ViewAttachmentCommand = new Command(async (param) =>
			{
				if (param is Artifact artifact)
				{
					// Images and videos open in a modal full-screen viewer given a one-item
					// collection; any other file type is opened by URL in the system browser.
					if (artifact.FileType == FileType.Image || artifact.FileType == FileType.Video)
					{
						var fullScreenModel = this.GetPageFromCache<FullScreenModel>(new FullScreenModel(artifact.Id, new ObservableCollection<Artifact> { artifact }));

						await this.PushModalPageAsync(fullScreenModel);
					}
					else
					{
						await Xamarin.Essentials.Browser.OpenAsync(artifact.Url, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
					}
				}
			});

			// Picks any file, writes its bytes to the artifact path for this entry and turns it
			// into the selected attachment when its extension maps to a known file type.
			FileUploadCommand = new Command(async () =>
			{
				try
				{
					FileData fileData = await CrossFilePicker.Current.PickFile();
					FileItem fileItem = null;

					if (fileData != null)
					{
						Loading = true;
						Guid artifactId = Guid.NewGuid();
						string ext = Path.GetExtension(fileData.FilePath);
						// The path is built from a fresh artifact id and the entry id, so each
						// pick writes to a new file.
						string filePathToSave = GetArtifactFilePath(artifactId, _entryId, ext);

						// A file with no bytes leaves fileItem null, so nothing is selected and no
						// alert is shown.
						if (fileData.DataArray.Length > 0)
						{
							//File saving
							await _imageHelper.SaveImage(fileData.DataArray, filePathToSave);

							//set file item
							var fileName = fileData.FileName;
							if (string.IsNullOrEmpty(fileName))
								fileName = GetFileNameFromPathOrUrl(fileData.FilePath);

							fileItem = new FileItem(fileName, filePathToSave);
						}

						if (fileItem != null)
						{
							//show button to preview file
							FileType fileType = Capture.Common.Common.Utils.GetFileType(Path.GetExtension(fileItem.FileName));
							// The default FileType value stands for an extension that is not
							// recognised.
							if (fileType != default(FileType))
							{
								string thumbnailFilePath;

								// Videos need a generated thumbnail image; for other files the
								// file itself is used as the thumbnail.
								if (fileType == FileType.Video)
								{
									thumbnailFilePath = await GetVideoThumbnailImage(fileItem.FullPath);
								}
								else
								{
									thumbnailFilePath = fileItem.FullPath;
								}

								var artifact = new Artifact
								{
									Id = artifactId,
									FileType = fileType,
									LocalPath = fileItem.FileName,
									ThumbnailLocalPath = thumbnailFilePath,
									Url = fileItem.FullPath,
									HighQualityUrl = fileItem.FullPath
								};
								artifact.ThumbnailImageSource = artifact.GetThumbnail();
								SelectedAttachment = artifact;
							}
							else
							{
								await this.DisplayErrorAlert("File type not supported. Please upload some other file.");
							}
						}

						Loading = false;
					}
				}
				catch (Exception)
				{
					// Any failure while picking or saving is swallowed and only the busy flag is
					// reset.
					Loading = false;
				}
			});

			Loading = false;

			await base.Init();
		}

		#region Set Data

		/// <summary>
		/// Clears all four input visibility flags, then turns on the ones for the given type. The
		/// name starts as the enum name and is replaced only for General and Nappy.
		/// </summary>
		private void SetDefaultsForEntryType(DiaryEntryType entryType)
		{
			IsNappyStateVisible = false;
			IsSleepDurationVisible = false;
			IsFoodQuantityVisible = false;
			IsDescriptionVisible = false;

			EntryTypeName = entryType.ToString();

			switch (entryType)
			{
				case DiaryEntryType.General:
					EntryTypeIcon = ResourceImage.UpdateIcon;
					EntryTypeName = "Update";
					IsDescriptionVisible = true;

					// Only General entries get the gallery actions, because only they take
					// attachments.
					var actionItems = GetFileActionItems();
					ActionItems = new ObservableCollection<ActionItem>(actionItems);
					break;
				case DiaryEntryType.Arrival:
					EntryTypeIcon = ResourceImage.ArrivedIcon;
					break;
				case DiaryEntryType.Departure:
					EntryTypeIcon = ResourceImage.DepartedIcon;
					break;
				case DiaryEntryType.Food:
					EntryTypeIcon = ResourceImage.FoodIcon;
					IsFoodQuantityVisible = true;
					IsDescriptionVisible = true;
					// The enum's default value is excluded from the choices, so the user cannot
					// pick it.
					var foods = WELVOTO.Mobile.Core.Utils.Common.ConvertEnumToReadableList<DiaryFoodQuantity>(new[] { default(DiaryFoodQuantity) });
					FoodQuantities = new ObservableCollection<string>(foods);
					break;
				case DiaryEntryType.Sleep:
					EntryTypeIcon = ResourceImage.SleepIcon;
					IsSleepDurationVisible = true;
					break;
				case DiaryEntryType.Nappy:
					EntryTypeIcon = ResourceImage.ChangedIcon;
					EntryTypeName = "Nappy Change";
					IsNappyStateVisible = true;
					var nappyStates = WELVOTO.Mobile.Core.Utils.Common.ConvertEnumToReadableList<DiaryNappyState>(new[] { default(DiaryNappyState) });
					NappyStates = new ObservableCollection<string>(nappyStates);
					break;
			}
		}

		/// <summary>
		/// Builds the two gallery actions; text is 16 by default and 10 on iOS tablets.
		/// </summary>
		private List<ActionItem> GetFileActionItems()
		{
			int fontSizeOverride = 16;

			if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS
			    && CrossDeviceInfo.Current.Idiom == Plugin.DeviceInfo.Abstractions.Idiom.Tablet)
			{
				fontSizeOverride = 10;
			}

			var actionItems = new List<ActionItem>
			{
				new ActionItem
				{
					Image = ResourceImage.CameraGallery,
					Label = "Pick Photo from Gallery",
					Command = new Command(async () => { await PickPhoto(); }),
					TargetType = typeof(DiaryEntryModel),
					FontSizeOverride = fontSizeOverride
				},
				new ActionItem
				{
					Image = ResourceImage.VideoGallery,
					Label = "Pick Video from Gallery",
					Command = new Command(async () => { await PickVideo(); }),
					TargetType = typeof(DiaryEntryModel),
					FontSizeOverride = fontSizeOverride
				}
			};

			return actionItems;
		}

		/// <summary>
		/// Converts the entry's recorded time to local in place on the entry object itself. The
		/// save methods later compare against this local value, so the conversion has to happen
		/// before any save.
		/// </summary>
		private async Task SetModelValuesForEntry(IDiaryEntry entry)
		{
			if (entry != null)
			{
				entry.DateRecorded = entry.DateRecorded.ToLocalTime();
				EntryDate = entry.DateRecorded;
				EntryTime = entry.DateRecorded.TimeOfDay;

				if (entry is DiaryGeneralEntry general)
				{
					Description = general.Description;
					await SetModelValuesForGeneralEntryAttachments(general);
				}
				else if (entry is DiaryFoodEntry food)
				{
					FoodQuantity = food.FoodQuantity.ToString();
					Description = food.Description;
				}
				else if (entry is DiarySleepEntry sleep)
				{
					// Arrival and departure entries have no fields beyond the time, so no branch
					// handles them.
					SleepDuration = Convert.ToInt32(sleep.DurationMinutes);
				}
				else if (entry is DiaryNappyEntry nappy)
				{
					NappyState = nappy.NappyState.ToString();
				}
			}
		}

		/// <summary>
		/// Only the first attachment is shown, and its display name comes from the last part of its
		/// URL.
		/// </summary>
		private async Task SetModelValuesForGeneralEntryAttachments(DiaryGeneralEntry general)
		{
			if (general != null && general.Attachments != null && general.Attachments.Count > 0)
			{
				ArtifactSummary artifact = general.Attachments.First();
				Artifact model = await artifact.MapArtifactReadModelToViewModel(_imageHelper);
				model.ThumbnailImageSource = model.GetThumbnail();
				model.LocalPath = GetFileNameFromPathOrUrl(artifact.Url);
				SelectedAttachment = model;
			}
		}

		#endregion

		#region Save Data

		/// <summary>
		/// Pattern shared by every save method: a new entry sends one create request with the
		/// client-made id; an existing entry sends an update only for each field that changed. A
		/// null response means nothing was sent, which counts as success without any alert.
		/// </summary>
		private async Task<bool> SaveArrivalEntry()
		{
			ApiResponse response = null;
			DateTime dateRecordedUtc = GetDateRecordedAsUtc();

			if (_existingEntry == null)
			{
				var createEntry = new CreateDiaryArrivalEntry
				{
					EntryId = _entryId,
					DateRecorded = dateRecordedUtc
				};

				response = await _diaryService.CreateArrivalEntry(Member.Id, createEntry);
			}
			else if (_existingEntry is DiaryArrivalEntry entry)
			{
				// Compares local to local, because the stored DateRecorded was made local when
				// loaded and the rebuilt UTC value is turned back to local here.
				if (entry.DateRecorded != GetLocalDateTime(dateRecordedUtc))
				{
					response = await _diaryService.UpdateEntryRecordedDate(Member.Id, entry.Id, dateRecordedUtc);
				}
			}

			if (response != null)
			{
				if (response.Success)
				{
					await DisplaySuccessAlert("Arrival entry saved successfully.");
				}
				else
				{
					await DisplayErrorAlert(response.Message);
				}

				return response.Success;
			}

			return true;
		}

		/// <summary>
		/// Date and nappy state are sent as separate requests when both changed, and response then
		/// holds the last call made.
		/// </summary>
		private async Task<bool> SaveNappyChangeEntry(DiaryNappyState nappyState)
		{
			ApiResponse response = null;
			DateTime dateRecordedUtc = GetDateRecordedAsUtc();

			if (_existingEntry == null)
			{
				var createEntry = new CreateDiaryNappyEntry
				{
					EntryId = _entryId,
					DateRecorded = dateRecordedUtc,
					NappyState = nappyState
				};

				response = await _diaryService.CreateNappyEntry(Member.Id, createEntry);
			}
			else if (_existingEntry is DiaryNappyEntry entry)
			{
				if (entry.DateRecorded != GetLocalDateTime(dateRecordedUtc))
				{
					response = await _diaryService.UpdateEntryRecordedDate(Member.Id, entry.Id, dateRecordedUtc);
				}

				if (entry.NappyState != nappyState)
				{
					response = await _diaryService.UpdateNappyEntryState(Member.Id, entry.Id, nappyState);
				}
			}

			if (response != null)
			{
				if (response.Success)
				{
					await DisplaySuccessAlert("Nappy change entry saved successfully.");
				}
				else
				{
					await DisplayErrorAlert(response.Message);
				}

				return response.Success;
			}

			return true;
		}

		/// <summary>
		/// An existing food entry can need up to three update calls (date, quantity, description);
		/// each is made only when its value differs.
		/// </summary>
		private async Task<bool> SaveFoodEntry(DiaryFoodQuantity foodQuantity)
		{
			ApiResponse response = null;
			DateTime dateRecordedUtc = GetDateRecordedAsUtc();

			if (_existingEntry == null)
			{
				var createEntry = new CreateDiaryFoodEntry
				{
					EntryId = _entryId,
					DateRecorded = dateRecordedUtc,
					FoodQuantity = foodQuantity,
					Description = Description
				};

				response = await _diaryService.CreateFoodEntry(Member.Id, createEntry);
			}
			else if (_existingEntry is DiaryFoodEntry entry)
			{
				if (entry.DateRecorded != GetLocalDateTime(dateRecordedUtc))
				{
					response = await _diaryService.UpdateEntryRecordedDate(Member.Id, entry.Id, dateRecordedUtc);
				}

				if (entry.FoodQuantity != foodQuantity)
				{
					response = await _diaryService.UpdateFoodEntryQuantity(Member.Id, entry.Id, foodQuantity);
				}

				if (entry.Description != Description)
				{
					response = await _diaryService.UpdateFoodEntryDescription(Member.Id, entry.Id, Description);
				}
			}

			if (response != null)
			{
				if (response.Success)
				{
					await DisplaySuccessAlert("Food entry saved successfully.");
				}
				else
				{
					await DisplayErrorAlert(response.Message);
				}

				return response.Success;
			}

			return true;
		}

		/// <summary>
		/// New entries are created first, and the attachment is uploaded only after that create
		/// call reports success. Existing entries update date and description, then reconcile the
		/// single attachment.
		/// </summary>
		private async Task<bool> SaveGeneralEntry()
		{
			ApiResponse response = null;
			DateTime dateRecordedUtc = GetDateRecordedAsUtc();

			if (_existingEntry == null)
			{
				var createEntry = new CreateDiaryGeneralEntry
				{
					EntryId = _entryId,
					DateRecorded = dateRecordedUtc,
					Description = Description
				};

				response = await _diaryService.CreateGeneralEntry(Member.Id, createEntry);

				if (!response.Success)
				{
					await DisplayErrorAlert(response.Message);
					return false;
				}

				if (SelectedAttachment != null)
				{
					// On iOS the new entry id is added once to the app state's list of diary
					// uploads before the attachment is sent.
					if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS)
					{
						var uploads = App.State.DiaryUploads;

						if (!uploads.Contains(createEntry.EntryId))
						{
							uploads.Add(createEntry.EntryId);
							App.State.Set(uploads);
						}
					}

					await SaveAttachment(SelectedAttachment.Id, SelectedAttachment.Url);
				}

				await DisplaySuccessAlert("Update saved successfully.");
				return true;
			}
			else if (_existingEntry is DiaryGeneralEntry entry)
			{
				if (entry.DateRecorded != GetLocalDateTime(dateRecordedUtc))
				{
					response = await _diaryService.UpdateEntryRecordedDate(Member.Id, entry.Id, dateRecordedUtc);
				}

				if (entry.Description != Description)
				{
					response = await _diaryService.UpdateGeneralEntryDescription(Member.Id, entry.Id, Description);
				}

				if (response != null && !response.Success)
				{
					await DisplayErrorAlert(response.Message);
					return false;
				}

				// Both flags start true so that a step which is not needed does not count as a
				// failure.
				Guid? existingAttachmentId = null;
				bool attachmentDeleted = true;
				bool attachmentSaved = true;

				if (entry.Attachments != null && entry.Attachments.Count > 0)
				{
					existingAttachmentId = entry.Attachments.FirstOrDefault()?.Id;
				}

				// The old attachment is deleted when it was removed or replaced. For example,
				// stored id A with selection B deletes A here and then adds B below; selection A
				// does neither.
				if (existingAttachmentId != null && (SelectedAttachment == null || SelectedAttachment.Id != existingAttachmentId))
				{
					attachmentDeleted = await DeleteAttachment(existingAttachmentId.Value);
				}

				// Also true when there was no stored attachment (null id), so a first attachment
				// on an existing entry is added.
				if (SelectedAttachment != null && (SelectedAttachment.Id != existingAttachmentId))
				{
					attachmentSaved = await SaveAttachment(SelectedAttachment.Id, SelectedAttachment.Url);
				}

				await DisplaySuccessAlert("Update saved successfully.");
				return attachmentDeleted && attachmentSaved;
			}

			// Reached only when the existing entry is not a General entry, in which case nothing
			// is sent.
			return true;
		}

		/// <summary>
		/// Receives minutes already checked to be positive by the save command.
		/// </summary>
		private async Task<bool> SaveSleepEntry(uint sleepDuration)
		{
			ApiResponse response = null;
			DateTime dateRecordedUtc = GetDateRecordedAsUtc();

			if (_existingEntry == null)
			{
				var createEntry = new CreateDiarySleepEntry
				{
					EntryId = _entryId,
					DateRecorded = dateRecordedUtc,
					DurationMinutes = sleepDuration
				};

				response = await _diaryService.CreateSleepEntry(Member.Id, createEntry);
			}
			else if (_existingEntry is DiarySleepEntry entry)
			{
				if (entry.DateRecorded != GetLocalDateTime(dateRecordedUtc))
				{
					response = await _diaryService.UpdateEntryRecordedDate(Member.Id, entry.Id, dateRecordedUtc);
				}

				if (entry.DurationMinutes != sleepDuration)
				{
					response = await _diaryService.UpdateSleepEntryDuration(Member.Id, entry.Id, sleepDuration);
				}
			}

			if (response != null)
			{
				if (response.Success)
				{
					await DisplaySuccessAlert("Sleep entry saved successfully.");
				}
				else
				{
					await DisplayErrorAlert(response.Message);
				}

				return response.Success;
			}

			return true;
		}

		/// <summary>
		/// Like arrival, only the recorded time can change for an existing departure entry.
		/// </summary>
		private async Task<bool> SaveDepartureEntry()
		{
			ApiResponse response = null;
			DateTime dateRecordedUtc = GetDateRecordedAsUtc();

			if (_existingEntry == null)
			{
				var createEntry = new CreateDiaryDepartureEntry
				{
					EntryId = _entryId,
					DateRecorded = dateRecordedUtc
				};

				response = await _diaryService.CreateDepartureEntry(Member.Id, createEntry);
			}
			else if (_existingEntry is DiaryDepartureEntry entry)
			{
				if (entry.DateRecorded != GetLocalDateTime(dateRecordedUtc))
				{
					response = await _diaryService.UpdateEntryRecordedDate(Member.Id, entry.Id, dateRecordedUtc);
				}
			}

			if (response != null)
			{
				if (response.Success)
				{
					await DisplaySuccessAlert("Departure entry saved successfully.");
				}
				else
				{
					await DisplayErrorAlert(response.Message);
				}

				return response.Success;
			}

			return true;
		}

		#endregion Save Data

		#region General Entry Attachments

		/// <summary>
		/// Sends the local file path of the selected artifact together with its id, under this
		/// page's entry id.
		/// </summary>
		private async Task<bool> SaveAttachment(Guid artifactId, string filePath)
		{
			var response = await _diaryService.AddGeneralEntryAttachment(Member.Id, _entryId, artifactId, filePath);
			if (!response.Success)
			{
				await DisplayErrorAlert("Failed to save attachment.");
			}

			return response.Success;
		}

		/// <summary>
		/// Shows its own alert on failure and reports success back to SaveGeneralEntry.
		/// </summary>
		private async Task<bool> DeleteAttachment(Guid artifactId)
		{
			var response = await _diaryService.RemoveGeneralEntryAttachment(Member.Id, _entryId, artifactId, null);
			if (!response.Success)
			{
				await DisplayErrorAlert("Failed to delete attachment.");
			}

			return response.Success;
		}

		/// <summary>
		/// The picking runs on the main thread through BeginInvokeOnMainThread, so this task
		/// finishes before the user has chosen a video.
		/// </summary>
		private async Task PickVideo()
		{
			Guid artifactId = Guid.NewGuid();

			//Get Video
			if (!CrossMedia.Current.IsPickVideoSupported)
			{
				await DisplayErrorAlert(AppResources.VideoPermissionMsg);
				return;
			}

			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					var file = await CrossMedia.Current.PickVideoAsync();
					if (file == null)
						return;

					Loading = true;

					// The saved copy keeps the picked file's extension under a path built from the
					// artifact and entry ids.
					string ext = Path.GetExtension(file.Path);
					string filePath = GetArtifactFilePath(artifactId, _entryId, ext);

					// The copy completes before the thumbnail below is generated from it.
					await _imageHelper.SaveImage(file.Path, filePath);

					string fileName = GetFileNameFromPathOrUrl(file.Path);

					var artifact = new Artifact
					{
						Id = artifactId,
						FileType = FileType.Video,
						LocalPath = fileName,
						Url = filePath,
						HighQualityUrl = filePath,
						ThumbnailLocalPath = await GetVideoThumbnailImage(filePath),
					};
					artifact.ThumbnailImageSource = artifact.GetThumbnail();

					// Deleting original file copy.
					await _imageHelper.DeleteFile(file.Path);

					SelectedAttachment = artifact;

					Loading = false;
				}
				catch (Exception ex)
				{
					// The busy flag is not reset on this path, and an exception alert shows the
					// message.
					await DisplayExceptionAlert(ex);
				}
			});
		}

		/// <summary>
		/// Returns an empty string for an empty path; iOS uses the synchronous helper, other
		/// platforms the async one, both at normal size.
		/// </summary>
		private async Task<string> GetVideoThumbnailImage(string videoFilePath)
		{
			string thumbnailFilePath = string.Empty;

			if (!string.IsNullOrEmpty(videoFilePath))
			{
				if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS)
				{
					thumbnailFilePath = _imageHelper.GetVideoThumbnail(videoFilePath, ImageSize.Normal);
				}
				else
				{
					thumbnailFilePath = await _imageHelper.GetVideoThumbnailAsync(videoFilePath, ImageSize.Normal);
				}
			}

			return thumbnailFilePath;
		}

		/// <summary>
		/// Same flow as PickVideo, except the image copy serves as its own thumbnail and the photo
		/// is requested at medium size.
		/// </summary>
		private async Task PickPhoto()
		{
			//Get Photo
			if (!CrossMedia.Current.IsPickPhotoSupported)
			{
				await DisplayErrorAlert(AppResources.PhotoPermissionMsg);
				return;
			}

			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					var mediaFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Medium });
					if (mediaFile == null)
						return;

					Loading = true;

					Guid id = Guid.NewGuid();
					string ext = Path.GetExtension(mediaFile.Path);
					string filePath = GetArtifactFilePath(id, _entryId, ext);
					await _imageHelper.SaveImage(mediaFile.Path, filePath);

					string fileName = GetFileNameFromPathOrUrl(mediaFile.Path);

					var artifact = new Artifact
					{
						Id = id,
						FileType = FileType.Image,
						LocalPath = fileName,
						ThumbnailLocalPath = filePath,
						Url = filePath,
						HighQualityUrl = filePath
					};
					artifact.ThumbnailImageSource = artifact.GetThumbnail();

					// Deleting original file copy.
					await _imageHelper.DeleteFile(mediaFile.Path);

					SelectedAttachment = artifact;

					Loading = false;
				}
				catch (Exception ex)
				{
					await DisplayExceptionAlert(ex);
				}
			});
		}

		#endregion General Entry Attachments

		#region Utils

		/// <summary>
		/// Builds a local time from the chosen date plus the hours and minutes of EntryTime, with
		/// seconds set to zero, then converts it to UTC. For example, EntryTime 14:37:52 in a zone
		/// at UTC+10 becomes 14:37:00 local and 04:37:00 UTC.
		/// </summary>
		private DateTime GetDateRecordedAsUtc()
		{
			DateTime date = new DateTime(EntryDate.Year, EntryDate.Month, EntryDate.Day,
				EntryTime.Hours, EntryTime.Minutes, 0, DateTimeKind.Local);
			return date.ToUniversalTime();
		}

		/// <summary>
		/// Given the UTC value from GetDateRecordedAsUtc, this gives local time for comparison with
		/// a loaded entry's localized DateRecorded.
		/// </summary>
		private DateTime GetLocalDateTime(DateTime date)
		{
			return date.ToLocalTime();
		}

		/// <summary>
		/// The three alert helpers differ only in title: Attention for errors, Oops for exceptions,
		/// Done for success.
		/// </summary>
		private async Task DisplayErrorAlert(string message)
		{
			await DisplayAlert(AppResources.Attention, message, AppResources.OkButton);
		}

		private async Task DisplayExceptionAlert(Exception ex)
		{
			await DisplayAlert(AppResources.Oops, ex.Message, AppResources.OkButton);
		}

		private async Task DisplaySuccessAlert(string message)
		{
			await DisplayAlert(AppResources.Done, message, AppResources.OkButton);
		}
		#endregion Utils
	}
}
