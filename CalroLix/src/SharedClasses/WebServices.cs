/*
 * Builds the REST endpoint URLs that the rest services call, each made by appending a fixed path
 * to a base address taken from the CALROLIX_API_URL environment setting. The base is read again on
 * every access, so no URL is cached, and a changed setting applies to the next URL built. Printer
 * config files use a separate base taken from CALROLIX_FILES_URL.
 */
namespace SharedClasses
{
    using Xamarin.Essentials;

    internal class WebServices
    {
        /// <summary>
        /// UrlAPI returns the CALROLIX_API_URL setting when it is set, else the production URL;
        /// this and the other alternate base URLs are not read by any member shown here.
        /// </summary>
        private static readonly string stagingUrl = "https://api-staging.example/api/";
        private static readonly string productionUrl = "https://api.example/api/";
        private static string stagingConfigFilesUrl = @"https://files-dev.example/printerconfigfiles/";
        private static string ProdConfigFilesUrl = @"https://files.example/printerconfigfiles/";
        private static readonly string QAUrl = "https://api-qa.example/api/";

        /// <summary>
        /// Every endpoint below is built on this base: the CALROLIX_API_URL setting, else the
        /// production URL. Each call also writes the base to the console.
        /// </summary>
        private static string UrlAPI
        {
            get
            {
                // Only a null value falls back to the default. Paths are joined with no separator,
                // so a custom base must end in a slash, as the built-in ones do.
                var url = System.Environment.GetEnvironmentVariable("CALROLIX_API_URL") ?? productionUrl;
                System.Console.WriteLine("********  release  ********" + url + " ********");
                return url;
            }
        }

        public string GetIconList
        {
            get { return $"{UrlAPI}Icon/geticonlist"; }
        }

        /// <summary>
        /// Static, unlike the other endpoint properties, so it can be read without creating a
        /// WebServices instance.
        /// </summary>
        public static string UploadUrl => string.Concat(UrlAPI, "Label/syncLabelPrintingData");

        /// <summary>
        /// LoginRestService posts the serialized AuthUser to this address.
        /// </summary>
        public string TokenUrl
        {
            get { return $"{UrlAPI}Login/enduserlogin"; }
        }

        /// <summary>
        /// Ends with an empty query value; LocationRestService appends the location code straight
        /// onto it, with no escaping.
        /// </summary>
        public string ValidateLocationCode
        {
            get { return $"{UrlAPI}Locations/validatelocationcode?locationCode="; }
        }

        public static string UrlPrinterConfigAPI
        {
            // The CALROLIX_FILES_URL setting, else the production config-files address; the
            // staging one is never returned here.
            get { return System.Environment.GetEnvironmentVariable("CALROLIX_FILES_URL") ?? ProdConfigFilesUrl; }
        }

        /// <summary>
        /// Returns 19 URLs whose positions carry meaning to the caller, so adding, removing or
        /// reordering entries shifts every later index. Building them reads UrlAPI 19 times and
        /// writes 19 console lines.
        /// </summary>
        public string[] getMenuItemUrl(string locationCode)
        {
            // The location code is appended as-is, and the query key is spelled locationCode or
            // LocationCode, varying by endpoint.
            string allCategories = $"{UrlAPI}Category/categoriesByLocationcode?locationCode=" + locationCode;
            string allFoodLists = $"{UrlAPI}FoodItemList/foodlistsbylocationcode?locationCode=" + locationCode;
            string allFoodItems = $"{UrlAPI}FoodItem/fooditemsbylocationcode?locationCode=" + locationCode;
            string allBatches = $"{UrlAPI}Batch/batchesbylocationCode?locationCode=" + locationCode;
            string allBatchItems = $"{UrlAPI}Batch/batchitemsbylocationcode?locationCode=" + locationCode;
            string allLabelElements = $"{UrlAPI}Label/labelElementsByLocationCode?LocationCode=" + locationCode;
            string allLabelTemplates = $"{UrlAPI}Label/labelTemplatesByLocationCode?LocationCode=" + locationCode;
            string allLabelTypes = $"{UrlAPI}Label/labelTypesByLocationCode?LocationCode=" + locationCode;
            string allFoodItemGng = $"{UrlAPI}FoodItem/getFoodItemGNGsByLocationCodeV2?locationCode=" + locationCode;
            string allFoodItemPreps = $"{UrlAPI}FoodItem/foodItemPrepsByLocationcode?locationCode=" + locationCode;
            string allFoodItemNutris = $"{UrlAPI}FoodItem/getFoodItemNutrisByLocationCodeV2?locationCode=" + locationCode;
            string locationSettings = $"{UrlAPI}Locations/locationByLocationCode?LocationCode=" + locationCode;
            // The printer, printer cross-reference, release-notes and printer-files endpoints take
            // no location code.
            string printers = $"{UrlAPI}Printer/getPrinters";
            string printerXrefs = $"{UrlAPI}Printer/getPrinterXrefs";
            string shiftSchedules = $"{UrlAPI}Shift/shiftSchedules?LocationCode=" + locationCode;
            string shiftScheduleItems = $"{UrlAPI}Shift/shiftScheduleItems?LocationCode=" + locationCode;
            string releaseNotes = $"{UrlAPI}ReleaseNotes/releaseNotes";
            // Here the code goes in as a path segment rather than a query value.
            string appsettings = $"{UrlAPI}Settings/appSettingsByLocationCode/" + locationCode;
            string printerFiles = $"{UrlAPI}Printer/getLatestPrinterFiles";

            //all URL in the order. Please do not change else menu items not load.
            return new string[]
            {
                allCategories,
                allFoodLists,
                allFoodItems,
                allBatches,
                allBatchItems,
                allLabelElements,
                allLabelTemplates,
                allLabelTypes,
                allFoodItemGng,
                allFoodItemPreps,
                allFoodItemNutris,
                locationSettings,
                printers,
                printerXrefs,
                shiftSchedules,
                shiftScheduleItems,
                releaseNotes,
                appsettings,
                printerFiles,
            };
        }
    }
}
