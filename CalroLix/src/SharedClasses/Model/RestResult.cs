/*
 * Receives a web service response. It holds one list for each downloaded table, a single
 * AccountLocation and Settings, printer firmware file rows, and status and message fields. Its
 * model types are the ones whose tables DropWebServiceDataTables removes.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace SharedClasses.Model
{
    /// <summary>
    /// Names are written in lower camel case, so FoodItemNutriList becomes "foodItemNutriList". Any
    /// list missing from the response stays null, not empty.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class RestResult
    {
        public List<Category> CategoryList { get; set; }

        public List<Batch> Batches { get; set; }

        public List<BatchItem> BatchItems { get; set; }

        public List<IconListItem> IconList { get; set; }

        public List<FoodItemList> FoodItemLists { get; set; }

        public List<FoodItem> FoodItems { get; set; }

        public List<FoodItemPrep> FoodItemPrepList { get; set; }

        public List<FoodItemNutrition> FoodItemNutriList { get; set; }

        public List<FoodItemGNG> FoodItemGNGList { get; set; }

        public AccountLocation LocationDetails { get; set; }

        public List<LabelType> LabelTypes { get; set; }

        public List<LabelElement> LabelElements { get; set; }

        public List<LabelTemplate> LabelTemplates { get; set; }

        public List<Printers> Printers { get; set; }

        public List<PrinterXref> PrinterXrefs { get; set; }

        public List<ShiftSchedule> ShiftSchedules { get; set; }

        public List<ShiftScheduleItem> ShiftScheduleItems { get; set; }

        public List<ReleaseNotes> ReleaseNoteLists { get; set; }
        
        public Settings Settings { get; set; }

        public List<PrinterFirmwareConfigXREF> PrinterFiles { get; set; }

        /// <summary>
        /// Status, StatusId, StatusCode, HttpStatusCode and Message are separate fields, and
        /// nothing here derives one from another.
        /// </summary>
        public bool Status { get; set; }

        public int StatusId { get; set; }

        public string StatusCode { get; set; }

        public int HttpStatusCode { get; set; }

        public string Message { get; set; }

    }
}
