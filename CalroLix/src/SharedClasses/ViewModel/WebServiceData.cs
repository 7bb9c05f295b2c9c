/*
 * Synchronises a logged-in user's device with the web service and then rebuilds the local SQLite
 * tables from what came back. The flow is fixed: upload label history if that table exists,
 * download about twenty data sets one call at a time into a WebServiceLists, save each set, apply
 * account settings, check image folders, compare printer firmware and config versions, navigate,
 * and optionally refresh open pages. StatusMsg is rewritten after each step with stopwatch timing,
 * so a bound view can show progress. A 401 on the first or icon call, or an "Unauthorized" upload
 * reply, sends the user to the login page through ValidateToken and skips the rest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using CalroLix.LiteViews;
using CalroLix.Pages;
using CalroLix.Properties;
using CalroLix.ViewModel;
using SharedClasses.CustomControls;
using SharedClasses.DataSources;
using SharedClasses.Model;
using SharedClasses.Services;
using SharedClasses.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SharedClasses.ViewModel
{
    public class WebServiceData : BaseViewModel
    {
        /// <summary>
        /// Resolved from the service provider on the first GetWebServiceData call and reused by
        /// later calls.
        /// </summary>
        private IRestCall restCall;
        /// <summary>
        /// Supplies the request URLs; created on first use in GetWebServiceData and kept
        /// afterwards.
        /// </summary>
        private WebServices ws;
        /// <summary>
        /// Backing field for StatusMsg. Writing it directly, as the config update loop does, raises
        /// no PropertyChanged.
        /// </summary>
        private string statusMsg = "All data from web service received";
        /// <summary>
        /// Thread-safe lazy instance, built on first use by GetFileName or the file check. It
        /// supplies file names and the folder that printer files are sent from.
        /// </summary>
        private readonly System.Lazy<ConfigFileLogic> cfl;
        public WebServiceData() {cfl = new Lazy<ConfigFileLogic> (true);}
        /// <summary>
        /// Progress text for the view. Assigning the same string again raises no change
        /// notification.
        /// </summary>
        public string StatusMsg
        {
            get => statusMsg;
            set
            {
                if (value == statusMsg)
                    return;
                statusMsg = value;
                OnPropertyChanged("StatusMsg");
            }
        }

        /// <summary>
        /// Entry point for a sync. A null login does nothing at all. Each stage waits for the one
        /// before it, because saving needs the downloaded lists and the printer checks need the
        /// saved tables.
        /// </summary>
        public async Task ManageWebServiceDataAsync(UserLogin login)
        {
            WebServiceLists webServiceData = null;
            if (login != null)
            {
                var watch = Stopwatch.StartNew();
                try
                {
                    // The connection only probes the schema. GetTableInfo returns an empty column
                    // list when LabelHistory does not exist, and then there is nothing to upload.
                    using (var conn = new SQLite.SQLiteConnection(DBConnections.DbPath, true))
                    {
                        var resToCheck = conn.GetTableInfo(nameof(LabelHistory));
                        if (resToCheck.Any())
                        {
                            StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "Start upload data");
                            // The upload reply string becomes the status text and is compared
                            // exactly against "Unauthorized" below.
                            var response = await UploadLogic.UploadLabelHistory().ConfigureAwait(false);
                            StatusMsg = response;
                            if (StatusMsg == "Unauthorized")
                            {
                                TrackEvent.dictEvent.Clear();
                                TrackEvent.dictEvent.Add("Upload attempted: session expired", StatusMsg);
                                TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
                                // Returns after re-login handling, so nothing is downloaded or
                                // saved with the expired token.
                                await ValidateToken();
                                return;
                            }

                            // The upload logic's own message replaces the raw reply and is then
                            // stamped with the elapsed time.
                            StatusMsg = UploadLogic.Messages;
                            StatusMsg = TimeMeasurements.DisplayStopWatch(watch, StatusMsg);
                        }
                    }
                    webServiceData = await GetWebServiceData(login, watch).ConfigureAwait(false);
                    
                    // GetWebServiceData has already run ValidateToken when the token is invalid.
                    // Returning here leaves every stored table as it was.
                    if (!webServiceData.IsTokenValid) return;

                    StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "All data from web service received");
                    TrackEvent.dictEvent.Clear();
                    TrackEvent.dictEvent.Add("Sync Call", StatusMsg);
                    TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
                }
                catch (NullReferenceException ex)
                {
                    // Only a NullReferenceException is caught here, and execution then continues
                    // to the save step. Any other exception type leaves the method.
                    Console.WriteLine(ex.Message);
                    TrackEvent.TrackThisError(ex, nameof(ManageWebServiceDataAsync));
                }

                // Saves every downloaded list in a fixed order. Each table save catches its own
                // errors, so one failing table does not stop the others.
                await  SaveWebServiceData(webServiceData, watch);
                StatusMsg = "All data from web service data saved";
                // The downloaded settings decide whether demo printer data is removed.
                await DeleteDemoPrinterDataForExternalUsersAsync(webServiceData.Settings);
                try
                {
                    // Image and icon folder checks run after saving, so they see the freshly
                    // stored label types and icon list. Failures are logged and the sync carries
                    // on.
                    var ic = new ImageCollection();
                    await ic.LabelTypesCheck().ConfigureAwait(false);
                    await ic.IconFolderCheck().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    TrackEvent.TrackThisError(e,nameof(ManageWebServiceDataAsync));
                }
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "End of Webservices");
                var settingData=new SettingsDataSource();
                // The ! applies before ??, so a missing settings row gives !null = null, and null
                // ?? true is true. The toggle is set to 0 when there are no settings or
                // DisplaySecondaryDescription is false; it is left alone only when that flag is
                // true.
                if (! settingData.GetSettings()?.DisplaySecondaryDescription??true)
                {
                    Preferences.Set("DescriptionToggle",0);
                }
                TrackEvent.dictEvent.Clear();
                TrackEvent.dictEvent.Add("Sync Call", StatusMsg);
                TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
                // Runs after settings and printers are saved, so the version comparison reads the
                // new firmware and config records.
                await UpdatePrinterFirmwareConfigSettings();
                watch.Stop();
                // With no active printer the user is sent to printer linking. Otherwise they
                // return to the previous page, or go to the main page when the stack cannot go
                // back.
                if (await PrinterSetupDataSource.GetActivePrinterSetupAsync() == null)
                {
                    await NavService.SetMainPage<LinkedPrinterViewModel>().ConfigureAwait(false);
                }
                else
                {
                    if (NavService.CanGoBack)
                    {
                        await NavService.GoBack().ConfigureAwait(false);
                    }
                    else
                    {
                        await NavService.SetMainPage<MainPageViewModel>().ConfigureAwait(false);
                    }
                }
                // The flag is reset before refreshing, so the refresh happens once per request.
                if (AppSettings.SyncNavArg == Enums.Sync.RefreshData)
                {
                    AppSettings.SyncNavArg = Enums.Sync.Na;
                    await RefreshViewData();
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread. It executes RefreshDataCommand with RefreshData on the binding
        /// context of every page in the main navigation stack, then registers three page types for
        /// a later refresh. Any exception is logged, not thrown.
        /// </summary>
        private async Task RefreshViewData()
        {
            await Task.Run(() =>
            {
                try
                {
                    for (var i = 0; i < Application.Current.MainPage.Navigation.NavigationStack.Count; i++)
                    {
                        if (Application.Current.MainPage.Navigation.NavigationStack[i]
                            ?.BindingContext is BaseViewModel refreshModel)
                        {
                            refreshModel.RefreshDataCommand?.Execute(Enums.Sync.RefreshData);
                        }
                    }
                    // Each Any check keeps PagesForDataRefresh free of duplicates when syncs
                    // repeat.
                    if (!AppSettings.PagesForDataRefresh.Any(lt=>lt.Equals(typeof(PrintPreviewPage))))
                    {
                        AppSettings.PagesForDataRefresh.Add(typeof(PrintPreviewPage));
                    }
                    if (!AppSettings.PagesForDataRefresh.Any(lt=>lt.Equals(typeof(LiteBatchDetailView))))
                    {
                        AppSettings.PagesForDataRefresh.Add(typeof(LiteBatchDetailView));
                    }
                    if (!AppSettings.PagesForDataRefresh.Any(lt=>lt.Equals(typeof(BatchDetailPage))))
                    {
                        AppSettings.PagesForDataRefresh.Add(typeof(BatchDetailPage));
                    }
                }
                catch (Exception ex)
                {
                    TrackEvent.TrackThisError(ex, nameof(RefreshViewData));
                }
            });
        }

        /// <summary>
        /// Fetches each data set in turn, using indexes 0 to 18 of the location's URL array
        /// followed by the icon list URL, and copies one property from each RestResult into the
        /// result. A null response leaves that list null. Any exception stops the remaining calls;
        /// lists already filled are kept, and IsTokenValid stays true.
        /// </summary>
        public async Task<WebServiceLists> GetWebServiceData(UserLogin login, Stopwatch watch)
        {
            if (restCall == null)
            {
                restCall = IocServiceProvider.ServiceProvider.GetService<IRestCall>();
            }

            // Attaches the retry-progress handler only when none is set, so a handler already on
            // the shared rest call is kept.
            restCall.SpecialHandler ??= SpecialHandlerAction;
            if (ws == null)
            {
                ws = new WebServices();
            }

            // IsTokenValid is true by default and is cleared only when a call returns 401.
            var wsl = new WebServiceLists{IsTokenValid = true};
            try
            {
                var data1 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[0],
                    login.AccessToken).ConfigureAwait(false);
                // A 401 on the first call stops the download before any other request is made.
                if (data1.HttpStatusCode == 401)
                {
                    wsl.IsTokenValid = false;
                    await ValidateToken();
                    return wsl;
                }

                wsl.Categories = data1?.CategoryList;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "Categories");
                var data2 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[1],
                    login.AccessToken).ConfigureAwait(false);
                wsl.FoodItemLists = data2?.FoodItemLists;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "FoodItemList");
                var data3 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[2],
                    login.AccessToken).ConfigureAwait(false);
                wsl.FoodItems = data3?.FoodItems;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "FoodItems");
                var data4 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[3],
                    login.AccessToken).ConfigureAwait(false);
                wsl.Batches = data4?.Batches;
                // The batches status code is kept, or 0 when there was no response.
                // SaveWebServicesDataAsync uses it to empty the batch table when the service
                // answered 200 with no batches.
                wsl.BatchesServiceCallHttpStatusCode = data4?.HttpStatusCode ?? 0;
                StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Batches");
                var data5 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[4],
                    login.AccessToken).ConfigureAwait(false);
                wsl.BatchItems = data5?.BatchItems;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "BatchItems");

                var data6 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[5],
                    login.AccessToken).ConfigureAwait(false);
                wsl.LabelElements = data6?.LabelElements;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "LabelElements");
                var data7 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[6],
                    login.AccessToken).ConfigureAwait(false);
                wsl.LabelTemplates = data7?.LabelTemplates;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "LabelTemplates");
                var data8 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[7],
                    login.AccessToken).ConfigureAwait(false);
                wsl.LabelTypes = data8?.LabelTypes;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "LabelTypes");
                var data9 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[8],
                    login.AccessToken).ConfigureAwait(false);
                wsl.FoodItemGngs = data9?.FoodItemGNGList;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "FoodItemGNGs");
                var data10 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[9],
                    login.AccessToken).ConfigureAwait(false);
                wsl.FoodItemPreps = data10?.FoodItemPrepList;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "FoodItemPreps");
                var data11 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[10],
                    login.AccessToken).ConfigureAwait(false);
                wsl.FoodItemNutritions = data11?.FoodItemNutriList;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "FoodItemNutritions");

                var data12 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[11],
                    login.AccessToken).ConfigureAwait(false);
                // Holds a single location object, not a list. The save step wraps it in a one-item
                // list.
                wsl.AccountLocations = data12?.LocationDetails;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "Locations");
                var data13 =
                    await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[12],
                        login.AccessToken).ConfigureAwait(false);
                wsl.Printers = data13?.Printers;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "Printers");
                var data14 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[13],
                    login.AccessToken).ConfigureAwait(false);
                wsl.PrintersXrefs = data14?.PrinterXrefs;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "PrintersXREFs");
                var data15 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[14],
                    login.AccessToken).ConfigureAwait(false);
                wsl.ShiftSchedules = data15?.ShiftSchedules;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "ShiftSchedules");
                var data16 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[15],
                    login.AccessToken).ConfigureAwait(false);
                wsl.ShiftScheduleItems = data16?.ShiftScheduleItems;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "ShiftScheduleItems");
                var data17 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[16],
                    login.AccessToken).ConfigureAwait(false);
                wsl.ReleaseNotes = data17?.ReleaseNoteLists;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "ReleaseNotes");

                var data18 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[17],
                    login.AccessToken).ConfigureAwait(false);
                // Settings is also a single object, wrapped in a list when saved.
                wsl.Settings = data18?.Settings;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "Settings");


                var data19 = await restCall.GetWebServiceData<RestResult>(ws.getMenuItemUrl(login.LocationCode)[18],
                    login.AccessToken).ConfigureAwait(false);
                wsl.PrinterFirmwareConfigXrefs = data19?.PrinterFiles;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "Printer firmware and config file details...");
                // The icon list uses its own URL property, not the location-indexed array, and is
                // checked for 401 like the first call.
                var data20 = await restCall.GetWebServiceData<RestResult>(ws.GetIconList,
                    login.AccessToken).ConfigureAwait(false);
                if (data20.HttpStatusCode == 401)
                {
                    wsl.IsTokenValid = false;
                    await ValidateToken();
                    return wsl;
                }

                wsl.IconListItems = data20?.IconList;
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "IconList");
            }
            catch (Exception e)
            {
                // Marks the download as partial and keeps the error message; the lists fetched so
                // far are still returned.
                StatusMsg = TimeMeasurements.DisplayStopWatch(watch, "some data failed, Error: " + e.Message);
                TrackEvent.TrackThisError(e, nameof(GetWebServiceData));
            }

            return wsl;
        }

        /// <summary>
        /// The app-settings reload is started without being awaited, so the alert does not wait for
        /// it. The alert and the switch to the login page run on the main thread because they touch
        /// the UI.
        /// </summary>
        private async Task ValidateToken()
        {
            _=Task.Run(async () => { await IocServiceProvider.ServiceProvider.GetService<IAppSettingServices>()?.GetAppSettings(); });
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                await  NavService.AlertDialogAsync(AppResources.session_expired,"Notice","OK");
                await  NavService.SetMainPage<LoginPageViewModel>().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Called by the rest call during retries. It appends a line with the value passed as
        /// triedSecond, so the status text grows with each retry.
        /// </summary>
        private void SpecialHandlerAction(object triedSecond, EventArgs e)
        {
            StatusMsg = StatusMsg + "\nService call failed; will try for 3 times, \nTrying for:- " + triedSecond + " seconds.";
        }

        /// <summary>
        /// The order of saves matches the download, with media types first. AccountLocations and
        /// Settings are wrapped in one-item lists; a null object becomes a list holding null, which
        /// the saver treats as no data. Only batches pass a status code.
        /// </summary>
        private async Task SaveWebServiceData(WebServiceLists webServiceData, Stopwatch watch)
        {
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving MediaType.");
            await SaveMediaTypesAsync().ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving Printers");
            await SaveWebServicesDataAsync(webServiceData.Printers).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving Category.");
            await SaveWebServicesDataAsync(webServiceData.Categories).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving FoodItemList");
            await SaveWebServicesDataAsync(webServiceData.FoodItemLists).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving FoodItem");
            await SaveWebServicesDataAsync(webServiceData.FoodItems).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving Batch");
            await SaveWebServicesDataAsync(webServiceData.Batches, webServiceData.BatchesServiceCallHttpStatusCode)
                .ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving BatchItem");
            await SaveWebServicesDataAsync(webServiceData.BatchItems).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving LabelElement");
            await SaveWebServicesDataAsync<LabelElement>(webServiceData.LabelElements).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving LabelTemplate");
            await SaveWebServicesDataAsync(webServiceData.LabelTemplates).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving LabelType");
            await SaveWebServicesDataAsync(webServiceData.LabelTypes).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving FoodItemGNG");
            await SaveWebServicesDataAsync(webServiceData.FoodItemGngs).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving FoodItemPrep");
            await SaveWebServicesDataAsync(webServiceData.FoodItemPreps).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving FoodItemNutrition");
            await SaveWebServicesDataAsync(webServiceData.FoodItemNutritions).ConfigureAwait(false);

            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving AccountLocation");
            await SaveWebServicesDataAsync(new List<AccountLocation> { webServiceData.AccountLocations })
                .ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving PrintersXref");
            await SaveWebServicesDataAsync(webServiceData.PrintersXrefs)
                .ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving ShiftSchedule");
            await SaveWebServicesDataAsync(webServiceData.ShiftSchedules).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving ShiftScheduleItem");
            await SaveWebServicesDataAsync(webServiceData.ShiftScheduleItems).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving ReleaseNotes");
            await SaveWebServicesDataAsync(webServiceData.ReleaseNotes).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "IconListItems");
            await SaveWebServicesDataAsync(webServiceData.IconListItems).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Settings");
            await SaveWebServicesDataAsync(new List<Settings> { webServiceData.Settings }).ConfigureAwait(false);
            StatusMsg =  TimeMeasurements.DisplayStopWatch(watch, "Saving printer config files details.");
            await SaveWebServicesDataAsync(webServiceData.PrinterFirmwareConfigXrefs).ConfigureAwait(false);
        }

        /// <summary>
        /// Rebuilds the media type table from three resource strings each sync, with ids numbered
        /// from 1. For example, mediaType1 gets id 1 and mediaType3 gets id 3.
        /// </summary>
        private async Task SaveMediaTypesAsync()
        {
            try
            {
                var medias = new List<MediaTypes>();
                string[] names = {AppResources.mediaType1, AppResources.mediaType2, AppResources.mediaType3};
                for (var i = 0; i < names.Length; i++)
                {
                    var media = new MediaTypes();
                    media.MediaTypeId = i + 1;
                    media.MediaType = names[i];
                    medias.Add(media);
                }

                // Drop-and-recreate clears earlier rows, so ids 1 to 3 never collide with stored
                // ones.
                await DBManager.Instance.DropCreateTableOneByOneAsync<MediaTypes>();
                await DBManager.Instance.SaveAllAsync(medias);
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex, nameof(SaveMediaTypesAsync));
            }
        }

        /// <summary>
        /// Errors are logged and swallowed so the caller's save sequence continues.
        /// </summary>
        private async Task SaveWebServicesDataAsync<T>(List<T> data, int httpStatusCode = 0) where T : new()
        {
            try
            {
                // Drop-and-recreate replaces the whole table, so rows absent from the new list are
                // removed. A list of 3 items leaves exactly those 3 rows. A list holding only the
                // null of a failed call, as for settings or location, keeps the stored rows.
                if (data != null && data.Any(d => d != null))
                {
                    await DBManager.Instance.DropCreateTableOneByOneAsync<T>();
                    await DBManager.Instance.SaveAllAsync(data);
                }
                else
                {
                    // Only batches pass a status code. An empty or null batch list clears the
                    // table after a 200 and keeps the old rows after any other code, e.g. 0 when
                    // there was no response. Every other table keeps its rows when no data comes
                    // back.
                    if (httpStatusCode == 200)
                    {
                        await DBManager.Instance.DropCreateTableOneByOneAsync<T>();
                    }
                }
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex, nameof(SaveWebServicesDataAsync));
            }
        }

        /// <summary>
        /// Copies the account type into the global settings. For an external account the demo
        /// printer is deleted. Null settings change nothing.
        /// </summary>
        private async Task DeleteDemoPrinterDataForExternalUsersAsync(Settings appSettings)
        {
            try
            {
                if (appSettings != null)
                {
                    AppSettings.Settings.IsInternalAccount = appSettings.IsInternalAccount;
                    if (!appSettings.IsInternalAccount)
                        await PrinterSetupDataSource.DeleteDemoPrinterAsync();
                }
            }
            catch (Exception ex)
            {
                TrackEvent.TrackThisError(ex, nameof(DeleteDemoPrinterDataForExternalUsersAsync));
            }
        }

        /// <summary>
        /// Compares each stored printer's firmware and config versions with the downloaded file
        /// records and can push a config file over Bluetooth. It returns early when there are no
        /// printers or no file records, and every exception is swallowed.
        /// </summary>
        private async Task UpdatePrinterFirmwareConfigSettings()
        {
            try
            {
                var printers = await DBManager.Instance.GetAllTableDataAsync<PrinterSetup>();
                if (printers == null || !printers.Any()) return;
                var printerConfigs = await DBManager.Instance.GetAllTableDataAsync<PrinterFirmwareConfigXREF>();
                if (printerConfigs == null || !printerConfigs.Any()) return;
                var pcsList = await DBManager.Instance.GetAllTableDataAsync<PrinterConfigSetup>();
                PrinterConfigSetup pcs = null;
                // Versions are parsed as doubles; text that fails to parse counts as 0.
                double fileSettingVersion = 0, printerSettingVersion = 0;
                var fileName = "default.blf";
                foreach (var p in printers)
                {
                    // The printer version is reset for each printer but carries over between that
                    // printer's file records.
                    printerSettingVersion = 0;
                    var isUpdateRequired = false;
                    // Bixolon printers are skipped entirely.
                    if (p.PrinterType == PrinterType.Bixolon)
                    {
                        continue;
                    }

                    if (p.PrinterType == PrinterType.Zebra)
                    {
                        // For a Zebra printer, the path comes from its config record and a reset
                        // view model is initialised with it before the comparison.
                        var resetViewModel = new ResetPrinterExecuteViewModel();
                        var xRef = await PrinterSetupDataSource.GetPrinterConfigXrefAsyn(p.PrinterId, "Config", "config");
                        p.FilePath = xRef.FileLocation;
                        await resetViewModel.InitAsync(p);
                    }

                    // Descending FileType order puts "Firmware" before "Config", because F sorts
                    // after C.
                    var printerFirmwareConfigs = printerConfigs.Where(px => px.PrinterId == p.PrinterId)
                        .OrderByDescending(b => b.FileType);
                    // The stored setup is matched by MAC address and is null when none exists.
                    pcs = pcsList?.FirstOrDefault(pc => pc.MacAddress == p.MacAddress);
                    foreach (var pcx in printerFirmwareConfigs)
                    {
                        double.TryParse(pcx.FileVersion, out fileSettingVersion);
                        if (pcx.FileType.Contains("Firmware"))
                        {
                            if (pcs != null)
                            {
                                double.TryParse(pcs.FirmwareVersion, out printerSettingVersion);
                            }

                            // For example, a printer firmware of "1.0" and a file of "1.2" give
                            // 1.0 < 1.2, so the printer is flagged for a firmware update and the
                            // firmware file name is chosen.
                            if (printerSettingVersion < fileSettingVersion)
                            {
                                p.IsFirwareUpdate = true;
                                isUpdateRequired = false;
                                fileName = GetFileName(p);
                            }
                            else
                            {
                                isUpdateRequired = false;
                            }
                        }

                        if (pcx.FileType.Contains("Config"))
                        {
                            // A Brother printer with no stored setup is queried for its media
                            // settings. After a 400 ms pause the setup saved by MAC is read back;
                            // if none is found, TryParse leaves the version at 0.
                            if (pcs == null && p.PrinterType == PrinterType.Brother)
                            {
                                p.FilePath = pcx.FileLocation;
                                await CheckPrinterConfigStatus(p);
                                System.Threading.Thread.Sleep(400);
                                var pcsd = await PrinterSetupDataSource.GetPrinterConfigSetupByMac(p.MacAddress);
                                double.TryParse(pcsd?.ConfigVersion, out printerSettingVersion);
                            }
                            else if (pcs == null && p.PrinterType == PrinterType.Zebra)
                            {
                                // The setup is null in this branch, so cVersion comes out as 1.1.
                                // A new setup record is saved with that version, and 1.1 is used
                                // as the printer's current version.
                                var cVersion = string.IsNullOrWhiteSpace(pcs?.ConfigVersion) ? 1.1 : Convert.ToDouble(pcs.ConfigVersion);
                                var ppc=new PrinterConfigSetup
                                {
                                    ConfigVersion = cVersion.ToString(),
                                    MacAddress = p.MacAddress,
                                    PrinterType = p.PrinterType,
                                    PrinterId = p.PrinterId
                                };
                                printerSettingVersion = cVersion;
                                isUpdateRequired = false;
                                await PrinterSetupDataSource.SaveOrUpdatePrinterConfigSetup(ppc, false, false, true);
                            }
                            else
                            {
                                double.TryParse(pcs?.ConfigVersion, out printerSettingVersion);
                            }

                            // A config comparison clears IsFirwareUpdate, so GetFileName returns
                            // the config file name, not the firmware one.
                            if (printerSettingVersion < fileSettingVersion)
                            {
                                p.IsFirwareUpdate = false;
                                isUpdateRequired = false;
                                fileName = GetFileName(p);
                            }
                            else
                            {
                                isUpdateRequired = false;
                            }
                        }


                        if (isUpdateRequired)
                        {
                            // Waits synchronously for the file check of the record's location
                            // under the chosen file name before anything is sent.
                            cfl.Value.FileCheck(pcx.FileLocation,fileName).Wait();
                            if (!p.IsFirwareUpdate)
                            {
                            statusMsg = $"Updating printer Configuration..";
                            System.Threading.Thread.Sleep(1800);
                            p.NewVersionToUpdate = pcx.FileVersion;
                            // Sends the file from the config folder to the printer over Bluetooth.
                            // The callback stores the printer's reply in its setup config.
                            await DependencyService.Get<IBluetoothCall>().SendFilesToDevice(cfl.Value.FolderPath + "/" + fileName, p,
                                    async obj =>
                                    {
                                         await PrinterConfigurationServices.Instance.UpdatePrinterSetupConfig(obj, p);
                                    }, false);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Chooses a file by printer type and size id. For Brother 4-inch and 2-inch,
        /// IsFirwareUpdate picks firmware over config; for example, a 2-inch Brother with the flag
        /// false gets BrotherConfigFileName. Every other printer gets the Zebra file name.
        /// </summary>
        private string GetFileName(PrinterSetup printer)
        {
            if (printer.PrinterType == PrinterType.Brother && printer.PrinterId == (int)PrinterSizeId.Brother4Inch)
            {
                if (!printer.IsFirwareUpdate)
                {
                    return cfl.Value.Brother4InchConfigFileName;
                }

                return cfl.Value.Brother4FirmwareFileName;
            }

            if (printer.PrinterType == PrinterType.Brother && printer.PrinterId == (int)PrinterSizeId.Brother2Inch)
            {
                if (!printer.IsFirwareUpdate)
                {
                    return cfl.Value.BrotherConfigFileName;
                }

                return cfl.Value.BrotherFirmwareFileName;
            }


            return cfl.Value.ZebraFileName;
        }

        /// <summary>
        /// Sends a media-settings request read from a resource file: the 2-inch command for
        /// Brother2Inch, the TD4D command otherwise. The callback checksums the printer's reply.
        /// Errors are swallowed, so the caller then reads whatever setup is stored.
        /// </summary>
        private async Task CheckPrinterConfigStatus(PrinterSetup ps)
        {
            try
            {
                await DependencyService.Get<IBluetoothCall>().GetPrinterConfigMediaStatus(ps,
                    ps.PrinterId == (int)PrinterSizeId.Brother2Inch
                        ? await ps.GetByteArrayFromResourceFile("GetMediaSettingsCommand.bin")
                        : await ps.GetByteArrayFromResourceFile("TD4D_GetMediaSettingsCommand.bin"),
                    async (obj, printer, bytes) =>
                    {
                         await PrinterConfigurationServices.Instance.CheckSumPrinterMediaSettings(obj, printer, bytes);
                    }, false);
            }
            catch (Exception)
            {
                // ignored
            }
        }

    }
}
