/*
 * Backs the About page: its refresh command runs LoadData, which reads release notes, sync count,
 * sync history and location from a lazily created AboutDataSource, and the app version from
 * Xamarin.Essentials. Each value goes into a bindable property whose setter raises
 * PropertyChanged. Nothing is loaded in the constructor, so the properties stay null until the
 * command runs.
 */
using CalroLix.DataSources;
using CalroLix.Properties;
using SharedClasses.DataSources;
using SharedClasses.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using SharedClasses.Utilities;

namespace SharedClasses.ViewModel
{
    public class AboutPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Created on the first use of Value, with thread-safe initialisation, so the data source
        /// is not built until LoadData first runs.
        /// </summary>
        private readonly Lazy<AboutDataSource> _aboutData;
        private ObservableCollection<ReleaseNote> _releaseNotes;
        private string _releaseCode;
        private string _versionNo;
        private string _syncCount;
        private string _syncDate;
        private AccountLocation _location;

        public Command RefreshDataCommand => new Command(LoadData);
        public AboutPageViewModel()
        {
            Title = AppResources.about_header;
            IsBackButtonVisible = true;
            SettingsSelectedColor = "#FFFFFF";
            _aboutData = new Lazy<AboutDataSource>(true);
        }

        /// <summary>
        /// Async void so it can serve as a command action. Any exception is written to the console,
        /// and properties after the failing step keep their earlier values.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                // UserLogin has no setter and reads the session on each get, so this notification
                // makes bindings re-read it for the current session.
                OnPropertyChanged("UserLogin");
                var releaseNotes = _aboutData.Value.GetReleaseNotes();
                if (releaseNotes != null && releaseNotes.Any())
                {
                    // The first note supplies the code, so an ID of 42 gives the Code_txt text
                    // followed by "42". With no notes, the code and the list keep their previous
                    // values.
                    ReleaseCode = string.Concat(AppResources.Code_txt, releaseNotes.FirstOrDefault().ReleaseNoteID.ToString());
                    ReleaseNotes = new ObservableCollection<ReleaseNote>(releaseNotes);
                }
                if (Device.RuntimePlatform == Device.iOS)
                {
                    VersionNo = VersionTracking.CurrentBuild;
                }
                else
                {
                    VersionNo = VersionTracking.CurrentVersion;
                }
                var count = await _aboutData.Value.GetSyncCount();
                this.SyncCount = string.Concat(count.ToString(), " ", AppResources.Records_txt);
                this.Location = _aboutData.Value.GetLocationDetailsByID(Preferences.Get("LocationCode", ""));
                var syncDetails = await _aboutData.Value.GetSyncDetails();
                if (syncDetails != null && syncDetails.Any())
                {
                    // Shows the first entry's upload time as day, abbreviated month, four-digit
                    // year, 24-hour time and an AM/PM designator. With no entries, the stored last
                    // login text is shown instead.
                    SyncDate = syncDetails.FirstOrDefault()?.UploadDate.ToString("dd-MMM-yyyy HH:mm tt");
                }
                else
                {
                    SyncDate = Preferences.Get("LastLoginTime", string.Empty);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public UserLogin UserLogin => AppSettings.UserSession;
        public ObservableCollection<ReleaseNote> ReleaseNotes
        {
            get => _releaseNotes;
            set => SetProperty(ref _releaseNotes, value);
        }

        public string ReleaseCode
        {
            get => _releaseCode;
            set => SetProperty(ref _releaseCode, value);
        }

        public string VersionNo
        {
            get => _versionNo;
            set => SetProperty(ref _versionNo, value);
        }

        public string SyncCount
        {
            get => _syncCount;
            set => SetProperty(ref _syncCount, value);
        }

        public string SyncDate
        {
            get => _syncDate;
            set => SetProperty(ref _syncDate, value);
        }

        public AccountLocation Location
        {
            get => _location;
            set => SetProperty(ref _location, value);
        }
    }
}
