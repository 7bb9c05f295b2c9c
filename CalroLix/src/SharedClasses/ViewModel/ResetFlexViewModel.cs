/*
 * Resets the app to a fresh location setup. ResetFlex refuses to run in offline mode, uploads
 * label history and stops when the reply is "Unauthorized". It then clears the session, saved
 * location, preferences and settings, drops and recreates the listed local tables, reinitialises
 * the database and makes the location page the main page. After that, it deletes CSV log files in
 * the background, flags preview and detail pages for a data refresh and tracks a reset event.
 * IsShowIndicator stays true for the whole run and is cleared in finally on every path, including
 * early returns and exceptions. BackAction pops the modal page when navigation is allowed.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Windows.Input;
using CalroLix;
using CalroLix.DataSources;
using CalroLix.Properties;
using SharedClasses.Model;
using System.IO;
using System.Linq;
using SharedClasses.Utilities;
using System.Collections.Generic;
using CalroLix.Pages;
using CalroLix.LiteViews;

namespace SharedClasses.ViewModel
{
    public class ResetFlexViewModel : BaseViewModel
    {
        /// <summary>
        /// Backs IsShowIndicator, which ResetFlex sets for its whole run.
        /// </summary>
        private bool _isShowIndicator;

        public ResetFlexViewModel()
        {
            ResetFlexCommand = new Command(ResetFlex);
            BackCommand = new Command(BackAction);
        }
        
        public ICommand ResetFlexCommand { get; set; }
        public Command BackCommand { get; set; }

        public bool IsShowIndicator
        {
            get { return _isShowIndicator; }
            set { SetProperty(ref _isShowIndicator, value); }
        }

        public string LocationCode
        {
            // Null when no session exists, because of the null-conditional read.
            get { return AppSettings.UserSession?.LocationCode; }
        }

        /// <summary>
        /// Being async void, it cannot be awaited by the command, so every exception is caught
        /// inside and only written to the console.
        /// </summary>
        private async void ResetFlex()
        {
            try
            {
                IsShowIndicator = true;

                // When CanNavigate returns false, only the indicator toggles.
                if (CanNavigate())
                {
                    var offlineMode = CalroLix.DataSources.UserInfoDataSource.GetUserInfo("OfflineMode");
                    if (offlineMode != null)
                    {
                        // Both sides are lowercased, so "True", "TRUE" and "true" all count as
                        // offline.
                        if (offlineMode.Value.ToLower() == bool.TrueString.ToLower())
                        {
                            // Alerts are shown through the main thread.
                            await Device.InvokeOnMainThreadAsync(async () =>
                            {
                                await NavService.AlertDialogAsync(AppResources.offline_mode_on_valid_day, null, "OK");
                            });
                            return;
                        }
                    }

                    var response = await CalroLix.DataSources.UploadLogic.UploadLabelHistory();
                    // Only the exact string "Unauthorized" stops the reset. Any other reply
                    // continues.
                    if (response == "Unauthorized")
                    {
                        await Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await NavService.AlertDialogAsync(AppResources.session_expired, "Notice", "OK");
                        });
                        return;
                    }

                    // Clears the persisted location code along with the in-memory session and
                    // settings.
                    Preferences.Remove("LocationCode");
                    AppSettings.UserSession = null;
                    AppSettings.LocationCode = string.Empty;
                    AppSettings.Settings = null;

                    var db = DataSources.DBManager.Instance;

                    // Tables are dropped and recreated one after another, each awaited. A failure
                    // jumps to the catch, leaving earlier tables already emptied and later ones
                    // untouched.
                    await db.DropCreateTableOneByOneAsync<Batch>();
                    await db.DropCreateTableOneByOneAsync<BatchItem>();
                    await db.DropCreateTableOneByOneAsync<Category>();
                    await db.DropCreateTableOneByOneAsync<FoodItem>();
                    await db.DropCreateTableOneByOneAsync<FoodItemGNG>();
                    await db.DropCreateTableOneByOneAsync<FoodItemList>();
                    await db.DropCreateTableOneByOneAsync<FoodItemNutrition>();
                    await db.DropCreateTableOneByOneAsync<FoodItemPrep>();
                    await db.DropCreateTableOneByOneAsync<LabelElement>();
                    await db.DropCreateTableOneByOneAsync<LabelTemplate>();
                    await db.DropCreateTableOneByOneAsync<LabelType>();
                    await db.DropCreateTableOneByOneAsync<MediaTypes>();
                    await db.DropCreateTableOneByOneAsync<AccountLocation>();
                    await db.DropCreateTableOneByOneAsync<Printers>();
                    await db.DropCreateTableOneByOneAsync<PrinterXref>();
                    await db.DropCreateTableOneByOneAsync<ReleaseNotes>();
                    await db.DropCreateTableOneByOneAsync<ShiftSchedule>();
                    await db.DropCreateTableOneByOneAsync<ShiftScheduleItem>();
                    await db.DropCreateTableOneByOneAsync<IconListItem>();
                    await db.DropCreateTableOneByOneAsync<Settings>();

                    Preferences.Remove("DescriptionToggle");
                    Preferences.Remove("SortToggle");

                    // These cleanup calls and InitializedDB are synchronous and run after all
                    // table drops.
                    DataSources.DataCleanupMaint.DropWebServiceDataTables();
                    DataSources.DataCleanupMaint.DropUserDataTable();
                    DataSources.DBManager.Instance.InitializedDB();

                    // The main page is switched before log deletion and tracking, so these finish
                    // after the location page is showing.
                    await NavService.SetMainPage<LocationPageViewModel>();

                    // Fire-and-forget; DeleteAllLogFile swallows its own errors, so a failure
                    // never reaches ResetFlex.
                    _ = Task.Run(async () =>
                    {
                        await DeleteAllLogFile();
                    });

                    AddPagesToRefreshData();
                    // dictEvent is shared and static, so it is cleared first to send only this
                    // entry. The "d" format writes a short date in the current culture.
                    Utilities.TrackEvent.dictEvent.Clear();
                    Utilities.TrackEvent.dictEvent
                        .Add("ResetFlex", "Time of reset: " + DateTime.Now.ToString("d", System.Globalization.CultureInfo.CurrentCulture));
                    TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
                }
            }
            catch(Exception ex) 
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                IsShowIndicator = false;
            }
        }

        private async Task DeleteAllLogFile()
        {
            try
            {
                // On iOS the files sit in Library, one level above the Documents folder; on other
                // platforms they sit in Documents.
                var target = Device.RuntimePlatform;
                string path = string.Empty;
                if (target == Device.iOS)
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    path = Path.Combine(path, "..", "Library");
                }
                else
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                }
                // Each of the five files is deleted only if it exists. Any IO error skips the
                // remaining files.
                if (File.Exists(path + "/" + "PrinPreviewFlexLog.csv"))
                {
                    File.Delete(path + "/" + "PrinPreviewFlexLog.csv");
                }
                if (File.Exists(path + "/" + "LabelView.csv"))
                {
                    File.Delete(path + "/" + "LabelView.csv");
                }
                if (File.Exists(path + "/" + "BatchView.csv"))
                {
                    File.Delete(path + "/" + "BatchView.csv");
                }
                if (File.Exists(path + "/" + "BatchDetailsView.csv"))
                {
                    File.Delete(path + "/" + "BatchDetailsView.csv");
                }
                if (File.Exists(path + "/" + "reprintMainView.csv"))
                {
                    File.Delete(path + "/" + "reprintMainView.csv");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Each page type is added at most once, so repeated resets never put duplicates in
        /// PagesForDataRefresh.
        /// </summary>
        private void AddPagesToRefreshData()
        {
            if (!AppSettings.PagesForDataRefresh.Any(lt => lt.Equals(typeof(PrintPreviewPage))))
            {
                AppSettings.PagesForDataRefresh.Add(typeof(PrintPreviewPage));
            }

            if (!AppSettings.PagesForDataRefresh.Any(lt => lt.Equals(typeof(LiteBatchDetailView))))
            {
                AppSettings.PagesForDataRefresh.Add(typeof(LiteBatchDetailView));
            }

            if (!AppSettings.PagesForDataRefresh.Any(lt => lt.Equals(typeof(BatchDetailPage))))
            {
                AppSettings.PagesForDataRefresh.Add(typeof(BatchDetailPage));
            }
        }

        /// <summary>
        /// Guarded by CanNavigate, the same check ResetFlex uses.
        /// </summary>
        private async void BackAction()
        {
            if(CanNavigate())
                await NavService.ModelPopAsync(false);
        }
    }
}
